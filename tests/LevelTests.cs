using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Level play through Gameplay as Scene1 runs it: pecks, clearing, fails and specials.</summary>
public class LevelTests
{
    private static Gameplay Play => BaseSceneManager<Gameplay>.Instance;
    private static Level Fruit => Play.GetCurrentLevel();
    private static Vector3 Beak => Hen.Instance.transform.position + Hen.Instance.correction;
    private static bool Good(Seed s) => (s.seedType == Seed.SeedType.Good || s.seedType == Seed.SeedType.Respawn) && s.seedState != Seed.SeedState.Worm && s.IsOpened();

    /// <summary>Plays level n as the level map would, with bird skin; a tap ends its lesson.</summary>
    private static Game Start(int n, int skin = 0)
    {
        Game game = new Game();
        BaseGameManager<SkinManager>.GetInstance().SetCurrentSkin(skin);
        Play.SetLevelNumber(n);
        game.Driver.Press("StartScreen.CloseUpdate");
        game.Driver.Press("StartScreen.Play");
        game.Driver.Wait(0.6f);
        if (Play.IsPaused())
        {
            Assert.Contains("open: tutorial", game.Driver.Show());
            game.Driver.Run("tap");
            game.Driver.Wait(0.6f);
        }
        Assert.DoesNotContain("tutorial", game.Driver.Show());
        return game;
    }

    private static void TapWhen(Game game, Func<string, bool> ready)
    {
        for (int frame = 0; frame < 9000; frame++)
        {
            if (ready(game.Driver.Show()))
            {
                game.Driver.Run("tap");
                return;
            }
            game.Driver.Frames(1);
        }
        throw new InvalidOperationException("nothing fitting came under the beak");
    }

    /// <summary>Taps when the seed shown under the beak fits and sits well under it.</summary>
    private static Seed Peck(Game game, Func<Seed, bool> fits)
    {
        Seed seed = null;
        TapWhen(game, show =>
        {
            Match under = Regex.Match(show, @"^ > (\d+) ", RegexOptions.Multiline);
            seed = under.Success ? Fruit.GetAllSeeds()[int.Parse(under.Groups[1].Value)] : null;
            return seed != null && fits(seed) && seed.HowIsPointIn(Beak) < 0.6f && (Fruit.GetInsect()?.HowIsPointIn(Beak) ?? 9) > 2;
        });
        return seed;
    }

    private static void Clear(Game game)
    {
        while (Fruit.SeedsLeft() > 0)
        {
            Peck(game, Good);
        }
    }

    [Theory]
    [InlineData(1.5f, 3, false, 0.85f)]
    [InlineData(11.5f, 2, false, 0.85f)]
    [InlineData(21.5f, 1, true, 0f)]
    public void ClearingTheFirstLevelSavesStarsFromTheTimeAndStartsTheNext(float wait, int stars, bool noAds, float meter)
    {
        using Game game = Start(0);
        PlayerPrefs.SetInt("stars0", 2);
        Play.UnlockLevel(5);
        if (noAds)
        {
            PlayerPrefs.SetInt("NoAds", 1);
        }
        game.Driver.Wait(wait);
        // The meter of the star at risk falls while playing.
        Hud hud = UnityEngine.Object.FindObjectOfType<Hud>();
        Assert.InRange(((UnityEngine.UI.Image)Art.Get(hud, stars == 3 ? "star3" : "star2")).fillAmount, meter - 0.05f, meter + 0.03f);

        Level level = Fruit;
        while (level.SeedsLeft() > 0)
        {
            int left = level.SeedsLeft();
            Assert.Equal(Seed.SeedState.Eaten, Peck(game, Good).seedState);
            Assert.Equal(left - 1, level.SeedsLeft());
        }
        Assert.Equal("Base Layer.Completed", ((Animator)Art.Get(hud, "completed")).stateName);
        Assert.Equal(noAds ? 0 : 1, IronSource.Agent.interstitialsShown);
        Assert.Equal(Math.Max(stars, 2), Play.GetStarsOnLevel(0));
        Assert.Equal(5, Play.GetLastLevelUnlocked());
        game.Driver.Wait(2.1f);
        Assert.Contains("LEVEL: 2", game.Driver.Show());
        Assert.Equal(1, Play.GetLevelNumber());
        Assert.NotSame(level, Fruit);
    }

