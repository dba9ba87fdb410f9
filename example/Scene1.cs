// Scene1: Gameplay with its screens, hen, HUD and level prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// Gameplay fields whose objects BuildGameplay deactivates after filling.
    /// </summary>
    private static readonly string[] Hidden = { "hud", "hen", "startScreen", "skins", "levelScreen", "settings", "modes", "updateScreen", "gamePassed", "fade" };

    /// <summary>
    /// Screens that need hand-made lists are built and assigned before BuildGameplay runs Fill.
    /// Because they are no longer empty, Fill leaves them alone.
    /// </summary>
    private static void BuildScene1()
    {
        Gameplay gameplay = new GameObject("Gameplay").AddComponent<Gameplay>();
        LevelScreen levelScreen = Art.Child(gameplay.transform, "levelScreen").AddComponent<LevelScreen>();
        // One icon holder per level.
        Art.Set(levelScreen, "iconHolders", Enumerable.Range(0, Levels().Count).Select(i => Art.Child(levelScreen.transform, "icon" + i).transform).ToList());
        // Thirteen tops, each an Image child whose RectTransform is stored.
        Art.Set(levelScreen, "tops", Enumerable.Range(0, 13).Select(i => Art.Add<Image>(levelScreen.transform, "top" + i).GetComponent<RectTransform>()).ToList());
        // Fill skips names starting with "original", so the icon prefab is assigned here.
        Art.Set(levelScreen, "originalLevelIcon", Host.Asset(() =>
        {
            GameObject icon = new GameObject("LevelIcon", typeof(RectTransform));
            icon.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            LevelIcon levelIcon = icon.AddComponent<LevelIcon>();
            Art.Fill(levelIcon);
            // Stars not earned stay black: the prefab holds only the black ones lit.
            foreach (string star in new[] { "yellowStar1", "yellowStar2", "yellowStar3" })
            {
                ((Image)Art.Get(levelIcon, star)).gameObject.SetActive(false);
            }
            return icon;
        }).GetComponent<LevelIcon>());
        // Fill runs after the hand-made lists and the icon prefab are set, so only the remaining
        // empty fields are created.
        Art.Fill(levelScreen);
        Art.Set(gameplay, "levelScreen", levelScreen);
        Skins skins = Art.Child(gameplay.transform, "skins").AddComponent<Skins>();
        // Cards makes one card per skin name, so the bird, price and yellow-back lists line up by
        // index.
        Art.Set(skins, "birdHolders", Cards(skins.transform, "bird", g => Art.Add<SkeletonGraphic>(g.transform, "skeleton")));
        Art.Set(skins, "priceHolders", Cards(skins.transform, "price", g =>
        {
            // The price label rides on the follower, hidden with it once the bird is unlocked.
            Art.Add<Text>(Art.Add<BoneFollowerGraphic>(g.transform, "follower").transform, "price");
        }));
        Art.Set(skins, "yellowBacks", Cards(skins.transform, "yellowBack", g => { }));
        Art.Fill(skins);
        Art.Set(gameplay, "skins", skins);
        BuildGameplay(gameplay, Levels());
        Common(new GameObject("BackgroundSwitcher").AddComponent<BackgroundSwitcher>());
        // Modes exists only after BuildGameplay has filled Gameplay. Its three values per mode and
        // its three names follow the same order.
        Modes modes = (Modes)Art.Get(gameplay, "modes");
        Art.Set(modes, "feedingLevelValues", new List<int> { 10, 70, 200 });
        Art.Set(modes, "footballLevelValues", new List<int> { 5, 30, 100 });
        Art.Set(modes, "levelNames", new List<string> { "ROOKIE", "PRO", "MASTER" });
    }

    /// <summary>Fills the Gameplay object with every screen it opens not set yet, all hidden until it opens them.</summary>
    private static void BuildGameplay(Gameplay gameplay, List<Level> levels)
    {
        // Levels are set before Fill. Otherwise Make would put two blank level objects into the
        // list.
        Art.Set(gameplay, "levels", levels);
        Art.Fill(gameplay);
        // The hen is created by Fill. Its StepSpawner is added to the hen's own object and
        // animates from the hen's body.
        Hen hen = (Hen)Art.Get(gameplay, "hen");
        StepSpawner steps = hen.gameObject.AddComponent<StepSpawner>();
        Art.Set(steps, "stepPrefab", Host.Asset(() => new GameObject("step")));
        Art.Set(steps, "stepEvent", "step");
        Art.Set(steps, "henSpine", Art.Get(hen, "body"));
        Art.Fill(steps);
        // The lesson and the fire trail show only while the HUD and the hen play them.
        ((Component)Art.Get(Art.Get(gameplay, "hud"), "tutorial")).gameObject.SetActive(false);
        ((Component)Art.Get(hen, "trailCamera")).gameObject.SetActive(false);
        // Each field named in Hidden must hold a Component, or the cast fails.
        foreach (string field in Hidden)
        {
            ((Component)Art.Get(gameplay, field)).gameObject.SetActive(false);
        }
    }

    /// <summary>The scene objects both level scenes hold: background, coins bar, UI margins, screenshots.</summary>
    private static void Common(BackgroundSwitcher background)
    {
        Art.Fill(background);
        Art.Fill(new GameObject("MoneyBar", typeof(RectTransform)).AddComponent<MoneyBar>());
        // The canvas holds Canvas and CanvasScaler, plus the UI and screenshot components. The
        // screenshot maker's canvas field is set by hand so Fill does not make a separate child
        // for it.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        Art.Fill(canvas.AddComponent<UI>());
        ScreenShotMaker screenShots = canvas.AddComponent<ScreenShotMaker>();
        Art.Set(screenShots, "canvas", canvas.GetComponent<Canvas>());
        Art.Fill(screenShots);
    }

    /// <summary>Menu lines of the show command: the start screen's birds, the shop's cards, the level map's icons, sound.</summary>
    private static void ShowMenus(StringWriter s)
    {
        // Each section is printed only when an active object of its type is found.
        StartScreen start = Object.FindObjectOfType<StartScreen>();
        if (start != null)
        {
            s.WriteLine("bird: " + Skeleton(start, "bird", true) + "; bird button: " + Skeleton(start, "birdButton", false) + "; daily bonus: " + Skeleton(start, "dailyBonus", false));
        }
        Skins skins = Object.FindObjectOfType<Skins>();
        if (skins != null)
        {
            List<GameObject> birds = (List<GameObject>)Art.Get(skins, "birdHolders");
            List<GameObject> prices = (List<GameObject>)Art.Get(skins, "priceHolders");
            s.WriteLine("cards: " + string.Join(", ", Enumerable.Range(0, birds.Count).Select(i =>
            {
                SkeletonGraphic bird = birds[i].GetComponentInChildren<SkeletonGraphic>();
                Text price = prices[i].GetComponentInChildren<Text>();
                // Each card line shows the index, skin name and current animation. "(big)" is
                // added when local scale x is above 0.65, and "locked" plus the price text when
                // the bird is tinted black.
                return i + " " + SkinNames[i] + " " + bird.AnimationState.GetCurrent(0)?.Animation.Name
                    + (bird.transform.localScale.x > 0.65f ? " (big)" : "") + (bird.color.Equals(Color.black) ? " locked " + price?.text : "");
            })));
        }
        LevelScreen levelScreen = Object.FindObjectOfType<LevelScreen>();
        if (levelScreen != null)
        {
            // Icons are numbered from 1 in the order FindObjectsOfType returns them.
            s.WriteLine("icons: " + string.Join(", ", Object.FindObjectsOfType<LevelIcon>().Select((icon, i) => i + 1 + " " + IconState(icon))));
        }
        if (Object.FindObjectOfType<GameSettings>() != null)
        {
            s.WriteLine("sound volume: " + AudioListener.volume + "; music muted: " + BaseGameManager<MusicManager>.GetInstance().GetComponentsInChildren<AudioSource>(true).All(a => a.mute)
                + "; banner: " + (IronSource.Agent.bannerShown ? "shown" : "none"));
        }
    }

    /// <summary>
    /// Gives the skin name only when asked, then the current animation on track 0, or an empty name
    /// if none is playing.
    /// </summary>
    private static string Skeleton(Component owner, string field, bool skin)
    {
        SkeletonGraphic graphic = (SkeletonGraphic)Art.Get(owner, field);
        return (skin ? graphic.Skeleton.Skin?.Name + " " : "") + graphic.AnimationState.GetCurrent(0)?.Animation.Name;
    }

    private static string IconState(LevelIcon icon)
    {
        // Checks active, then video, then locked, using each picture's own active flag. Otherwise
        // the icon counts as passed, with one star per lit yellow star, so two stars gives "passed
        // **".
        bool Lit(string field) => ((Component)Art.Get(icon, field)).gameObject.activeSelf;
        return Lit("activePicture") ? "active" : Lit("pictureForVideo") ? "video" : Lit("lockedPicture") ? "locked"
            : "passed " + new string('*', new[] { "yellowStar1", "yellowStar2", "yellowStar3" }.Count(Lit));
    }

    /// <summary>
    /// Makes one child per skin name, called name plus its index, and lets fill add that card's
    /// contents.
    /// </summary>
    private static List<GameObject> Cards(Transform parent, string name, Action<GameObject> fill) =>
        Enumerable.Range(0, SkinNames.Count).Select(i =>
        {
            GameObject card = Art.Child(parent, name + i);
            fill(card);
            return card;
        }).ToList();
}
