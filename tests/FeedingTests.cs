/*
 * Plays the feeding mode end to end through the Driver's text commands, then checks the text that
 * Show() dumps and the values saved in PlayerPrefs. StartFeeding builds a fresh Game, seeds Random
 * and presses through the start and modes screens, so each test begins in the same round. Peck
 * steps one frame at a time until a fitting open seed is under the beak, then taps it. The test
 * keeps its own score from Peck's return values and compares it with the shown score and the saved
 * best. Each test owns its Game in a using block, and disposing it clears the host and the data
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FeedingTests
{
    /// <summary>From the start screen into a feeding round.</summary>
    private static Game StartFeeding()
    {
        Game game = new Game();
        // Seeding after the Game is built and before the mode starts fixes the random draws the
        // round makes, so the loops below meet the same seeds on every run.
        Random.InitState(3);
        game.Driver.Run("press StartScreen.CloseUpdate");
        game.Driver.Run("press StartScreen.OpenModes");
        game.Driver.Run("press Modes.StartFeeding");
        // One second lets the round open before the first frame is inspected.
        game.Driver.Wait(1);
        return game;
    }

    /// <summary>Pecks hulls and worms under the beak (when no insect is) until an open seed of the given
    /// types is under it, and pecks that. True when a good seed was eaten.</summary>
    private static bool Peck(Driver driver, string types)
    {
        // At most 3000 frames, one per pass, before the search gives up.
        for (int i = 0; i < 3000; i++)
        {
            // The Show line starting with " > " describes what is under the beak. With none, the
            // empty string matches no pattern, so the pass only advances a frame.
            string under = driver.Show().Split('\n').FirstOrDefault(l => l.StartsWith(" > ")) ?? "";
            Insect insect = BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().GetInsect();
            Hen hen = BaseSceneManager<Hen>.Instance;
            // This is read before the tap, so the return value says whether a Good or Respawn seed
            // was eaten whatever types asked for; Peck(d, "Bad") returns false.
            bool good = Regex.IsMatch(under, @" (Good|Respawn) Default$");
            // A HowIsPointIn value of 1 or more at the beak is treated as the insect being far
            // enough away that the tap will not land on it.
            bool free = insect == null || insect.HowIsPointIn(hen.transform.position + hen.correction) >= 1f;
            // types is pasted into a regex alternation, so "Good|Respawn" accepts either word.
            // Only lines ending in " Default" count as a target.
            if (free && Regex.IsMatch(under, " (" + types + ") Default$"))
            {
                driver.Tap(Screen.width / 2f, Screen.height / 2f);
                return good;
            }
            // Hull and worm lines are tapped to get them out of the way. The loop does not return,
            // so it keeps looking for the target.
            if (free && Regex.IsMatch(under, " (Hull|Worm)$"))
            {
                driver.Tap(Screen.width / 2f, Screen.height / 2f);
            }
            driver.Frames(1);
        }
        // Assert.Fail throws, so the return below is never reached; the method must still end with
        // a value.
        Assert.Fail("nothing to peck");
        return false;
    }

    /// <summary>
    /// Takes the first Show line that starts with the given text, trimmed; First throws when no
    /// line does, which fails the test.
    /// </summary>
    private static string Line(string show, string start) => show.Split('\n').First(l => l.StartsWith(start)).Trim();

    [Fact]
    public void RoundCountsTheScoreAndKeepsTheBestOnlyWhenBeaten()
    {
        using Game game = StartFeeding();
        Driver d = game.Driver;
        Assert.Contains("background: feedingBackground0", d.Show());
        int score = 0;
        // Keeps pecking good seeds until the score is at least 10 and the background has changed
        // from feedingBackground0.
        while (score < 10 || d.Show().Contains("background: feedingBackground0"))
        {
            // While only good seeds are pecked, the final screen must never open.
            Assert.DoesNotContain("FinalScreenInfinite", Line(d.Show(), "screens:"));
            score += Peck(d, "Good|Respawn") ? 1 : 0;
        }
        d.Wait(0.5f);
        Assert.Contains("text score: " + score, d.Show());
        // A fruit cleared at once after its colour seed leaves the next fruit's colour seed working.
        for (int switches = 0; switches < 2;)
        {
            Level fruit = BaseSceneManager<Gameplay>.Instance.GetCurrentLevel();
            // A Color seed is pecked only on a fruit that still has seeds, so its power bar opens
            // while more fruit is to come.
            if (fruit.SeedsLeft() > 0 && fruit.GetAllSeeds().Any(s => s.seedType == Seed.SeedType.Color))
            {
                Peck(d, "Color");
                Assert.Contains("open: powerupBar", d.Show());
                switches++;
            }
            // Calls GoodSeedEaten until SeedsLeft reaches 0, clearing the fruit at once without
            // pecks; the 1.6 s wait then brings the next fruit.
            while (fruit.SeedsLeft() > 0)
            {
                fruit.GoodSeedEaten();
            }
            d.Wait(1.6f);
        }
        // Pecking a bad seed ends the round.
        Peck(d, "Bad");
        d.Wait(1.5f);

        string show = d.Show();
        // The round beat the saved best of 0, so the final screen reports a new record, stores the
        // score under feedingScore and writes none of the level-mode keys.
        Assert.Contains("FinalScreenInfinite", Line(show, "screens:"));
        Assert.Contains("text header: NEW RECORD", show);
        Assert.Contains("text scoreText: " + score, show);
        // One or two birds, each in small_dance1 or small_dance2.
        Assert.Matches(@"^birds: \w+ small_dance[12](, \w+ small_dance[12])?$", Line(show, "birds:"));
        Assert.Equal(score, PlayerPrefs.GetInt("feedingScore"));
        Assert.False(PlayerPrefs.HasKey("levelNumber") || PlayerPrefs.HasKey("stars0") || PlayerPrefs.HasKey("lastLevelUnlocked"));

        // After a restart, an immediate bad peck ends on 0: the header shows the kept best, the
        // birds play a fail animation and the saved score stays the same.
        d.Run("press FinalScreenInfinite.Restart");
        d.Wait(1);
        Peck(d, "Bad");
        d.Wait(1.5f);
        show = d.Show();
        Assert.Contains("text header: BEST: " + score, show);
        Assert.Contains("text scoreText: 0", show);
        Assert.Matches(@"^birds: \w+ small_fail[12]$", Line(show, "birds:"));
        Assert.Equal(score, PlayerPrefs.GetInt("feedingScore"));

        d.Run("press FinalScreenInfinite.Home");
        d.Wait(0.5f);
        Assert.Contains("screens: StartScreen", d.Show());
    }

    [Fact]
    public void FinalScreenShowsTheAlertOnlyForANewlyAffordableBird()
    {
        using Game game = StartFeeding();
        // Thirty coins are earned before the final screen is set up by hand.
        game.Driver.Run("press MainManager.CoinsEarned 30");
        FinalScreenInfinite final = Host.Objects.Single(g => g.name == "finalScreen").GetComponent<FinalScreenInfinite>();
        final.gameObject.SetActive(true);
        List<string> birds = new List<string> { "crow" };

        // Init is called twice with the same arguments. Only the first call shows the alert
        // version of the bird button.
        final.Init(false, 5, 3, birds);
        Assert.Contains("bird button: birds_appear_alert", game.Driver.Show());
        final.Init(false, 5, 3, birds);
        // Removing "\r" lets the "\n" after the plain name match whatever line endings Show uses.
        Assert.Contains("bird button: birds_appear\n", game.Driver.Show().Replace("\r", ""));
    }

    [Fact]
    public void FinalScreenSharesThePhotoAndOpensTheShop()
    {
        using Game game = StartFeeding();
        // An immediate bad peck ends the round with 0, which the share text repeats.
        Peck(game.Driver, "Bad");
        game.Driver.Wait(1.5f);

        game.Driver.Run("press FinalScreenInfinite.SharePhoto");
        game.Driver.Frames(1);
        // The photo is expected in this Game's own data folder, and its path appears in brackets
        // in the share output.
        string photo = Path.Combine(game.DataPath, "photo.png");
        Assert.Contains("Share: Hey! I earned 0 in feeding mode", game.Output.ToString());
        Assert.Contains("[" + photo + "]", game.Output.ToString());
        Assert.True(File.Exists(photo));

        // Skins leaves the final screen for Scene1 with only the Skins screen open.
        game.Driver.Run("press FinalScreenInfinite.Skins");
        game.Driver.Wait(0.5f);
        string show = game.Driver.Show();
        Assert.Contains("scene: Scene1", show);
        Assert.Equal("screens: Skins", Line(show, "screens:"));
    }
}