    [Theory]
    [InlineData(3, "Almond")]
    [InlineData(4, "Apple")]
    [InlineData(5, "MovingCorn")]
    [InlineData(6, "Garnet")]
    [InlineData(7, "Hazelnut")]
    [InlineData(8, "Shrink")]
    [InlineData(9, "Watermelon")]
    public void EveryFruitClassIsClearedByPeckingItsGoodSeeds(int n, string fruit)
    {
        using Game game = Start(n);
        Level level = Fruit;
        Assert.Equal(fruit, level.GetType().Name);
        List<int> rings = level is Garnet || level is Watermelon ? (List<int>)Art.Get(level, "seedsOnRadiuses") : null;
        HashSet<int> ringsPecked = new HashSet<int>();
        while (level.SeedsLeft() > 0)
        {
            int left = level.SeedsLeft();
            float radius = level.radius, henSpeed = Mathf.Abs(level.GetHenSpeed());
            bool hull = false;
            Seed seed = Peck(game, s => (hull = s.seedState == Seed.SeedState.Hull) || Good(s));
            if (hull)
            {
                // An almond seed first loses its hull, then it can be eaten.
                Assert.Equal(Seed.SeedState.Default, seed.seedState);
                Assert.Equal(left, level.SeedsLeft());
                continue;
            }
            Assert.Equal(Seed.SeedState.Eaten, seed.seedState);
            Assert.Equal(left - 1, level.SeedsLeft());
            if (level is Shrink)
            {
                Assert.DoesNotContain(seed, level.GetAllSeeds());
                Assert.True(level.radius < radius && Mathf.Abs(level.GetHenSpeed()) > henSpeed);
            }
            if (rings != null)
            {
                // The hen is on one ring (row) at a time: the ones it has left are all gone.
                int index = level.GetAllSeeds().IndexOf(seed), ring = 0, start = 0;
                for (; index >= start + rings[ring]; start += rings[ring++]) { }
                ringsPecked.Add(ring);
                IEnumerable<Seed> passed = level is Watermelon ? level.GetAllSeeds().Skip(start + rings[ring]) : level.GetAllSeeds().Take(start);
                Assert.All(passed, s => Assert.Equal(Seed.SeedState.Eaten, s.seedState));
            }
        }
        Assert.Equal(rings?.Count ?? 0, ringsPecked.Count);
        game.Driver.Wait(2.1f);
        Assert.Equal(n + 1, Play.GetLevelNumber());
        Assert.Equal(n + 1, Play.GetLastLevelUnlocked());
        Assert.InRange(Play.GetStarsOnLevel(n), 1, 3);
    }

    [Theory]
    [InlineData(1, "Hud.Revive")]
    [InlineData(7, "Hud.SkipRevive")]
    [InlineData(1, null)]
    public void ABadOrClosedSeedFailsAndOffersARevive(int n, string answer)
    {
        using Game game = Start(n);
        Level level = Fruit;
        Seed seed = Peck(game, s => s.seedState == Seed.SeedState.Default && (n == 1 ? s.seedType == Seed.SeedType.Bad : !s.IsOpened()));
        string show = game.Driver.Show();
        Assert.Contains("open: revive", show);
        Assert.Contains("hen: jump_fail", show);
        Assert.NotEqual(Vector3.zero, level.GetSeedHolder().localPosition);
        if (answer == "Hud.Revive")
        {
            game.Driver.Press(answer);
            Assert.Equal(Seed.SeedState.Eaten, seed.seedState);
            Assert.Equal(level.SeedsLeft(), level.GoodSeedsOnStart());
            Peck(game, Good);
            Assert.Equal(level.GoodSeedsOnStart() - 1, level.SeedsLeft());
            return;
        }
        if (answer != null)
        {
            game.Driver.Press(answer);
        }
        game.Driver.Wait(answer == null ? 5.1f : 0.1f);
        Assert.DoesNotContain("revive", game.Driver.Show());
        Assert.Equal("Base Layer.Completed", ((Animator)Art.Get(UnityEngine.Object.FindObjectOfType<Hud>(), "failed")).stateName);
        game.Driver.Wait(2.1f);
        Assert.Equal(n, Play.GetLevelNumber());
        Assert.NotSame(level, Fruit);
        Assert.Equal(0, Play.GetStarsOnLevel(n));
    }

    [Theory]
    [InlineData(3)]
    [InlineData(8)]
    public void AnInsectNearerThanTheSeedIsPeckedInstead(int n)
    {
        using Game game = Start(n);
        Insect insect = Fruit.GetInsect();
        TapWhen(game, show => show.Contains(" > insect") && insect.HowIsPointIn(Beak) < 0.6f);
        Assert.Equal(float.PositiveInfinity, insect.HowIsPointIn(Beak));
        Assert.Equal(!insect.IsGood(), game.Driver.Show().Contains("open: revive"));
    }

    [Fact]
    public void PeckedWormsPayCoinsEveryThirdGold()
    {
        using Game game = Start(1);
        Animator bar = (Animator)Art.Get(BaseSceneManager<MoneyBar>.Instance, "animator");
        foreach (int coins in new[] { 1, 2, 7 })
        {
            Seed seed = Peck(game, s => s.seedState == Seed.SeedState.Worm);
            Assert.Equal(coins, BaseGameManager<MainManager>.GetInstance().GetCoins());
            Assert.Equal(coins == 7 ? "Base Layer.FiveWormsEaten" : "Base Layer.OneWormEaten", bar.stateName);
            Assert.Equal(Seed.SeedState.Default, seed.seedState);
            Assert.Contains("hen: jump_empty", game.Driver.Show());
        }
    }

