/*
 * Starts a game, lets its driver wait 1, then checks the shown start state and that no errors were
 * logged.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheStartScreenWithTheManagersCreatedOnce()
    {
        using Game game = new Game();
        game.Driver.Wait(1);

        string show = game.Driver.Show();
        Assert.Contains("scene: Scene1", show);
        Assert.Contains("screens: StartScreen", show);
        Assert.Contains("LEVEL: 1", show);
        Assert.Contains("coins: 0", show);
        foreach (string manager in new[] { "AdsManager", "OnlineManager", "MainManager", "SkinManager", "MusicManager" })
        {
            // Unity gives instantiated copies a (Clone) suffix, so exactly one match per manager
            // means none was created twice.
            Assert.Single(Host.Objects, g => g.name == manager + "(Clone)");
        }
        Assert.Empty(Host.Errors);
    }
}
