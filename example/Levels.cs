// The level prefabs of Scene1: a plain first level, then each fruit class and the specials, with blank art.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Built on the first call and then reused, so Scene1 and Feeding share the same eleven level
    /// objects.
    /// </summary>
    private static List<Level> levels;

    /// <summary>
    /// List order is level order, and Scene1 makes one icon holder per entry.
    /// </summary>
    public static List<Level> Levels() => levels ??= new List<Level>
    {
        Fruit<Corn>("Corn", typeof(Seed), l => Numbers(l, seeds: 12, bad: 2)),
        Fruit<Corn>("CornWorms", typeof(Seed), l => Numbers(l, seeds: 12, bad: 4, tutorial: Gameplay.TutorialType.TT_GoodAndBad)),
        Fruit<Corn>("CornBombs", typeof(Seed), l =>
        {
            Numbers(l, seeds: 20, bad: 2, bombs: 1, tutorial: Gameplay.TutorialType.TT_Bomb);
            // Set after Numbers, which does not touch the laser or color amounts.
            Art.Set(l, "laserSeedsAmount", 1);
            Art.Set(l, "colorSeedsAmount", 1);
        }),
        Fruit<Almond>("Almond", typeof(AlmondSeed), l => Numbers(l, seeds: 10, bad: 2, bombs: 1, insect: true, tutorial: Gameplay.TutorialType.TT_Worm)),
        Fruit<Apple>("Apple", typeof(DurianSeed), l =>
        {
            // Apple spawns DurianSeed seeds, carries a fire special, and sets its own period.
            Numbers(l, seeds: 12, bad: 2, special: Level.GameplayChangingSeedType.GCST_Fire);
            Art.Set(l, "period", 2f);
        }),
        Fruit<MovingCorn>("MovingCorn", typeof(Seed), l =>
        {
            Numbers(l, seeds: 12, bad: 2, special: Level.GameplayChangingSeedType.GCST_Freeze);
            Art.Set(l, "verticalAmplitude", 0.3f);
            Art.Set(l, "verticalPeriod", 3f);
            Art.Set(l, "horizontalAmplitude", 0.2f);
            Art.Set(l, "horizontalPeriod", 2f);
        }),
        Fruit<Garnet>("Garnet", typeof(Seed), l =>
        {
            Numbers(l, seeds: 14, bad: 0, special: Level.GameplayChangingSeedType.GCST_Fire);
            Rings(l, seeds: new List<int> { 14, 10, 6 }, bad: new List<int> { 2, 2, 1 }, bombs: new List<int> { 1, 0, 0 }, lasers: new List<int> { 1, 0, 0 });
        }),
        Fruit<Hazelnut>("Hazelnut", typeof(HazelnutSeed), l =>
        {
            Numbers(l, seeds: 12, bad: 0);
            Rings(l, seeds: new List<int> { 12, 8 }, bad: new List<int> { 2, 1 }, bombs: new List<int> { 1, 0 });
        }),
        Fruit<Shrink>("Shrink", typeof(Seed), l =>
        {
            Numbers(l, seeds: 20, bad: 3, bombs: 1, insect: true, special: Level.GameplayChangingSeedType.GCST_UFO);
            Art.Set(l, "speedMultiplicator", 2f);
            // Marks the insect prefab that Fruit assigned to this level as good.
            Art.Set(Art.Get(l, "insectPrefab"), "isGood", true);
            Art.Set(l, "laserSeedsAmount", 1);
            Art.Set(l, "colorSeedsAmount", 1);
        }),
        Fruit<Watermelon>("Watermelon", typeof(Seed), l =>
        {
            // Watermelon runs slower than the defaults: seed speed 10 instead of 20, hen speed -10
            // instead of -40.
            Numbers(l, seeds: 8, bad: 0, speed: 10f, henSpeed: -10f, fog: true);
            Rings(l, seeds: new List<int> { 8, 6 }, bad: new List<int> { 2, 1 }, bombs: new List<int> { 0, 1 });
            Art.Set(l, "angleAmplitude", 45f);
            Art.Set(l, "goodSeedsColors", new List<Color> { new Color(1f, 0f, 0f, 1f), new Color(1f, 0.3f, 0.3f, 1f) });
            Art.Set(l, "badSeedsColors", new List<Color> { new Color(0f, 0f, 0f, 1f), new Color(0.2f, 0.2f, 0.2f, 1f) });
        }, meshSeeds: true),
        Fruit<Corn>("CornRespawn", typeof(Seed), l =>
        {
            Numbers(l, seeds: 10, bad: 2, fog: true);
            Art.Set(l, "respawnSeeds", true);
        }),
    };

    /// <summary>Level numbers: seeds, bad seeds, bombs, radius, speeds, star times.</summary>
    private static void Numbers(Level l, int seeds, int bad, int bombs = 0, float radius = 2f, float speed = 20f, float henSpeed = -40f,
        Gameplay.TutorialType tutorial = Gameplay.TutorialType.TT_None, bool fog = false, bool insect = false,
        Level.GameplayChangingSeedType special = Level.GameplayChangingSeedType.GCST_None)
    {
        // Writes every field each time, so a level gets the defaults unless it passes a value:
        // radius 2, speed 20, hen speed -40, and no tutorial, fog, insect or special.
        Art.Set(l, "seedsAmount", seeds);
        Art.Set(l, "badSeedsAmount", bad);
        Art.Set(l, "bombsAmount", bombs);
        Art.Set(l, "radius", radius);
        Art.Set(l, "speed", speed);
        Art.Set(l, "henSpeed", henSpeed);
        Art.Set(l, "tutorialType", tutorial);
        Art.Set(l, "hasFog", fog);
        Art.Set(l, "insectPresent", insect);
        Art.Set(l, "gameplayChangingSeedType", special);
    }

    /// <summary>The per-ring (Garnet, Hazelnut) or per-row (Watermelon) counts, outermost first.</summary>
    private static void Rings(Level l, List<int> seeds, List<int> bad, List<int> bombs, List<int> lasers = null, List<int> colors = null)
    {
        // The lists match by position, one entry per ring or row. Laser and color counts default
        // to zeros of the same length, so seeds {12, 8} gives {0, 0}.
        Art.Set(l, "seedsOnRadiuses", seeds);
        Art.Set(l, "badSeedsOnRadiuses", bad);
        Art.Set(l, "bombsOnRadiuses", bombs);
        Art.Set(l, "laserSeedsAmount", lasers ?? seeds.ConvertAll(n => 0));
        Art.Set(l, "colorSeedsAmount", colors ?? seeds.ConvertAll(n => 0));
    }

    /// <summary>A level prefab: a seed holder, a hen holder on its own turning pivot, and the prefabs it spawns.</summary>
    private static Level Fruit<T>(string name, Type seedType, Action<T> setup, bool meshSeeds = false) where T : Level => Host.Asset(() =>
    {
        GameObject g = new GameObject(name);
        T level = g.AddComponent<T>();
        Art.Set(level, "seedHolder", Art.Child(g.transform, "seedHolder").transform);
        // The hen holder sits under its own henPivot child, so turning the pivot carries the hen
        // holder with it.
        Art.Set(level, "henHolder", Art.Child(Art.Child(g.transform, "henPivot").transform, "henHolder").transform);
        // The prefab fields are set by hand, because Fill skips any name containing "prefab".
        Art.Set(level, "seedPrefab", SeedPrefab(seedType, meshSeeds));
        Art.Set(level, "insectPrefab", Host.Asset(() =>
        {
            GameObject insect = new GameObject("Insect");
            Art.Fill(insect.AddComponent<Insect>());
            return insect;
        }).GetComponent<Insect>());
        Art.Set(level, "laserPrefab", Host.Asset(() => new GameObject("laser")));
        Art.Set(level, "laserPrefabBoom", Host.Asset(() => new GameObject("laserBoom")));
        // Fill runs before setup, so setup's values replace anything Fill created.
        Art.Fill(level);
        setup(level);
        return g;
    }).GetComponent<T>();

    /// <summary>A seed with every part blank; only mesh seeds keep their mesh filters and lines.</summary>
    private static Seed SeedPrefab(Type type, bool meshSeeds) => Host.Asset(() =>
    {
        GameObject g = new GameObject(type.Name);
        Seed seed = (Seed)g.AddComponent(type);
        Art.Fill(seed);
        // Fill made eatenGood as an inactive child GameObject. It then gets a sprite renderer and
        // a skeleton.
        GameObject eatenGood = (GameObject)Art.Get(seed, "eatenGood");
        eatenGood.AddComponent<SpriteRenderer>();
        eatenGood.AddComponent<SkeletonAnimation>();
        // Plain seeds lose all six mesh and line parts, while mesh seeds lose only lineRend.
        string[] meshParts = meshSeeds ? new[] { "lineRend" } : new[] { "mesh", "meshBad", "meshEaten", "meshColor", "line", "lineRend" };
        foreach (string field in meshParts)
        {
            // Each part is destroyed and its field set to null, so the seed holds null rather than
            // a destroyed reference.
            UnityEngine.Object.Destroy(((Component)Art.Get(seed, field)).gameObject);
            Art.Set(seed, field, null);
        }
        return g;
    }).GetComponent<Seed>();
}