    [Fact]
    public void BombClearsItsNeighboursColourTurnsBadSeedsGoodForThreeSecondsLaserClearsFive()
    {
        using Game game = Start(2);
        Level level = Fruit;
        List<Seed> seeds = level.GetAllSeeds();
        int GoodLeft() => seeds.Count(s => s.seedType == Seed.SeedType.Good && s.seedState != Seed.SeedState.Eaten);
        int Eaten() => seeds.Count(s => s.seedState == Seed.SeedState.Eaten);

        int bomb = seeds.IndexOf(Peck(game, s => s.seedType == Seed.SeedType.Bomb));
        Assert.All(new[] { -2, -1, 1, 2 }, i => Assert.Equal(Seed.SeedState.Eaten, seeds[(bomb + i + seeds.Count) % seeds.Count].seedState));
        Assert.Equal(GoodLeft(), level.SeedsLeft());

        List<Seed> bad = seeds.Where(s => s.seedType == Seed.SeedType.Bad && s.seedState != Seed.SeedState.Eaten).ToList();
        Peck(game, s => s.seedType == Seed.SeedType.Color);
        Assert.All(bad, s => Assert.Equal(Seed.SeedType.Good, s.seedType));
        Assert.Equal(GoodLeft(), level.SeedsLeft());
        Assert.Contains("open: powerupBar", game.Driver.Show());
        game.Driver.Wait(3f);
        Assert.All(bad, s => Assert.Equal(Seed.SeedType.Bad, s.seedType));
        Assert.Equal(GoodLeft(), level.SeedsLeft());
        Assert.DoesNotContain("powerupBar", game.Driver.Show());

        int eaten = Eaten();
        Peck(game, s => s.seedType == Seed.SeedType.Laser);
        game.Driver.Wait(1.1f);
        Assert.Equal(eaten + 6, Eaten());
        Assert.Equal(GoodLeft(), level.SeedsLeft());
    }

    [Theory]
    [InlineData(5, Seed.SeedType.Freeze)]
    [InlineData(4, Seed.SeedType.Fire)]
    [InlineData(8, Seed.SeedType.UFO)]
    public void FreezeAndFireLastThreeSecondsTheUFOLeavesItsSeed(int n, Seed.SeedType type)
    {
        using Game game = Start(n);
        GameObject trail = ((Camera)Art.Get(Hen.Instance, "trailCamera")).gameObject;
        Spine.Unity.SkeletonAnimation ufo = Fruit.GetAllSeeds().First(s => s.seedType == type).UFO;
        Seed seed = Peck(game, s => s.seedType == type);
        Assert.Equal(type == Seed.SeedType.Freeze ? 0.5f : 1f, Time.timeScale);
        Assert.Equal(type == Seed.SeedType.Fire, trail.activeSelf);
        Assert.Equal(type != Seed.SeedType.UFO, game.Driver.Show().Contains("open: powerupBar"));
        Assert.Equal(type == Seed.SeedType.UFO, seed.UFO == null && ufo.transform.parent == null);
        game.Driver.Wait(3.05f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(trail.activeSelf);
        Assert.DoesNotContain("powerupBar", game.Driver.Show());
        Assert.True(type != Seed.SeedType.UFO || !ufo);
    }

    [Fact]
    public void RespawnSeedsComeBackOnTheFogLevelAndTheLastLevelGoesToGamePassed()
    {
        using Game game = Start(10);
        Assert.Contains("open: fog", game.Driver.Show());
        Assert.True(((AudioSource)Art.Get(BaseGameManager<MusicManager>.GetInstance(), "fogmusic")).gameObject.activeSelf);
        int left = Fruit.SeedsLeft();
        Seed seed = Peck(game, Good);
        Assert.Equal(Seed.SeedState.Respawn, seed.seedState);
        Assert.Equal(left - 1, Fruit.SeedsLeft());
        game.Driver.Wait(11f);
        Assert.Equal(Seed.SeedState.Default, seed.seedState);

        Clear(game);
        game.Driver.Wait(2.1f);
        Assert.Contains("screens: GamePassed", game.Driver.Show());
        game.Driver.Press("GamePassed.MainMenu");
        game.Driver.Wait(0.1f);
        Assert.Contains("screens: StartScreen", game.Driver.Show());
    }

    [Fact]
    public void AGunCarryingBirdShootsGoodSeeds()
    {
        using Game game = Start(4, skin: 3);
        Seed seed = Peck(game, Good);
        Assert.Equal(Seed.SeedState.Eaten, seed.seedState);
        Assert.Contains("hen: run_ak47_attack / run_ak47", game.Driver.Show());
        Assert.False(((AudioSource)Art.Get(seed, "chvak")).isPlaying);
    }
}
