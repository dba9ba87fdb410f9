/*
 * Plays the football mode through Driver commands, reading the ball, kick side and balance bar
 * back out of Show() with regular expressions. Football stores a saved best before the mode opens
 * and seeds Random after StartFootball is pressed but before the first frame. WaitForBall and
 * Until step frames with caps of 300 and 600, and Play acts as a scripted player: it kicks or
 * leans according to the state the show reports. The tests then check the score, the drop state,
 * the shown best and the saved record.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FootballTests
{
    /// <summary>Starts the game and opens football from the modes screen, with Random seeded and a saved best.</summary>
    private static Game Football(int seed, int best = 0)
    {
        Game game = new Game();
        // Stored before the mode opens, so this saved best is in place for the round.
        PlayerPrefs.SetInt("footballScore", best);
        game.Driver.Press("StartScreen.CloseUpdate");
        game.Driver.Press("StartScreen.OpenModes");
        game.Driver.Press("Modes.StartFootball");
        // Seeding between the press and the first frame fixes the random draws of the round;
        // BalanceSeed relies on this to get a balance task first.
        Random.InitState(seed);
        game.Driver.Frames(1);
        return game;
    }

    /// <summary>
    /// InvariantCulture reads a "." decimal point whatever the machine's locale is.
    /// </summary>
    private static float Number(Match m, int group) => float.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture);

    /// <summary>Runs frames (at most 5 s) until the falling ball is less than `above` over the kick point; returns the side to kick.</summary>
    private static string WaitForBall(Game game, float above)
    {
        // Each pass checks the show, then steps a frame. If the ball never comes close within 300
        // frames, the method returns null.
        for (int i = 0; i < 300; i++, game.Driver.Frames(1))
        {
            // Group 1 is the ball's height, group 2 the side to kick and group 3 the kick point's
            // height. The pattern only matches while the ball is falling.
            Match m = Regex.Match(game.Driver.Show(), @"ball y (\S+) falling\s+kick (\w+) at y (\S+)");
            // For example, ball y 3.2 and kick y 2.0 give 1.2, under 1.5, so the side is returned.
            // With above set to 0, the ball must already be at or below the kick point.
            if (m.Success && Number(m, 1) - Number(m, 3) < above)
            {
                return m.Groups[2].Value;
            }
        }
        return null;
    }

    /// <summary>One step of a good player: kicks the falling ball in time, or leans against the ball on the balance bar.</summary>
    private static void Play(Game game, ref float last)
    {
        string show = game.Driver.Show();
        Match bar = Regex.Match(show, @"balance bar: ball (\S+), bird ([^,]+)");
        if (bar.Success)
        {
            // The shown ball value is scaled by 1/250, so 125 becomes 0.5.
            float ball = Number(bar, 1) / 250f;
            // Holds right when the bird value is below -2·ball - 15·(ball - last), otherwise left,
            // each time for 0.05 s. With ball 0.5 and last 0.4 the threshold is -2.5, so a bird at
            // -3 holds right.
            game.Driver.Run("hold " + (Number(bar, 2) < -2f * ball - 15f * (ball - last) ? "right" : "left") + " 0.05");
            // The caller keeps last through ref, starting at 0, so the next step sees how far the
            // ball moved.
            last = ball;
        }
        else if (show.Contains("WaitingForKick"))
        {
            // Taps x 200 for the left side and 800 otherwise, including a null side. Waiting for
            // "rising" stops the next step from kicking the same fall twice.
            game.Driver.Run("tap " + (WaitForBall(game, 1.5f) == "left" ? 200 : 800) + " 960");
            Until(game, "rising");
        }
        else
        {
            game.Driver.Frames(1);
        }
    }

    /// <summary>Runs frames until the show contains text (at most 10 s); returns the show.</summary>
    private static string Until(Game game, string text)
    {
        string show = game.Driver.Show();
        // The text is checked before each frame, so the method returns at once if it is already
        // shown. After 600 frames it returns the last show anyway and leaves the failure to the
        // caller's assertions.
        for (int i = 0; i < 600 && !show.Contains(text); i++, show = game.Driver.Show())
        {
            game.Driver.Frames(1);
        }
        return show;
    }

    /// <summary>
    /// Parses the first "score N" in the show; int.Parse throws if there is none.
    /// </summary>
    private static int Score(Game game) => int.Parse(Regex.Match(game.Driver.Show(), @"score (\d+)").Groups[1].Value);

    [Fact]
    public void KicksScoreADropEndsTheRoundKeepsTheRecordAndANewRoundStarts()
    {
        using Game game = Football(1);
        Assert.Contains("football: FS_WaitingForKick, score 0", game.Driver.Show());
        float last = 0f;
        // At most 100 player steps, stopping once the score reaches 5.
        for (int i = 0; i < 100 && Score(game) < 5; i++)
        {
            Play(game, ref last);
        }
        int score = Score(game);
        // With no more input the ball falls and the round ends; the best was 0, so any score is a
        // new record and is saved.
        string dropped = Until(game, "FS_BallDropped");
        Assert.Contains("text score: " + score, dropped);
        Assert.Contains("text bestScore: new record", dropped);
        Assert.Equal(score, PlayerPrefs.GetInt("footballScore"));

        // After 2.1 s a new round waits for a kick at score 0, and the best score text is gone.
        game.Driver.Wait(2.1f);
        Assert.Contains("football: FS_WaitingForKick, score 0", game.Driver.Show());
        Assert.DoesNotContain("bestScore", game.Driver.Show());
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("tap", 1.5f, true)]
    [InlineData("key", 1.5f, true)]
    [InlineData("wrong side", 1.5f, false)]
    [InlineData("tap", 0f, false)]
    public void OnlyATimelyKickOnTheBallsSideKeepsItUp(string how, float above, bool kept)
    {
        using Game game = Football(1);
        string side = WaitForBall(game, above);
        if (how == "key")
        {
            game.Driver.Key(side == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
        }
        else
        {
            // For "tap" the ball's own side is tapped; for "wrong side" the comparison flips and
            // the other side is tapped.
            game.Driver.Tap((side == "left") == (how == "tap") ? 200 : 800, 960);
        }
        // Half a second is enough to see whether the ball was kept up or dropped.
        game.Driver.Wait(0.5f);
        Assert.Equal(kept, !game.Driver.Show().Contains("FS_BallDropped"));
        Assert.Equal(kept, Score(game) > 0);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheBallMustStayOnTheBalanceBarForThreeSeconds(bool lean)
    {
        using Game game = Football(BalanceSeed);
        // The first task here is the balance, so no score is shown yet and the bar starts at zero
        // with 3.0 s to hold.
        string show = Until(game, "balance bar");
        Assert.Contains("balance bar: ball 0, bird 0.00, 3.0 s to hold", show);
        Assert.DoesNotContain("text score", show);
        float last = 0f;
        for (int i = 0; i < 100 && game.Driver.Show().Contains("balance bar"); i++)
        {
            if (lean)
            {
                Play(game, ref last);
            }
            else
            {
                game.Driver.Frames(1);
            }
        }
        // Leaning until the bar goes away scores 5 and keeps the ball up. Doing nothing leaves the
        // score at 0 and drops the ball.
        Assert.Equal(lean ? 5 : 0, Score(game));
        Assert.Equal(lean, !game.Driver.Show().Contains("FS_BallDropped"));
    }

    [Fact]
    public void ADropBelowTheBestShowsAndKeepsTheBest()
    {
        using Game game = Football(1, 50);
        // A round with no input drops below the saved 50, which is shown and stays stored.
        Assert.Contains("text bestScore: best: 50", Until(game, "FS_BallDropped"));
        Assert.Equal(50, PlayerPrefs.GetInt("footballScore"));
    }

    /// <summary>A seed whose first task is the balance.</summary>
    private const int BalanceSeed = 14;
}
