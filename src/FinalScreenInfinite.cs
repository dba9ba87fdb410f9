/*
 * Builds the end-of-run screen for the feeding mode. Init switches between the record and
 * non-record backgrounds and buttons, fills in the header and score, animates one group of birds
 * wearing the run's skins, plays the bird button's intro and asks for an interstitial ad. Init
 * must run before SharePhoto, because it stores the score and skin list that SharePhoto sends on.
 * The other public methods each play a click and pass a different RestartType to the Feeding scene
 * manager's Restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class FinalScreenInfinite : MonoBehaviour
{
    [SerializeField]
    private GameObject backLoser;
    [SerializeField]
    private GameObject backWinner;
    [SerializeField]
    private GameObject restartLoser;
    [SerializeField]
    private GameObject restartWinner;
    [SerializeField]
    private Text header;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private SkeletonGraphic shine;
    [SerializeField]
    private AudioSource shineSound;
    [SerializeField]
    private List<GameObject> birdHolders;
    [SerializeField]
    private SkeletonGraphic birdButton;
    [SerializeField]
    private AudioSource click;
    [SerializeField]
    private PhotoLab photoLab;

    /// <summary>
    /// Set by Init and read by SharePhoto; the skin list also decides how many birds are shown.
    /// </summary>
    private int score;
    private List<string> skinNames;

    public void Init(bool isRecord, int scoreBefore, int currentScore, List<string> currentSkinNames)
    {
        score = currentScore;
        skinNames = currentSkinNames;

        backLoser.SetActive(!isRecord);
        backWinner.SetActive(isRecord);
        restartLoser.SetActive(!isRecord);
        restartWinner.SetActive(isRecord);
        if (isRecord)
        {
            header.text = "NEW RECORD";
            shine.AnimationState.SetAnimation(0, "appear", false);
            shineSound.Play();
        }
        else
        {
            header.text = "BEST: " + scoreBefore.ToString();
        }

        scoreText.text = score.ToString();
        scoreText.color = isRecord ? Color.white : Color.black;

        // The holders are indexed by skin count minus one, so holder k shows k+1 birds. For
        // example, three skins select birdHolders[2]. An empty skin list gives index -1 and
        // throws. The loop below reads skinNames[i] for every SkeletonGraphic found under the
        // holder.
        GameObject birdHolder = birdHolders[skinNames.Count - 1];
        birdHolder.SetActive(true);
        SkeletonGraphic[] birds = birdHolder.GetComponentsInChildren<SkeletonGraphic>();
        string animationName;
        if (isRecord)
        {
            // The integer overload of Random.Range excludes its upper bound, so the suffix is 1 or
            // 2, for example "small_dance1" or "small_dance2".
            animationName = "small_dance" + Random.Range(1, 3).ToString();
        }
        else
        {
            animationName = "small_fail" + Random.Range(1, 3).ToString();
        }
        for (int i = 0; i < birds.Length; i++)
        {
            birds[i].Initialize(false);
            birds[i].Skeleton.SetSkin(skinNames[i]);
            birds[i].AnimationState.SetAnimation(0, animationName, true);
        }

        birdButton.Initialize(false);
        // When a new bird can be bought, the button plays the alert intro and then the alert idle
        // twice, each queued with zero delay after the one before it. It then settles on the
        // looping plain idle.
        if (BaseGameManager<SkinManager>.GetInstance().CanBuyNewBird())
        {
            birdButton.AnimationState.SetAnimation(0, "birds_appear_alert", false);
            birdButton.AnimationState.AddAnimation(0, "birds_idle_alert", false, 0.0f);
            birdButton.AnimationState.AddAnimation(0, "birds_idle_alert", false, 0.0f);
            birdButton.AnimationState.AddAnimation(0, "birds_idle", true, 0.0f);
        }
        else
        {
            birdButton.AnimationState.SetAnimation(0, "birds_appear", false);
            birdButton.AnimationState.AddAnimation(0, "birds_idle", true, 0.0f);
        }

        BaseGameManager<AdsManager>.GetInstance().ShowInterstitial();
    }

    public void Restart()
    {
        click.Play();
        BaseSceneManager<Feeding>.Instance.Restart(RestartType.RT_Feeding);
    }

    public void Home()
    {
        click.Play();
        BaseSceneManager<Feeding>.Instance.Restart(RestartType.RT_None);
    }

    public void Skins()
    {
        click.Play();
        BaseSceneManager<Feeding>.Instance.Restart(RestartType.RT_Skins);
    }

    public void SharePhoto()
    {
        photoLab.gameObject.SetActive(true);
        photoLab.SharePhotoInfinite(score, "Hey! I earned " + score.ToString() + " in feeding mode in Pigeon Pop!", skinNames);
    }
}
