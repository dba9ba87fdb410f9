using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene1 manager. It opens the menu screens, plays a level prefab, turns taps into pecks at the
/// hen's beak and ends the level with stars, unlock and the next level. The Feeding scene holds one
/// too and is told of the score and of each fruit's end.
/// </summary>
public class Gameplay : BaseSceneManager<Gameplay>
{
    public enum TutorialType
    {
        TT_None,
        TT_GoodAndBad,
        TT_Bomb,
        TT_Worm
    }

    [SerializeField]
    private List<Level> levels;
    [SerializeField]
    private Hud hud;
    [SerializeField]
    private Hen hen;
    [SerializeField]
    private StartScreen startScreen;
    [SerializeField]
    private Skins skins;
    [SerializeField]
    private LevelScreen levelScreen;
    [SerializeField]
    private GameSettings settings;
    [SerializeField]
    private Modes modes;
    [SerializeField]
    private UpdateScreen updateScreen;
    [SerializeField]
    private GamePassed gamePassed;
    [SerializeField]
    private Image fade;

    /// <summary>
    /// Static so the value survives a scene load: the reloaded Scene1 plays the level at once.
    /// </summary>
    private static bool playOnStart;

    /// <summary>
    /// Freeze and fire last this long, in seconds of real time.
    /// </summary>
    private const float powerupDuration = 3.0f;
    private const float fadeDuration = 0.25f;

    private Level currentLevel;
    private int levelNumber;
    private bool isPlaying;
    private bool isPaused;
    private bool isTutorialShown;
    private float levelTime;
    private int stars = 3;
    private int wormsEaten;
    private bool isWormGold;
    /// <summary>
    /// Active from StartColorSwitch to DisableColorSwitch; the bar shows it only until
    /// EndColorSwitch.
    /// </summary>
    private bool colorSwitchActive, colorSwitchShown;
    private float iceTimer, fireTimer;

    /// <summary>
    /// The feeding mode's manager when this runs in the Feeding scene, otherwise null.
    /// </summary>
    private Feeding feeding
    {
        get { return BaseSceneManager<Feeding>.Instance; }
    }

    private void Awake()
    {
        levelNumber = PlayerPrefs.HasKey("levelNumber") ? PlayerPrefs.GetInt("levelNumber") : 0;
    }

    private void Start()
    {
        UpdateSoundSettings();
        // In the Feeding scene, Feeding starts the fruits.
        if (feeding != null)
        {
            return;
        }
        RestartType restartType = BaseGameManager<MainManager>.GetInstance().GetCurrentRestartType();
        if (playOnStart)
        {
            playOnStart = false;
            Play();
        }
        else if (restartType == RestartType.RT_Skins)
        {
            skins.gameObject.SetActive(true);
        }
        else if (restartType == RestartType.RT_Levels)
        {
            levelScreen.gameObject.SetActive(true);
        }
        else
        {
            startScreen.gameObject.SetActive(true);
            // Shown over the start screen until it is closed once.
            updateScreen.gameObject.SetActive(!PlayerPrefs.HasKey("updateClosed"));
        }
    }

