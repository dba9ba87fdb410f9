// Scene1: Gameplay with its screens, hen, HUD and level prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    private static readonly string[] Hidden = { "hud", "hen", "startScreen", "skins", "levelScreen", "settings", "modes", "updateScreen", "gamePassed", "fade" };

    private static void BuildScene1()
    {
        Gameplay gameplay = BuildGameplay(Levels());
        Common();
        LevelScreen levelScreen = (LevelScreen)Art.Get(gameplay, "levelScreen");
        Art.Set(levelScreen, "iconHolders", Enumerable.Range(0, Levels().Count).Select(i => Art.Child(levelScreen.transform, "icon" + i).transform).ToList());
        Art.Set(levelScreen, "tops", Enumerable.Range(0, 13).Select(i => Art.Add<Image>(levelScreen.transform, "top" + i).GetComponent<RectTransform>()).ToList());
        Art.Set(levelScreen, "originalLevelIcon", Host.Asset(() =>
        {
            GameObject icon = new GameObject("LevelIcon", typeof(RectTransform));
            icon.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            Art.Fill(icon.AddComponent<LevelIcon>());
            return icon;
        }).GetComponent<LevelIcon>());
        Skins skins = (Skins)Art.Get(gameplay, "skins");
        Art.Set(skins, "birdHolders", Cards(skins.transform, "bird", g => Art.Add<SkeletonGraphic>(g.transform, "skeleton")));
        Art.Set(skins, "priceHolders", Cards(skins.transform, "price", g =>
        {
            Art.Add<BoneFollowerGraphic>(g.transform, "follower");
            Art.Add<Text>(g.transform, "price");
        }));
        Art.Set(skins, "yellowBacks", Cards(skins.transform, "yellowBack", g => { }));
        Modes modes = (Modes)Art.Get(gameplay, "modes");
        Art.Set(modes, "feedingLevelValues", new List<int> { 10, 70, 200 });
        Art.Set(modes, "footballLevelValues", new List<int> { 5, 30, 100 });
        Art.Set(modes, "levelNames", new List<string> { "ROOKIE", "PRO", "MASTER" });
    }

    /// <summary>The Gameplay object with every screen it opens, all hidden until it opens them.</summary>
    private static Gameplay BuildGameplay(List<Level> levels)
    {
        Gameplay gameplay = new GameObject("Gameplay").AddComponent<Gameplay>();
        Art.Set(gameplay, "levels", levels);
        Art.Fill(gameplay);
        Hen hen = (Hen)Art.Get(gameplay, "hen");
        StepSpawner steps = hen.gameObject.AddComponent<StepSpawner>();
        Art.Set(steps, "stepPrefab", Host.Asset(() => new GameObject("step")));
        Art.Set(steps, "stepEvent", "step");
        Art.Fill(steps);
        Art.Set(steps, "henSpine", Art.Get(hen, "body"));
        foreach (string field in Hidden)
        {
            ((Component)Art.Get(gameplay, field)).gameObject.SetActive(false);
        }
        return gameplay;
    }

    /// <summary>The scene objects both level scenes hold: background, coins bar, UI margins, screenshots.</summary>
    private static void Common()
    {
        Art.Fill(new GameObject("BackgroundSwitcher").AddComponent<BackgroundSwitcher>());
        Art.Fill(new GameObject("MoneyBar", typeof(RectTransform)).AddComponent<MoneyBar>());
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        Art.Fill(canvas.AddComponent<UI>());
        ScreenShotMaker screenShots = canvas.AddComponent<ScreenShotMaker>();
        Art.Set(screenShots, "canvas", canvas.GetComponent<Canvas>());
        Art.Fill(screenShots);
    }

    private static List<GameObject> Cards(Transform parent, string name, Action<GameObject> fill) =>
        Enumerable.Range(0, SkinNames.Count).Select(i =>
        {
            GameObject card = Art.Child(parent, name + i);
            fill(card);
            return card;
        }).ToList();
}
