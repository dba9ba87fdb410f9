/*
 * Checks the menu screens, shop, settings, purchases and saves by pressing named handlers through
 * the Driver, then reading Show() and the Output writer. Several tests start a second Driver on
 * the same DataPath to check that what the first one saved is read back at start. Set-up is
 * written straight into PlayerPrefs or through the MainManager and SkinManager singletons before
 * acting.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using Xunit;

public class MenuTests
{
    private static MainManager Main => BaseGameManager<MainManager>.GetInstance();

    [Fact]
    public void StartScreenShowsTheBirdAndPaysTheDailyBonusOnceADay()
    {
        using Game game = new Game();
        Assert.Contains("bird: pigeon idle", game.Driver.Show());
        Assert.Contains("bird button: birds_appear; daily bonus: daily_bonus_active", game.Driver.Show());
        // Pressing the bonus twice pays only once: 10 coins after the wait.
        game.Driver.Press("StartScreen.OpenDailyBonus");
        game.Driver.Press("StartScreen.OpenDailyBonus");
        game.Driver.Wait(1.1f);
        Assert.Contains("coins: 10", game.Driver.Show());
        Assert.DoesNotContain("daily_bonus_active", game.Driver.Show());

        // Moving the saved bonus day back by one makes the bonus active again, and the next press
        // brings the coins to 20.
        PlayerPrefs.SetInt("dailyBonusDay", PlayerPrefs.GetInt("dailyBonusDay") - 1);
        game.Driver.Wait(1.1f);
        Assert.Contains("daily_bonus_active", game.Driver.Show());
        game.Driver.Press("StartScreen.OpenDailyBonus");
        Assert.Equal(20, Main.GetCoins());
    }

    [Fact]
    public void PauseStopsTheLevelUntilResumed()
    {
        using Game game = new Game();
        game.Driver.Press("StartScreen.Play");
        game.Driver.Wait(1);
        // Escape pauses the level; after 10 s the pause menu is open.
        game.Driver.Key(KeyCode.Escape);
        game.Driver.Wait(10);
        string paused = game.Driver.Show();
        Assert.Contains("open: pauseMenu", paused);
        Assert.Contains("(paused)", paused);
        // Another second changes nothing in the show while the game is paused.
        game.Driver.Wait(1);
        Assert.Equal(paused, game.Driver.Show());

        game.Driver.Press("Hud.UnPause");
        game.Driver.Wait(0.5f);
        Assert.DoesNotContain("pause", game.Driver.Show());
    }

    [Theory]
    [InlineData("Hud.MyBirds", "Skins")]
    [InlineData("Hud.Levels", "LevelScreen")]
    [InlineData("Hud.Home", "StartScreen")]
    public void PauseMenuReloadsIntoTheScreenAskedForOnce(string button, string screen)
    {
        using Game game = new Game();
        game.Driver.Press("StartScreen.Play");
        game.Driver.Press("Hud.Pause");
        game.Driver.Wait(0.5f);
        game.Driver.Press(button);
        game.Driver.Wait(0.1f);
        Assert.Contains("screens: " + screen, game.Driver.Show());
        // After the reload the restart type is back at RT_None, so the chosen screen is not opened
        // again.
        Assert.Equal(RestartType.RT_None, Main.GetCurrentRestartType());
    }

    [Theory]
    [InlineData(0, "Hud", 1)]
    [InlineData(2, "Hud", 3)]
    [InlineData(3, "LevelScreen", 2)]
    public void LevelMapPlaysUnlockedLevelsAndTheNextOneByVideo(int icon, string screen, int level)
    {
        using Game game = new Game();
        PlayerPrefs.SetInt("stars0", 2);
        PlayerPrefs.SetInt("lastLevelUnlocked", 1);
        PlayerPrefs.SetInt("levelNumber", 1);
        // A restart with RT_Levels opens the level map using the saved stars and unlock values.
        Main.Restart(RestartType.RT_Levels);
        game.Driver.Wait(0.1f);
        Assert.Contains("icons: 1 passed **, 2 active, 3 video, 4 locked", game.Driver.Show());

        // Clicks are fired through the icon's EventTrigger. Icon 0 plays a passed level and icon 2
        // the video level, which also raises lastLevelUnlocked to 2; icon 3 is locked, so the map
        // stays.
        Object.FindObjectsOfType<LevelIcon>()[icon].GetComponent<EventTrigger>().Fire(EventTriggerType.PointerClick);
        game.Driver.Wait(0.1f);
        Assert.Contains("screens: " + screen, game.Driver.Show());
        Assert.Contains("level: " + level, game.Driver.Show());
        Assert.Equal(level == 3 ? 2 : 1, PlayerPrefs.GetInt("lastLevelUnlocked"));
    }

    [Theory]
    [InlineData("LevelScreen", "OpenLevels", "OnLevelClicked")]
    [InlineData("Skins", "OpenSkins", "OnSkinClicked")]
    public void ADragDownTheListIsNoTap(string list, string open, string click)
    {
        using Game game = new Game();
        game.Driver.Press("StartScreen." + open);
        // The pointer goes down at y 900 and moves to y 700 over two frames. That drag makes the
        // later click do nothing, so the list screen stays open.
        Input.mousePosition = new Vector3(300f, 900f, 0f);
        game.Driver.Press(list + ".OnPointerDown");
        Input.mousePosition = new Vector3(300f, 700f, 0f);
        game.Driver.Frames(2);
        game.Driver.Press(list + ".OnPointerUp");
        game.Driver.Press(list + "." + click, 0);
        Assert.Contains("screens: " + list, game.Driver.Show());
    }

    [Fact]
    public void ShopBuysASkinWithGiftCoinsAndTheHenWearsIt()
    {
        using Game game = new Game();
        game.Driver.Press("StartScreen.OpenSkins");
        // Five videos bring the coins to 50, which is not enough for the owl at 70.
        for (int i = 0; i < 5; i++)
        {
            game.Driver.Press("Skins.VideoTapped");
            game.Driver.Wait(1.1f);
        }
        game.Driver.Press("Skins.OnSkinClicked", 5);
        Assert.Contains("coins: 50", game.Driver.Show());
        Assert.Contains("5 owl shop locked 70", game.Driver.Show());

        // The army chick costs 50. Buying it opens the new skin screen and leaves 0 coins.
        game.Driver.Press("Skins.OnSkinClicked", 3);
        Assert.Contains("open: newSkinScreen", game.Driver.Show());
        game.Driver.Wait(3.2f);
        game.Driver.Tap(0, 0);
        game.Driver.Wait(2);
        Assert.Contains("coins: 0", game.Driver.Show());
        Assert.Contains("3 army_chick idle_ak47 (big),", game.Driver.Show());

        // Clicking an owned skin selects it; the start screen bird and the hen in a level then
        // wear it.
        game.Driver.Press("Skins.OnSkinClicked", 3);
        Assert.Contains("bird: army_chick idle_ak47", game.Driver.Show());
        game.Driver.Press("StartScreen.OpenSkins");
        Assert.Empty(Host.Errors);
        Assert.Contains("0 pigeon shop, ", game.Driver.Show());
        game.Driver.Press("Skins.CloseSkins");
        game.Driver.Press("StartScreen.Play");
        game.Driver.Wait(1);
        Assert.Contains("hen: run_ak47, skin army_chick", game.Driver.Show());
    }

    [Fact]
    public void VideoSkinsCountDownUnlockAndAreReadBackOnTheNextStart()
    {
        using Game game = new Game();
        // Leaderboard and achievement records are cleared first, so the progress value comes from
        // this test alone.
        Social.scores.Clear();
        Social.progress.Clear();
        game.Driver.Press("StartScreen.OpenSkins");
        game.Driver.Press("Skins.OnSkinClicked", 12);
        // A video skin counts down its remaining videos, here to 2.
        Assert.Contains("12 toucan shop locked 2,", game.Driver.Show());
        game.Driver.Wait(1.1f);
        game.Driver.Press("Skins.OnSkinClicked", 2);
        Assert.Contains("open: newSkinScreen", game.Driver.Show());
        // Unlocking the crow reports 300/22, about 13.636, for birdsUnlocked.
        Assert.Equal(300.0 / 22, Social.progress["birdsUnlocked"], 3);

        // A second Driver on the same folder reads back the unlocked skins, the video countdown
        // and the Social scores.
        Driver next = Driver.Start(game.DataPath, game.Output);
        next.Press("StartScreen.ShowLeaderboards");
        next.Press("StartScreen.ShowAchievements");
        Assert.Contains("Leaderboards: [feedingScore, 0], [footballScore, 0]", game.Output.ToString());
        Assert.Contains("Achievements: [birdsUnlocked, 13.6", game.Output.ToString());
        next.Press("StartScreen.OpenSkins");
        string cards = next.Show();
        Assert.Contains("2 crow dance2 (big), 3 army_chick idle_ak47 locked 50", cards);
        Assert.Contains("12 toucan shop locked 2, ", cards);
        Assert.Contains("18 hen shop, ", cards);
    }

    [Fact]
    public void CanBuyNewBirdSkipsTheVideoSkins()
    {
        using Game game = new Game();
        SkinManager skins = BaseGameManager<SkinManager>.GetInstance();
        // Nine skins are marked unlocked before the skins are read back from the saves.
        foreach (int i in new[] { 1, 3, 5, 6, 7, 8, 9, 10, 11 })
        {
            PlayerPrefs.SetInt("skinUnlocked" + i, 1);
        }
        skins.LoadFromSaves();
        Main.CoinsEarned(140);
        // At 140 coins no new bird can be bought; at 150 the first check answers true and the next
        // one false.
        Assert.False(skins.CanBuyNewBird());
        Main.CoinsEarned(10);
        Assert.True(skins.CanBuyNewBird());
        Assert.False(skins.CanBuyNewBird());
    }

    [Fact]
    public void SettingsPersistAndTheStoreAnswersUnpaid()
    {
        using Game game = new Game();
        game.Driver.Press("StartScreen.OpenSettings");
        game.Driver.Press("GameSettings.SoundsClicked");
        game.Driver.Press("GameSettings.MusicClicked");
        // With purchases not approved, NoAds and Restore fail, and NoAds is not stored.
        game.Driver.Press("GameSettings.NoAds");
        game.Driver.Press("GameSettings.Restore");
        game.Driver.Press("GameSettings.TestAds");
        Assert.Contains("On purchase failed", game.Output.ToString());
        Assert.Contains("Restore purchases failed", game.Output.ToString());
        Assert.Contains("IronSource integration", game.Output.ToString());
        Assert.False(PlayerPrefs.HasKey("NoAds"));

        // A new start reads back the sound and music choices. ResetProgress then empties
        // PlayerPrefs.
        Driver next = Driver.Start(game.DataPath, game.Output);
        next.Press("StartScreen.OpenSettings");
        string show = next.Show();
        Assert.Contains("SOUNDS OFF", show);
        Assert.Contains("MUSIC OFF", show);
        Assert.Contains("sound volume: 0; music muted: True; banner: shown", show);
        next.Press("GameSettings.ResetProgress");
        Assert.Empty(PlayerPrefs.All);
    }

    [Fact]
    public void APaidNoAdsPurchaseRemovesTheBannerAndReportsTheTransaction()
    {
        using Game game = new Game();
        // With purchases approved, NoAds is stored, the banner is hidden and the last recorded
        // transaction is for the NoAds product.
        StandardPurchasingModule.ApprovePurchasesForTests = true;
        game.Driver.Press("StartScreen.OpenSettings");
        game.Driver.Press("GameSettings.NoAds");
        game.Driver.Frames(1);
        Assert.True(PlayerPrefs.HasKey("NoAds"));
        Assert.False(IronSource.Agent.bannerShown);
        Assert.StartsWith("1 x " + AdsManager.productIDNoAds + " at ", Tenjin.transactions.Last());
    }

    [Fact]
    public void ModesShowBestScoresWithRanksAndStartAMode()
    {
        using Game game = new Game();
        // A feeding best of 75 shows the PRO rank; a football best of 4 shows no rank line.
        PlayerPrefs.SetInt("feedingScore", 75);
        PlayerPrefs.SetInt("footballScore", 4);
        game.Driver.Press("StartScreen.OpenModes");
        string show = game.Driver.Show();
        Assert.Contains("text feedingScoreText: 75", show);
        Assert.Contains("text feedingLevelText: PRO", show);
        Assert.Contains("text footballScoreText: 4", show);
        Assert.DoesNotContain("footballLevelText", show);
        game.Driver.Press("Modes.StartFootball");
        game.Driver.Wait(0.1f);
        Assert.Contains("scene: Football", game.Driver.Show());
    }

    [Fact]
    public void UpdateScreenQuitDialogAndScreenshots()
    {
        using Game game = new Game();
        // The first start shows the update screen. The C key saves screenshots in two sizes into
        // the data folder.
        Assert.Contains("screens: StartScreen, UpdateScreen", game.Driver.Show());
        game.Driver.Press("StartScreen.CloseUpdate");
        game.Driver.Key(KeyCode.C);
        game.Driver.Wait(0.1f);
        Assert.True(File.Exists(Path.Combine(game.DataPath, "iPhonePlus_1.png")));
        Assert.True(File.Exists(Path.Combine(game.DataPath, "iPadPro_1.png")));

        // On the next start the update screen no longer opens. Escape asks before quitting:
        // dismissing the popup does not quit, and YES does.
        Driver next = Driver.Start(game.DataPath, game.Output);
        Assert.DoesNotContain("UpdateScreen", next.Show());
        next.Key(KeyCode.Escape);
        next.Run("popup dismiss");
        next.Frames(1);
        Assert.False(Host.QuitRequested);
        next.Key(KeyCode.Escape);
        next.Run("popup YES");
        Assert.True(Host.QuitRequested);
    }
}
