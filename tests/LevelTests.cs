/*
 * Plays the level mode: a fresh Game gets its level number and skin set straight on the
 * singletons, and Play is pressed, as the level map would do. The helpers then step frames until a
 * chosen seed sits under the beak and tap. The seed is found from the index Show prints after " >
 * ", looked up in Fruit.GetAllSeeds(), so that list's order underlies both the helpers and the
 * tests' index arithmetic. Fields of game objects are read by name through Art.Get to check star
 * meters, animators and sounds. The tests cover clearing, stars and unlocks, fails and revives,
 * insects, worms and coins, power seeds, ring layouts and the last level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using State = Seed.SeedState;
using Type = Seed.SeedType;

/// <summary>Level play through Gameplay as Scene1 runs it: pecks, clearing, fails and specials.</summary>
public class LevelTests
{
    /// <summary>
    /// These are properties, so each use reads the current singleton and level; after a level
    /// restarts, Fruit is the new one.
    /// </summary>
    private static Gameplay Play => BaseSceneManager<Gameplay>.Instance;
    private static Level Fruit => Play.GetCurrentLevel();
    private static Vector3 Beak => Hen.Instance.transform.position + Hen.Instance.correction;
    /// <summary>
    /// A good target is a Good or Respawn seed that is opened and is not showing a worm.
    /// </summary>
    private static bool Good(Seed s) => (s.seedType == Type.Good || s.seedType == Type.Respawn) && s.seedState != State.Worm && s.IsOpened();

    /// <summary>Plays level n with bird skin as the level map would; a tap ends its lesson.</summary>
    private static Game Start(int n, int skin = 0)
    {
        // Skin and level number are set before Play is pressed, so the level starts with them.
        Game game = new Game();
        BaseGameManager<SkinManager>.GetInstance().SetCurrentSkin(skin);
        Play.SetLevelNumber(n);
        game.Driver.Press("StartScreen.CloseUpdate");
        game.Driver.Press("StartScreen.Play");
        CloseLesson(game);
        return game;
    }

    private static void CloseLesson(Game game)
    {
        // 0.6 s lets a lesson open. If the game is paused, the pause must be the tutorial, and a
        // tap closes it.
        game.Driver.Wait(0.6f);
        if (Play.IsPaused())
        {
            Assert.Contains("open: tutorial", game.Driver.Show());
            game.Driver.Run("tap");
            game.Driver.Wait(0.6f);
        }
        Assert.DoesNotContain("tutorial", game.Driver.Show());
    }

    private static void TapWhen(Game game, Func<string, bool> ready)
    {
        // The frame cap of 9000 turns a seed that never comes under the beak into a clear failure.
        for (int frame = 0; !ready(game.Driver.Show()); frame++)
        {
            Assert.True(frame < 9000, "nothing fitting came under the beak");
            game.Driver.Frames(1);
        }
        game.Driver.Run("tap");
    }

    /// <summary>Taps once the seed shown under the beak fits and sits well under it, the insect away.</summary>
    private static Seed Peck(Game game, Func<Seed, bool> fits)
    {
        Seed seed = null;
        TapWhen(game, show =>
        {
            // Multiline lets ^ match the start of the under-beak line. A line like " > insect" has
            // no digits, so seed stays null and no tap happens.
            Match under = Regex.Match(show, @"^ > (\d+) ", RegexOptions.Multiline);
            seed = under.Success ? Fruit.GetAllSeeds()[int.Parse(under.Groups[1].Value)] : null;
            // Taps only when the seed is within 0.6 of the beak and the insect, if any, is further
            // than 2; a missing insect counts as 9.
            return seed != null && fits(seed) && seed.HowIsPointIn(Beak) < 0.6f && (Fruit.GetInsect()?.HowIsPointIn(Beak) ?? 9) > 2;
        });
        return seed;
    }

    private static T Get<T>(object owner, string field) => (T)Art.Get(owner, field);

    [Theory]
    [InlineData(1.5f, 3, false)]
    [InlineData(11.5f, 2, false)]
    [InlineData(21.5f, 1, true)]
    public void ClearingTheFirstLevelSavesStarsFromTheTimeAndStartsTheNext(float wait, int stars, bool noAds)
    {
        using Game game = Start(0);
        // Two stars are already saved, so the stored result is the larger of the new stars and 2.
        // One star leaves 2 stored.
        PlayerPrefs.SetInt("stars0", 2);
        // Level 5 is already unlocked, so clearing level 0 must not lower the last unlocked level.
        Play.UnlockLevel(5);
        if (noAds)
        {
            PlayerPrefs.SetInt("NoAds", 1);
        }
        game.Driver.Wait(wait);
        Hud hud = UnityEngine.Object.FindObjectOfType<Hud>();
        // At 1.5 s the third star's meter and at 11.5 s the second's should be near 0.85; at 21.5
        // s the second star's meter has run down to 0.
        float meter = stars == 1 ? 0f : 0.85f;
        Assert.InRange(Get<UnityEngine.UI.Image>(hud, stars == 3 ? "star3" : "star2").fillAmount, meter - 0.05f, meter + 0.03f);

        Level level = Fruit;
        while (level.SeedsLeft() > 0)
        {
            int left = level.SeedsLeft();
            Assert.Equal(State.Eaten, Peck(game, Good).seedState);
            Assert.Equal(left - 1, level.SeedsLeft());
        }
        Assert.Equal("Base Layer.Completed", Get<Animator>(hud, "completed").stateName);
        Assert.Equal(Math.Max(stars, 2), Play.GetStarsOnLevel(0));
        Assert.Equal(5, Play.GetLastLevelUnlocked());
        game.Driver.Wait(2.1f);
        Assert.Contains("LEVEL: 2", game.Driver.Show());

        // The interstitial waits for every third level end: two fails on the next level make three.
        Assert.Equal(0, IronSource.Agent.interstitialsShown);
        for (int i = 0; i < 2; i++)
        {
            CloseLesson(game);
            // Each fail pecks an open bad seed and skips the revive; with the clear above, that
            // makes three level ends.
            Peck(game, s => s.seedType == Type.Bad && s.seedState == State.Default);
            game.Driver.Press("Hud.SkipRevive");
            game.Driver.Wait(2.1f);
        }
        // A stored NoAds value keeps the interstitial from showing.
        Assert.Equal(noAds ? 0 : 1, IronSource.Agent.interstitialsShown);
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
        // A rifle-carrying bird plays the Apple level: it shoots instead of pecking.
        using Game game = Start(n, skin: n == 4 ? 3 : 0);
        Level level = Fruit;
        Assert.Equal(fruit, level.GetType().Name);
        // Only Garnet and Watermelon lay seeds out in rings with counts in seedsOnRadiuses. The
        // empty list for the other fruit skips the ring checks.
        List<int> rings = level is Garnet || level is Watermelon ? Get<List<int>>(level, "seedsOnRadiuses") : new List<int>();
        HashSet<int> ringsPecked = new HashSet<int>();
        while (level.SeedsLeft() > 0)
        {
            int left = level.SeedsLeft();
            // Radius and hen speed are taken before the peck for the Shrink check below.
            float radius = level.radius, henSpeed = Mathf.Abs(level.GetHenSpeed());
            bool hull = false;
            // hull is set inside the predicate, so it describes the seed on the last check, the
            // one that was tapped.
            Seed seed = Peck(game, s => (hull = s.seedState == State.Hull) || Good(s));
            // A bad seed kicked out of its hull may let its worm out at once.
            Assert.Contains(seed.seedState, hull ? new[] { State.Default, State.Worm } : new[] { State.Eaten });
            // Opening a hull removes no seed from the count; eating a good seed removes one.
            Assert.Equal(hull ? left : left - 1, level.SeedsLeft());
            // Only level 4 is played with skin 3. There the shown hen animation must be the rifle
            // attack and the seed's chvak sound must not play; on the other levels this pair must
            // be false.
            Assert.Equal(n == 4, game.Driver.Show().Contains("hen: run_ak47_attack / run_ak47") && !Get<AudioSource>(seed, "chvak").isPlaying);
            // Only on Shrink does each peck make the fruit smaller and the hen faster.
            Assert.Equal(level is Shrink, level.radius < radius && Mathf.Abs(level.GetHenSpeed()) > henSpeed);
            if (rings.Count > 0)
            {
                // The hen is on one ring (row) at a time; the ones it has left are all gone.
                int index = level.GetAllSeeds().IndexOf(seed), ring = 0, start = 0;
                // Walks the ring counts until the index falls inside one. With rings [8, 6, 4] and
                // index 10, the walk ends on ring 1 with start 8.
                for (; index >= start + rings[ring]; start += rings[ring++]) { }
                ringsPecked.Add(ring);
                // On Watermelon every seed after the current ring must be eaten; on Garnet every
                // seed before it.
                IEnumerable<Seed> gone = level is Watermelon ? level.GetAllSeeds().Skip(start + rings[ring]) : level.GetAllSeeds().Take(start);
                Assert.All(gone, s => Assert.Equal(State.Eaten, s.seedState));
            }
        }
        // Every ring must have had a seed pecked from it.
        Assert.Equal(rings.Count, ringsPecked.Count);
        game.Driver.Wait(2.1f);
        // Clearing level n unlocks n + 1, and the next level shows its number as n + 2.
        Assert.Equal(n + 1, Play.GetLastLevelUnlocked());
        Assert.Contains("LEVEL: " + (n + 2), game.Driver.Show());
    }

    [Theory]
    [InlineData(1, "Hud.Revive")]
    [InlineData(7, "Hud.SkipRevive")]
    [InlineData(1, null)]
    public void ABadOrClosedSeedFailsAndOffersARevive(int n, string answer)
    {
        using Game game = Start(n);
        Level level = Fruit;
        // Level 1 pecks an open bad seed; level 7 pecks a seed that is not opened yet.
        Seed seed = Peck(game, s => s.seedState == State.Default && (n == 1 ? s.seedType == Type.Bad : !s.IsOpened()));
        Assert.Matches("open: revive(.|\n)*hen: jump_fail", game.Driver.Show());
        // After a fail the seed holder has moved away from its start position.
        Assert.NotEqual(Vector3.zero, level.GetSeedHolder().localPosition);
        if (answer == "Hud.Revive")
        {
            // A revive marks the failed seed as eaten, yet one good peck still leaves
            // GoodSeedsOnStart - 1, so the failed seed never counted as a good seed.
            game.Driver.Press(answer);
            Assert.Equal(State.Eaten, seed.seedState);
            Peck(game, Good);
            Assert.Equal(level.GoodSeedsOnStart() - 1, level.SeedsLeft());
            return;
        }
        if (answer != null)
        {
            game.Driver.Press(answer);
        }
        // With no answer, 5.1 s lets the revive offer run out; after a skip, 0.1 s is enough.
        game.Driver.Wait(answer == null ? 5.1f : 0.1f);
        Assert.DoesNotContain("revive", game.Driver.Show());
        Assert.Equal("Base Layer.Completed", Get<Animator>(UnityEngine.Object.FindObjectOfType<Hud>(), "failed").stateName);
        game.Driver.Wait(2.1f);
        // The same level number is played again with a new Level object.
        Assert.Equal(n, Play.GetLevelNumber());
        Assert.NotSame(level, Fruit);
    }

    [Theory]
    [InlineData(3)]
    [InlineData(8)]
    public void AnInsectNearerThanTheSeedIsPeckedInstead(int n)
    {
        using Game game = Start(n);
        Insect insect = Fruit.GetInsect();
        // Taps once the insect is shown under the beak and is within 0.6 of it.
        TapWhen(game, show => show.Contains(" > insect") && insect.HowIsPointIn(Beak) < 0.6f);
        // After the peck, the insect reports an infinite distance at the beak.
        Assert.Equal(float.PositiveInfinity, insect.HowIsPointIn(Beak));
        // Only a bad insect brings up the revive offer.
        Assert.Equal(!insect.IsGood(), game.Driver.Show().Contains("open: revive"));
    }

    [Fact]
    public void PeckedWormsPayCoinsEveryThirdGoldAndComeOutOfOpenedHulls()
    {
        using (Game game = Start(1))
        {
            // The money bar's animator is read by field name, so the worm animations can be
            // checked after each peck.
            Animator bar = Get<Animator>(BaseSceneManager<MoneyBar>.Instance, "animator");
            foreach (int coins in new[] { 1, 2, 7 })
            {
                // Three worm pecks give 1, 2 and then 7 coins, so the third worm pays 5 and plays
                // the five-worm animation. Each seed goes back to Default.
                Seed seed = Peck(game, s => s.seedState == State.Worm);
                Assert.Equal(coins, BaseGameManager<MainManager>.GetInstance().GetCoins());
                Assert.Equal(coins == 7 ? "Base Layer.FiveWormsEaten" : "Base Layer.OneWormEaten", bar.stateName);
                Assert.Equal(State.Default, seed.seedState);
            }
        }

        // Almond seeds start in their hulls: a worm comes out once a bad seed is kicked open.
        using Game almond = Start(3);
        List<Seed> seeds = Fruit.GetAllSeeds();
        // Hulls are pecked until some bad seed is out of its hull and open.
        while (!seeds.Any(s => s.seedType == Type.Bad && s.seedState == State.Default))
        {
            Peck(almond, s => s.seedState == State.Hull);
        }
        // Two seconds give that seed time to let its worm out.
        almond.Driver.Wait(2f);
        Assert.Contains(seeds, s => s.seedState == State.Worm);
    }

    [Fact]
    public void BombClearsItsNeighboursColourTurnsBadSeedsGoodForThreeSecondsLaserClearsFive()
    {
        using Game game = Start(2);
        List<Seed> seeds = Fruit.GetAllSeeds();
        // Counted checks that SeedsLeft equals the number of Good seeds not yet eaten.
        int Eaten() => seeds.Count(s => s.seedState == State.Eaten);
        void Counted() => Assert.Equal(seeds.Count(s => s.seedType == Type.Good && s.seedState != State.Eaten), Fruit.SeedsLeft());

        int bomb = seeds.IndexOf(Peck(game, s => s.seedType == Type.Bomb));
        // The two seeds on each side of the bomb, wrapping round the list. With 20 seeds and the
        // bomb at 0, these are 18, 19, 1 and 2.
        Seed[] blown = new[] { -2, -1, 1, 2 }.Select(i => seeds[(bomb + i + seeds.Count) % seeds.Count]).ToArray();
        Assert.All(blown, s => Assert.Equal(State.Eaten, s.seedState));
        Counted();
        // The pieces that fly off keep the size they had on the fruit.
        Assert.Equal(blown.Select(s => Math.Round(s.transform.lossyScale.x, 3)).OrderBy(x => x),
            Host.Objects.Where(g => g.name == "good(Clone)" || g.name == "bad(Clone)").Select(g => Math.Round(g.transform.localScale.x, 3)).OrderBy(x => x));

        // The bad seeds still on the fruit are taken before the Color peck, so the same seeds can
        // be checked after 3 s.
        List<Seed> bad = seeds.Where(s => s.seedType == Type.Bad && s.seedState != State.Eaten).ToList();
        Peck(game, s => s.seedType == Type.Color);
        Assert.All(bad, s => Assert.Equal(Type.Good, s.seedType));
        Counted();
        Assert.Contains("open: powerupBar", game.Driver.Show());
        game.Driver.Wait(3f);
        Assert.All(bad, s => Assert.Equal(Type.Bad, s.seedType));
        Counted();
        Assert.DoesNotContain("powerupBar", game.Driver.Show());

        int eaten = Eaten();
        // Six more seeds must be in the Eaten state 1.1 s after the laser peck.
        Peck(game, s => s.seedType == Type.Laser);
        game.Driver.Wait(1.1f);
        Assert.Equal(eaten + 6, Eaten());
        Counted();
    }

    [Fact]
    public void ShrinkBombTakesTwoSeedsEachSideAndLaserTargetsPayForTheirWorms()
    {
        using Game game = Start(8);
        // A copy of the seed list keeps the bomb's neighbours at fixed indices.
        List<Seed> ring = new List<Seed>(Fruit.GetAllSeeds());
        int bomb = ring.IndexOf(Peck(game, s => s.seedType == Type.Bomb));
        Assert.All(new[] { -2, -1, 1, 2 }, i => Assert.Equal(State.Eaten, ring[(bomb + i + ring.Count) % ring.Count].seedState));
        // The third seed past the bomb is not eaten, so the blast reaches two on each side.
        Assert.NotEqual(State.Eaten, ring[(bomb + 3) % ring.Count].seedState);

        int coins = BaseGameManager<MainManager>.GetInstance().GetCoins();
        Peck(game, s => s.seedType == Type.Laser);
        List<Seed> bad = Fruit.GetAllSeeds().Where(s => s.seedType == Type.Bad).ToList();
        // Every closed bad seed lets its worm out before the laser goes off.
        bad.Where(s => s.seedState == State.Default).ToList().ForEach(s => s.WormGetOut());
        game.Driver.Wait(1.1f);
        // Coins rise by the wormSize of each bad seed the laser ate.
        Assert.Equal(coins + bad.Where(s => s.seedState == State.Eaten).Sum(s => s.wormSize), BaseGameManager<MainManager>.GetInstance().GetCoins());
    }

    [Fact]
    public void GarnetKeepsItsSpecialSeedAndRemovesARingABlastClearedWhenTheHenGetsThere()
    {
        using Game game = Start(6);
        Garnet garnet = (Garnet)Fruit;
        List<int> rings = Get<List<int>>(garnet, "seedsOnRadiuses");
        List<Seed> seeds = garnet.GetAllSeeds();
        int fire = seeds.FindIndex(s => s.seedType == Type.Fire);
        // The Fire seed must lie on the first ring.
        Assert.InRange(fire, 0, rings[0] - 1);
        // No Bomb or Laser on the first ring is within 3 places of Fire, counting round the ring.
        // With a 12-seed ring, Fire at 1 and a seed at 11, the distance is min(10, 2) = 2, which
        // is not allowed.
        Assert.DoesNotContain(seeds.Take(rings[0]), s => (s.seedType == Type.Bomb || s.seedType == Type.Laser)
            && Math.Min(Math.Abs(seeds.IndexOf(s) - fire), rings[0] - Math.Abs(seeds.IndexOf(s) - fire)) < 4);

        // A blast from the outer ring takes the second ring's last good seeds first.
        foreach (Seed seed in seeds.Skip(rings[0]).Take(rings[1]).Where(s => s.seedType == Type.Good))
        {
            // TakeSeed together with GoodSeedEaten(1) eats every good seed of the second ring
            // without pecks.
            seed.TakeSeed();
            garnet.GoodSeedEaten(1);
        }
        // Pecks until every good seed of the first ring is eaten.
        while (seeds.Take(rings[0]).Any(s => s.seedType == Type.Good && s.seedState != State.Eaten))
        {
            Peck(game, Good);
        }
        // Once the hen gets to the second ring, every seed there must be eaten.
        Assert.All(seeds.Skip(rings[0]).Take(rings[1]), s => Assert.Equal(State.Eaten, s.seedState));
        while (Fruit.SeedsLeft() > 0)
        {
            Peck(game, Good);
        }
        game.Driver.Wait(2.1f);
        // Clearing level 6 shows LEVEL: 8.
        Assert.Contains("LEVEL: 8", game.Driver.Show());
    }

    [Theory]
    [InlineData(5, Type.Freeze)]
    [InlineData(4, Type.Fire)]
    [InlineData(8, Type.UFO)]
    public void FreezeAndFireLastThreeSecondsTheUFOLeavesItsSeed(int n, Type type)
    {
        using Game game = Start(n);
        GameObject trail = Get<Camera>(Hen.Instance, "trailCamera").gameObject;
        // The UFO is read before the peck, so it can still be checked after the seed lets it go.
        Spine.Unity.SkeletonAnimation ufo = Fruit.GetAllSeeds().First(s => s.seedType == type).UFO;
        Seed seed = Peck(game, s => s.seedType == type);
        // Freeze halves the time scale, and Fire turns on the hen's trail camera.
        Assert.Equal(type == Type.Freeze ? 0.5f : 1f, Time.timeScale);
        Assert.Equal(type == Type.Fire, trail.activeSelf);
        Assert.Equal(type != Type.UFO, game.Driver.Show().Contains("open: powerupBar"));
        // Only the UFO seed drops its UFO, which is left with no parent.
        Assert.Equal(type == Type.UFO, seed.UFO == null && ufo.transform.parent == null);
        // After 3.05 s the time scale, trail and power bar are all back to normal.
        game.Driver.Wait(3.05f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(trail.activeSelf);
        Assert.DoesNotContain("powerupBar", game.Driver.Show());
        // A destroyed Unity object is false as a bool, so this checks that the UFO is gone.
        Assert.True(type != Type.UFO || !ufo);
    }

    [Fact]
    public void RespawnSeedsComeBackOnTheFogLevelAndTheLastLevelGoesToGamePassed()
    {
        using Game game = Start(10);
        // Level 10 opens the fog and its music.
        Assert.Contains("open: fog", game.Driver.Show());
        Assert.True(Get<AudioSource>(BaseGameManager<MusicManager>.GetInstance(), "fogmusic").gameObject.activeSelf);
        int left = Fruit.SeedsLeft();
        Seed seed = Peck(game, Good);
        // A Respawn seed goes to the Respawn state but still counts as eaten.
        Assert.Equal(State.Respawn, seed.seedState);
        Assert.Equal(left - 1, Fruit.SeedsLeft());
        // After 11 s the seed has come back as Default.
        game.Driver.Wait(11f);
        Assert.Equal(State.Default, seed.seedState);

        while (Fruit.SeedsLeft() > 0)
        {
            Peck(game, Good);
        }
        game.Driver.Wait(2.1f);
        // Clearing this last level opens GamePassed rather than a next level.
        Assert.Contains("screens: GamePassed", game.Driver.Show());
        game.Driver.Press("GamePassed.MainMenu");
        game.Driver.Wait(0.1f);
        Assert.Contains("screens: StartScreen", game.Driver.Show());
    }
}
