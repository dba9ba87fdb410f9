/*
 * Connects the in-game UI to Gameplay. Buttons play a click and send pause, resume, restart and
 * revive requests to the Gameplay scene manager, and pause and resume are applied inside a fade
 * callback. The class also runs tutorials as a coroutine, shows a revive offer that closes itself
 * after five seconds, animates the loss of stars and fills three powerup bars. currentlyStars
 * remembers the last star count, so each drop from 3 to 2 or from 2 to 1 animates once.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    [SerializeField]
    private Animator completed;
    [SerializeField]
    private Animator failed;
    [SerializeField]
    private GameObject pauseMenu;
    [SerializeField]
    private SkeletonGraphic birdButton;
    [SerializeField]
    private Text level;
    [SerializeField]
    private GameObject revive;
    [SerializeField]
    private SkeletonGraphic tutorial;
    [SerializeField]
    private SkeletonGraphic tap;
    [SerializeField]
    private AudioSource tutorialSoundGood;
    [SerializeField]
    private AudioSource tutorialSoundBad;
    [SerializeField]
    private GameObject tapToContinue;
    [SerializeField]
    private AudioSource click;
    [SerializeField]
    private Animator starsAnimator;
    [SerializeField]
    private Image star2;
    [SerializeField]
    private Image star3;
    [SerializeField]
    private AudioSource error;
    [SerializeField]
    private GameObject powerupBar;
    [SerializeField]
    private Image color;
    [SerializeField]
    private Image ice;
    [SerializeField]
    private Image fire;

    /// <summary>
    /// Starts at 3 so that the first report of 2 stars is treated as a loss.
    /// </summary>
    private int currentlyStars = 3;

    private void Start()
    {
        // The level index is shown 1-based: a GetLevelNumber of 0 displays "LEVEL: 1".
        level.text = "LEVEL: " + (BaseSceneManager<Gameplay>.Instance.GetLevelNumber() + 1).ToString();
    }

    public void Completed()
    {
        completed.Play("Base Layer.Completed", 0, 0.0f);
    }

    public void Failed()
    {
        failed.Play("Base Layer.Completed", 0, 0.0f);
    }

    public void Pause()
    {
        click.Play();
        // The pause itself is deferred to PauseAction, which is handed to FadeOutIn. The menu
        // therefore becomes active only when that callback runs.
        BaseSceneManager<Gameplay>.Instance.FadeOutIn(PauseAction);
    }

    private void PauseAction()
    {
        BaseSceneManager<Gameplay>.Instance.Pause();
        pauseMenu.SetActive(true);

        // The bird button animation restarts from "birds_appear" each time the menu opens, then
        // loops "birds_idle".
        birdButton.Initialize(false);
        birdButton.AnimationState.SetAnimation(0, "birds_appear", false);
        birdButton.AnimationState.AddAnimation(0, "birds_idle", true, 0);


    }

    private void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles on whether the pause menu is currently active in the hierarchy.
            if (pauseMenu.activeInHierarchy)
            {
                UnPause();
            }
            else
            {
                Pause();
            }
        }
        
    }

    public void UnPause()
    {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.FadeOutIn(UnPauseAction);
    }

    private void UnPauseAction()
    {
        pauseMenu.SetActive(false);
        BaseSceneManager<Gameplay>.Instance.UnPause();

    }

    public void MyBirds()
    {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.Restart(RestartType.RT_Skins);

    }

    public void Levels()
    {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.Restart(RestartType.RT_Levels);
    }

    public void Home()
    {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.Restart(RestartType.RT_None);
    }

    public void ShowRevive()
    {
        click.Play();
        revive.SetActive(true);
        StartCoroutine(CloseReviveIn5Sec());
    }

    private IEnumerator CloseReviveIn5Sec()
    {
        // WaitForSeconds uses scaled time, so the five seconds stretch or stop with
        // Time.timeScale.
        yield return new WaitForSeconds(5.0f);
        // Skips only if the offer is still shown. If the player already picked Revive or Skip, the
        // panel is inactive and the timer does nothing.
        if (revive.activeInHierarchy)
        {
            SkipRevive();
        }
        
    }

    public void SkipRevive()
    {
        click.Play();
        revive.SetActive(false);
        BaseSceneManager<Gameplay>.Instance.ShowFinalScreen(true);
    }

    public void Revive()
    {
        click.Play();
        revive.SetActive(false);
        // The video's outcome decides the next step, in ReviveCallback.
        BaseGameManager<AdsManager>.GetInstance().ShowVideo(ReviveCallback);
    }

    private void ReviveCallback(bool success)
    {
        if (success)
        {
            BaseSceneManager<Gameplay>.Instance.Revive();
        }
        else
        {
            // A failed or skipped video ends the same way as SkipRevive, with the final screen.
            BaseSceneManager<Gameplay>.Instance.ShowFinalScreen(true);
        }
    }

    /// <summary>
    /// Shows the appear clip for 0.5 s, then the chosen tutorial clip. It waits up to 8.267 s or
    /// until the first mouse press, then plays the disappear clip for 0.5333 s and hides the
    /// tutorial. Any type not listed keeps the "corn" clip with no sound.
    /// </summary>
    public IEnumerator ShowTutorialCoroutine(Gameplay.TutorialType tutorialType)
    {
        tutorial.gameObject.SetActive(true);
        tutorial.Initialize(false);
        tutorial.AnimationState.SetAnimation(0, "appear", false);
        yield return new WaitForSeconds(0.5f);

        tapToContinue.SetActive(true);

        string animationName = "corn";
        float timer = 8.267f;
        if (tutorialType == Gameplay.TutorialType.TT_GoodAndBad)
        {
            tutorialSoundGood.Play();
            animationName = "corn2";
        }
        else if (tutorialType == Gameplay.TutorialType.TT_Bomb)
        {
            tutorialSoundBad.Play();
            animationName = "tnt";
        }
        else if (tutorialType == Gameplay.TutorialType.TT_Worm)
        {
            tutorialSoundGood.Play();
            animationName = "worm";
        }

        tutorial.AnimationState.SetAnimation(0, animationName, false);
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // The press is checked after the timer is lowered, so a tap ends the wait on the frame
            // it happens.
            if (Input.GetMouseButtonDown(0)) break;
            yield return null;
        }

        // Both sounds are stopped because only one of them, or neither, was started.
        tutorialSoundGood.Stop();
        tutorialSoundBad.Stop();

        tapToContinue.SetActive(false);

        tutorial.AnimationState.SetAnimation(0, "disappear", false);
        yield return new WaitForSeconds(0.5333f);
        tutorial.gameObject.SetActive(false);
    }

    public void SetTapVisible(bool visible)
    {
        tap.gameObject.SetActive(visible);
    }

    public void SetStarsProgress(int stars, float progress)
    {
        // Only these two single-step drops animate. A jump straight from 3 to 1 plays neither
        // animation but still updates the count.
        if (currentlyStars == 3 && stars == 2)
        {
            starsAnimator.Play("Base Layer.NoThirdStar", 0, 0);
            error.Play();
        }
        else if (currentlyStars == 2 && stars == 1)
        {
            starsAnimator.Play("Base Layer.NoSecondStar", 0, 0);
            error.Play();
        }
        currentlyStars = stars;

        // Only the star currently at risk is filled. With stars = 2 and progress 0.4, star2 gets a
        // fill of 0.4. At 1 star, no fill changes.
        if (currentlyStars == 3)
        {
            star3.fillAmount = progress;
        }
        else if (currentlyStars == 2)
        {
            star2.fillAmount = progress;
        }


    }

    public void SetPowerups(float colorProgress, float iceProgress, float fireProgress)
    {
        // The bar is hidden when all three values are zero or below. Otherwise each fill is set
        // directly from its value.
        if (colorProgress > 0.0f || iceProgress > 0.0f || fireProgress > 0.0f)
        {
            powerupBar.SetActive(true);
            color.fillAmount = colorProgress;
            ice.fillAmount = iceProgress;
            fire.fillAmount = fireProgress;
        }
        else
        {
            powerupBar.SetActive(false);
        }
    }


}
