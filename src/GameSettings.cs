/*
 * Runs a settings panel that keeps two on/off flags, sounds and music, in PlayerPrefs, shows a
 * sprite and label for each, and passes the other buttons on to Gameplay and AdsManager. Each
 * toggle flips its stored flag, saves, and redraws through UpdateSoundSettings. OnEnable redraws
 * each time the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettings : MonoBehaviour
{
    [SerializeField] private Image soundsImage, musicImage;
    [SerializeField] private Text soundsText, musicText;
    [SerializeField] private Sprite soundsOnSprite, soundsOffSprite, musicOnSprite, musicOffSprite;

    [SerializeField] private AudioSource click;

    private void OnEnable()
    {
        UpdateSoundSettings();
    }

    private void Update()
    {
        // Escape goes through the same path as the close button, so it also plays the click.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseSettings();
        }
    }

    private void UpdateSoundSettings()
    {
        // A missing key reads as on, so a fresh install, or one after ResetProgress, shows both
        // flags enabled.
        bool shotsOn = PlayerPrefs.HasKey("shotsOn") ? PlayerPrefs.GetInt("shotsOn") == 1 : true;
        bool musicOn = PlayerPrefs.HasKey("musicOn") ? PlayerPrefs.GetInt("musicOn") == 1 : true;
        soundsImage.sprite = shotsOn ? soundsOnSprite : soundsOffSprite;
        musicImage.sprite = musicOn ? musicOnSprite : musicOffSprite;
        soundsText.text = shotsOn ? "SOUNDS ON" : "SOUNDS OFF";
        musicText.text = musicOn ? "MUSIC ON" : "MUSIC OFF";
        // Called on every redraw, including from OnEnable, so Gameplay is notified whenever the
        // panel opens or a flag changes.
        Gameplay.Instance.UpdateSoundSettings();
    }

    public void SoundsClicked()
    {
        click.Play();
        bool shotsOn = PlayerPrefs.HasKey("shotsOn") ? PlayerPrefs.GetInt("shotsOn") == 1 : true;
        // The stored int is 1 for on and 0 for off; Save runs before the redraw so the new value
        // is on disk first.
        shotsOn = !shotsOn;
        PlayerPrefs.SetInt("shotsOn", shotsOn ? 1 : 0);
        PlayerPrefs.Save();
        UpdateSoundSettings();
    }

    public void MusicClicked()
    {
        click.Play();
        bool shotsOn = PlayerPrefs.HasKey("musicOn") ? PlayerPrefs.GetInt("musicOn") == 1 : true;
        shotsOn = !shotsOn;
        PlayerPrefs.SetInt("musicOn", shotsOn ? 1 : 0);
        PlayerPrefs.Save();
        UpdateSoundSettings();
    }

    public void Restore()
    {
        click.Play();
        AdsManager.GetInstance().RestorePurchases();
    }

    public void CloseSettings()
    {
        click.Play();
        Gameplay.Instance.CloseSettings();
    }

    public void NoAds()
    {
        click.Play();
        AdsManager.GetInstance().BuyNoAds();
    }

    public void ResetProgress()
    {
        // Removes every PlayerPrefs key, not just the two flags here; the redraw then shows both
        // flags as on because missing keys default to on.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        UpdateSoundSettings();
    }

    public void TestAds()
    {
        AdsManager.GetInstance().TestAds();
    }
}
