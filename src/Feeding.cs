using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Feeding mode: an endless round of random fruits played by the scene's Gameplay, each fed by a
/// random unlocked bird. Good seeds score; a bad peck ends the round on the final screen.
/// </summary>
public class Feeding : BaseSceneManager<Feeding>
{
    [SerializeField]
    private FinalScreenInfinite finalScreen;
    [SerializeField]
    private Text scoreText;

    private int score;
    private int fruitNumber;
    /// <summary>
    /// Skin names of the birds that fed in this round, each once.
    /// </summary>
    private List<string> birds = new List<string>();

    private void Start()
    {
        NextFruit();
    }

    public void Restart(RestartType restartType)
    {
        BaseGameManager<MainManager>.GetInstance().Restart(restartType);
    }

    public void AddScore(int points)
    {
        score += points;
        scoreText.text = score.ToString();
    }

    /// <summary>
    /// Called by Gameplay when a fruit is cleared, or failed, which ends the round.
    /// </summary>
    public void FruitFinished(bool failed)
    {
        StartCoroutine(failed ? FinalScreenCoroutine() : NextFruitCoroutine());
    }

    /// <summary>
    /// Waits for the cleared fruit's pieces to fly off before the next one replaces it.
    /// </summary>
    private IEnumerator NextFruitCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        fruitNumber++;
        NextFruit();
    }

    private void NextFruit()
    {
        BaseSceneManager<BackgroundSwitcher>.Instance.SetFeedingLevelBackground(fruitNumber);
        BaseSceneManager<Gameplay>.Instance.SetLevelNumber(Random.Range(0, BaseSceneManager<Gameplay>.Instance.GetLevelsCount()));
        BaseSceneManager<Gameplay>.Instance.Play();
        SkinManager skinManager = BaseGameManager<SkinManager>.GetInstance();
        string bird = skinManager.GetAnimationName(skinManager.GetRandomUnlockedSkin());
        BaseSceneManager<Hen>.Instance.SetSkin(bird);
        if (!birds.Contains(bird))
        {
            birds.Add(bird);
        }
    }

    /// <summary>
    /// The best score is saved under "feedingScore" only when beaten. The final screen asks for
    /// the interstitial itself.
    /// </summary>
    private IEnumerator FinalScreenCoroutine()
    {
        yield return new WaitForSeconds(1.0f);
        int best = PlayerPrefs.HasKey("feedingScore") ? PlayerPrefs.GetInt("feedingScore") : 0;
        if (score > best)
        {
            PlayerPrefs.SetInt("feedingScore", score);
            PlayerPrefs.Save();
        }
        finalScreen.gameObject.SetActive(true);
        finalScreen.Init(score > best, best, score, birds);
    }
}