    private void Update()
    {
        if (!isPlaying || IsPaused())
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Peck();
        }
        hud.SetPowerups(colorSwitchShown ? currentLevel.GetColorSwichProgress() : 0.0f, iceTimer / powerupDuration, fireTimer / powerupDuration);
        if (feeding == null)
        {
            // 3 stars under the first time, 2 under the second, else 1; the meter of the star at
            // risk falls from full to empty.
            levelTime += Time.deltaTime;
            float time3 = currentLevel.GetTimeFor3Stars();
            float time2 = currentLevel.GetTimeFor2Stars();
            stars = levelTime < time3 ? 3 : levelTime < time2 ? 2 : 1;
            hud.SetStarsProgress(stars, stars == 3 ? 1 - levelTime / time3 : stars == 2 ? 1 - (levelTime - time3) / (time2 - time3) : 0.0f);
        }
        if (isPlaying && currentLevel.SeedsLeft() <= 0)
        {
            Finish(false);
        }
    }

    public void Restart(RestartType restartType)
    {
        BaseGameManager<MainManager>.GetInstance().Restart(restartType);
    }

    public bool IsPaused()
    {
        return isPaused || isTutorialShown;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void UnPause()
    {
        isPaused = false;
    }

    public void FadeOutIn(Action action)
    {
        StartCoroutine(FadeOutInCoroutine(action));
    }

    /// <summary>
    /// Darkens the screen, runs the action while it is dark and lightens it again, in real time so
    /// slow motion does not stretch it.
    /// </summary>
    private IEnumerator FadeOutInCoroutine(Action action)
    {
        fade.gameObject.SetActive(true);
        float timer = 0.0f;
        while (timer < fadeDuration)
        {
            timer = Mathf.Min(timer + Time.unscaledDeltaTime, fadeDuration);
            fade.color = new Color(0, 0, 0, timer / fadeDuration);
            yield return null;
        }
        action();
        while (timer > 0.0f)
        {
            timer = Mathf.Max(timer - Time.unscaledDeltaTime, 0.0f);
            fade.color = new Color(0, 0, 0, timer / fadeDuration);
            yield return null;
        }
        fade.gameObject.SetActive(false);
    }

    public Level GetCurrentLevel()
    {
        return currentLevel;
    }

    public int GetLevelNumber()
    {
        return levelNumber;
    }

    /// <summary>
    /// Saved under "levelNumber" in Scene1; the fruits of feeding mode are not saved.
    /// </summary>
    public void SetLevelNumber(int n)
    {
        levelNumber = n;
        if (feeding == null)
        {
            PlayerPrefs.SetInt("levelNumber", n);
            PlayerPrefs.Save();
        }
    }

    public int GetLevelsCount()
    {
        return levels.Count;
    }

    public int GetLastLevelUnlocked()
    {
        return PlayerPrefs.HasKey("lastLevelUnlocked") ? PlayerPrefs.GetInt("lastLevelUnlocked") : 0;
    }

    public void UnlockLevel(int n)
    {
        if (n > GetLastLevelUnlocked())
        {
            PlayerPrefs.SetInt("lastLevelUnlocked", n);
            PlayerPrefs.Save();
        }
    }

    public Level.FruitType GetLevelFruitType(int n)
    {
        return levels[n].GetFruitType();
    }

    public bool DoesLevelHasFog(int n)
    {
        return levels[n].HasFog();
    }

    public int GetStarsOnLevel(int n)
    {
        return PlayerPrefs.HasKey("stars" + n) ? PlayerPrefs.GetInt("stars" + n) : 0;
    }

    /// <summary>
    /// Replaces the fruit with a new copy of the current level and puts the hen on it. The hen
    /// leaves the old fruit before it goes and starts from the level's start position, which
    /// GetHenHolder turns the holder towards.
    /// </summary>
    public void Play()
    {
        startScreen.gameObject.SetActive(false);
        hud.gameObject.SetActive(true);
        hen.gameObject.SetActive(true);
        hen.transform.parent = null;
        if (currentLevel != null)
        {
            Destroy(currentLevel.gameObject);
        }
        hen.transform.position = levels[levelNumber].GetStartPosition();
        currentLevel = Instantiate(levels[levelNumber]);
        hen.transform.parent = currentLevel.GetHenHolder(hen.transform.position);
        hen.SetSkin(BaseGameManager<SkinManager>.GetInstance().GetCurrentSkinName());
        hen.SetFogEnabled(currentLevel.HasFog());
        hen.Run();
        BaseGameManager<MusicManager>.GetInstance().LevelStarted();
        hud.SetTapVisible(true);
        levelTime = 0.0f;
        colorSwitchActive = colorSwitchShown = false;
        isPlaying = true;
        if (feeding == null)
        {
            BaseSceneManager<BackgroundSwitcher>.Instance.SetBackground(currentLevel.GetFruitType(), currentLevel.HasFog());
            // The first level teaches the plain seeds, later ones only their own lesson.
            if (levelNumber == 0 || currentLevel.GetTutorialType() != TutorialType.TT_None)
            {
                StartCoroutine(TutorialCoroutine(currentLevel.GetTutorialType()));
            }
        }
    }

    /// <summary>
    /// The game stands paused while the lesson shows, so the tap that closes it does not peck;
    /// a pause menu opened meanwhile keeps it paused after the lesson.
    /// </summary>
    private IEnumerator TutorialCoroutine(TutorialType tutorialType)
    {
        isTutorialShown = true;
        yield return hud.ShowTutorialCoroutine(tutorialType);
        isTutorialShown = false;
    }

    /// <summary>
    /// Pecks at the beak: the insect or the nearest uneaten, reachable seed under it, whichever is
    /// nearer.
    /// </summary>
    private void Peck()
    {
        hud.SetTapVisible(false);
        Vector3 beak = hen.transform.position + hen.correction;
        float nearest;
        Seed target = GetSeedUnderBeak(beak, out nearest);
        Insect insect = currentLevel.GetInsect();
        if (insect != null && insect.HowIsPointIn(beak) < nearest)
        {
            hen.Attack();
            insect.WasEaten();
            if (!insect.IsGood())
            {
                Fail();
            }
        }
        else if (target == null)
        {
            hen.Attack();
        }
        else if (target.seedState == Seed.SeedState.Hull)
        {
            hen.Attack();
            target.KickHull();
        }
        else if (target.seedState == Seed.SeedState.Worm)
        {
            hen.TakeWorn();
            target.WormEaten();
            currentLevel.WormEaten(target.wormSize);
        }
        else if (target.seedType == Seed.SeedType.Bad || !target.IsOpened())
        {
            // A bad seed is eaten, so a revived hen goes on past it; a closed one stays.
            if (target.seedType == Seed.SeedType.Bad)
            {
                target.WasEaten();
            }
            Fail();
        }
        else
        {
            hen.Attack();
            EatSeed(target);
        }
    }

    /// <summary>
    /// The uneaten, reachable seed nearest the beak, if any is under it. Ring fruits mark the
    /// ring the hen is on with isOnTopRadius; the rings under it are out of reach.
    /// </summary>
    private Seed GetSeedUnderBeak(Vector3 beak, out float nearest)
    {
        Seed target = null;
        nearest = 1.0f;
        foreach (Seed seed in currentLevel.GetAllSeeds())
        {
            float distance = seed.HowIsPointIn(beak);
            if (distance < nearest && seed.seedState != Seed.SeedState.Eaten && seed.seedState != Seed.SeedState.Respawn && seed.isOnTopRadius && currentLevel.IsSeedAccesible(seed))
            {
                nearest = distance;
                target = seed;
            }
        }
        return target;
    }

    /// <summary>
    /// Good seeds count down the fruit (and score in feeding mode); the others start their effect.
    /// Guns shoot good seeds instead of eating them. Bombs and lasers shrink the fruit themselves.
    /// </summary>
    private void EatSeed(Seed seed)
    {
        SkinManager.WeaponType weapon = BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType();
        bool isGood = seed.seedType == Seed.SeedType.Good || seed.seedType == Seed.SeedType.Respawn;
        if (seed.seedType == Seed.SeedType.UFO)
        {
            StartCoroutine(UFOCoroutine(seed.TakeUFO()));
        }
        if (isGood && weapon != SkinManager.WeaponType.WT_Beak && weapon != SkinManager.WeaponType.WT_Knife)
        {
            seed.WasShoot();
        }
        else
        {
            seed.WasEaten();
        }
        switch (seed.seedType)
        {
            case Seed.SeedType.Bomb:
                currentLevel.BombExplode(seed);
                return;
            case Seed.SeedType.Laser:
                int points = currentLevel.LaserExplode(seed);
                if (feeding != null)
                {
                    feeding.AddScore(points);
                }
                return;
            case Seed.SeedType.Color:
                // A colour seed eaten during a switch does not start a second one.
                if (!colorSwitchActive)
                {
                    currentLevel.ColorSwitch();
                }
                break;
            case Seed.SeedType.Freeze:
                StartCoroutine(FreezeCoroutine());
                break;
            case Seed.SeedType.Fire:
                StartCoroutine(FireCoroutine());
                break;
            case Seed.SeedType.Good:
            case Seed.SeedType.Respawn:
                currentLevel.GoodSeedEaten();
                if (feeding != null)
                {
                    feeding.AddScore(1);
                }
                break;
        }
        currentLevel.ShrinkFruit(seed);
    }

    /// <summary>
    /// A bad peck stops the level. Scene1 offers a revive when a video is ready; feeding mode ends
    /// the round.
    /// </summary>
    private void Fail()
    {
        isPlaying = false;
        hen.Fail();
        hen.BadPshik();
        currentLevel.FailAttack();
        if (feeding == null && BaseGameManager<AdsManager>.GetInstance().IsVideoReady())
        {
            hud.ShowRevive();
        }
        else
        {
            ShowFinalScreen(true);
        }
    }

    /// <summary>
    /// Slow motion: the world and the music run at half speed.
    /// </summary>
    private IEnumerator FreezeCoroutine()
    {
        Time.timeScale = 0.5f;
        BaseGameManager<MusicManager>.GetInstance().SetPitch(0.5f);
        for (iceTimer = powerupDuration; iceTimer > 0.0f; iceTimer -= Time.unscaledDeltaTime)
        {
            yield return null;
        }
        iceTimer = 0.0f;
        Time.timeScale = 1.0f;
        BaseGameManager<MusicManager>.GetInstance().SetPitch(1.0f);
    }

    private IEnumerator FireCoroutine()
    {
        hen.SetTrailActive(true);
        for (fireTimer = powerupDuration; fireTimer > 0.0f; fireTimer -= Time.unscaledDeltaTime)
        {
            yield return null;
        }
        fireTimer = 0.0f;
        hen.SetTrailActive(false);
    }

    /// <summary>
    /// The UFO taken off its seed flies up out of sight in 1 s and is destroyed.
    /// </summary>
    private IEnumerator UFOCoroutine(SkeletonAnimation ufo)
    {
        for (float timer = 0.0f; timer < 1.0f; timer += Time.deltaTime)
        {
            ufo.transform.position += Vector3.up * 10.0f * Time.deltaTime;
            yield return null;
        }
        Destroy(ufo.gameObject);
    }

    /// <summary>
    /// Ends the level once, whichever check sees it first. A cleared fruit keeps its best stars
    /// and unlocks the next level.
    /// </summary>
    public void Finish(bool failed)
    {
        if (!isPlaying)
        {
            return;
        }
        isPlaying = false;
        currentLevel.Clean();
        if (!failed && feeding == null)
        {
            PlayerPrefs.SetInt("stars" + levelNumber, Mathf.Max(stars, GetStarsOnLevel(levelNumber)));
            UnlockLevel(levelNumber + 1);
        }
        ShowFinalScreen(failed);
    }

    public void ShowFinalScreen(bool failed)
    {
        if (feeding != null)
        {
            feeding.FruitFinished(failed);
        }
        else
        {
            StartCoroutine(FinalScreenCoroutine(failed));
        }
    }

    /// <summary>
    /// Shows the completed or failed banner and asks for an interstitial. Then Scene1 reloads to
    /// play the next level, or the same one after a fail, so the HUD starts afresh; after the last
    /// level GamePassed shows instead.
    /// </summary>
    private IEnumerator FinalScreenCoroutine(bool failed)
    {
        if (failed)
        {
            hud.Failed();
        }
        else
        {
            hud.Completed();
        }
        BaseGameManager<AdsManager>.GetInstance().ShowInterstitial();
        yield return new WaitForSeconds(2.0f);
        if (!failed && levelNumber == levels.Count - 1)
        {
            hud.gameObject.SetActive(false);
            gamePassed.gameObject.SetActive(true);
        }
        else
        {
            if (!failed)
            {
                SetLevelNumber(levelNumber + 1);
            }
            playOnStart = true;
            Restart(RestartType.RT_None);
        }
    }

    public void Revive()
    {
        isPlaying = true;
        hen.Run();
    }

    public bool IsWormGold()
    {
        return isWormGold;
    }

    /// <summary>
    /// Called on every worm eaten: every third worm comes out gold.
    /// </summary>
    public void RefreshWorm()
    {
        wormsEaten++;
        isWormGold = wormsEaten % 3 == 2;
    }

    public void StartColorSwitch()
    {
        colorSwitchActive = true;
        colorSwitchShown = true;
    }

    /// <summary>
    /// The bar empties 0.4 s before the converted seeds turn back.
    /// </summary>
    public void EndColorSwitch()
    {
        colorSwitchShown = false;
    }

    public void DisableColorSwitch()
    {
        colorSwitchActive = false;
    }

    /// <summary>
    /// Applies the flags as GameSettings stores them, a missing key counting as on: sounds through
    /// the listener's volume, music by muting the music manager's sources.
    /// </summary>
    public void UpdateSoundSettings()
    {
        bool shotsOn = PlayerPrefs.HasKey("shotsOn") ? PlayerPrefs.GetInt("shotsOn") == 1 : true;
        bool musicOn = PlayerPrefs.HasKey("musicOn") ? PlayerPrefs.GetInt("musicOn") == 1 : true;
        AudioListener.volume = shotsOn ? 1.0f : 0.0f;
        foreach (AudioSource source in BaseGameManager<MusicManager>.GetInstance().GetComponentsInChildren<AudioSource>(true))
        {
            source.mute = !musicOn;
        }
    }

    public void OpenSkins()
    {
        SwitchScreen(startScreen, skins);
    }

    public void CloseSkins()
    {
        SwitchScreen(skins, startScreen);
    }

    public void OpenLevels()
    {
        SwitchScreen(startScreen, levelScreen);
    }

    public void CloseLevels()
    {
        SwitchScreen(levelScreen, startScreen);
    }

    public void OpenSettings()
    {
        SwitchScreen(startScreen, settings);
    }

    public void CloseSettings()
    {
        SwitchScreen(settings, startScreen);
    }

    public void OpenModes()
    {
        SwitchScreen(startScreen, modes);
    }

    public void CloseModes()
    {
        SwitchScreen(modes, startScreen);
    }

    private void SwitchScreen(MonoBehaviour from, MonoBehaviour to)
    {
        from.gameObject.SetActive(false);
        to.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pays today's bonus into the coins if it is still waiting.
    /// </summary>
    public void OpenDailyBonus()
    {
        int reward = BaseGameManager<OnlineManager>.GetInstance().GetRewardSize();
        if (reward > 0)
        {
            BaseGameManager<MainManager>.GetInstance().CoinsEarned(reward);
            BaseGameManager<OnlineManager>.GetInstance().TakeReward();
        }
    }

    public void CloseUpdate()
    {
        updateScreen.gameObject.SetActive(false);
        PlayerPrefs.SetInt("updateClosed", 1);
        PlayerPrefs.Save();
    }
}
