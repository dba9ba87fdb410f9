// The level prefabs of Scene1, one or more of each fruit class, with blank art.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public static partial class Scenes
{
    private static List<Level> levels;

    public static List<Level> Levels() => levels ??= new List<Level>
    {
        Fruit<Corn>("Corn", typeof(Seed), l => Numbers(l, seeds: 16, bad: 3, tutorial: Gameplay.TutorialType.TT_GoodAndBad)),
        Fruit<Corn>("CornBombs", typeof(Seed), l =>
        {
            Numbers(l, seeds: 20, bad: 2, bombs: 1, tutorial: Gameplay.TutorialType.TT_Bomb);
            Art.Set(l, "laserSeedsAmount", 1);
            Art.Set(l, "colorSeedsAmount", 1);
        }),
    };

    /// <summary>Level numbers: seeds, bad seeds, bombs, radius, speeds, star times.</summary>
    private static void Numbers(Level l, int seeds, int bad, int bombs = 0, float radius = 2f, float speed = 20f, float henSpeed = -40f,
        Gameplay.TutorialType tutorial = Gameplay.TutorialType.TT_None, bool fog = false, bool insect = false,
        Level.GameplayChangingSeedType special = Level.GameplayChangingSeedType.GCST_None)
    {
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

    /// <summary>A level prefab: a seed holder, a hen holder on its own turning pivot, and the prefabs it spawns.</summary>
    private static Level Fruit<T>(string name, Type seedType, Action<T> setup, bool meshSeeds = false) where T : Level => Host.Asset(() =>
    {
        GameObject g = new GameObject(name);
        T level = g.AddComponent<T>();
        Art.Set(level, "seedHolder", Art.Child(g.transform, "seedHolder").transform);
        Art.Set(level, "henHolder", Art.Child(Art.Child(g.transform, "henPivot").transform, "henHolder").transform);
        Art.Set(level, "seedPrefab", SeedPrefab(seedType, meshSeeds));
        Art.Set(level, "insectPrefab", Host.Asset(() =>
        {
            GameObject insect = new GameObject("Insect");
            Art.Fill(insect.AddComponent<Insect>());
            return insect;
        }).GetComponent<Insect>());
        Art.Set(level, "laserPrefab", Host.Asset(() => new GameObject("laser")));
        Art.Set(level, "laserPrefabBoom", Host.Asset(() => new GameObject("laserBoom")));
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
        GameObject eatenGood = (GameObject)Art.Get(seed, "eatenGood");
        eatenGood.AddComponent<SpriteRenderer>();
        eatenGood.AddComponent<SkeletonAnimation>();
        string[] meshParts = meshSeeds ? new[] { "lineRend" } : new[] { "mesh", "meshBad", "meshEaten", "meshColor", "line", "lineRend" };
        foreach (string field in meshParts)
        {
            UnityEngine.Object.Destroy(((Component)Art.Get(seed, field)).gameObject);
            Art.Set(seed, field, null);
        }
        return g;
    }).GetComponent<Seed>();
}
