// The scenes and prefabs that the engine's editor would hold, built with blank placeholder art and
// plain working data.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;

public static partial class Scenes
{
    public const string First = "Start";

    /// <summary>
    /// The order matters: SkinManager gets these names and the prices built at registration from
    /// the same indexes, so entry i is paired with price i.
    /// </summary>
    public static readonly List<string> SkinNames = new List<string>
    {
        "pigeon", "sparrow", "crow", "army_chick", "parrot", "owl", "duck", "army_chicken", "penguin", "flamingo", "seagull",
        "army_pigeon", "toucan", "goose", "peacock", "swan", "army_seagull", "stork", "hen", "robin", "eagle", "turkey"
    };

    public static void Register()
    {
        levels = null;
        // Each registration is a factory that builds a fresh object when the prefab or scene is
        // asked for.
        Host.RegisterPrefab("AdsManager", () => Manager<AdsManager>());
        Host.RegisterPrefab("OnlineManager", () => Manager<OnlineManager>());
        Host.RegisterPrefab("MainManager", () => Manager<MainManager>());
        Host.RegisterPrefab("SkinManager", () =>
        {
            GameObject g = Manager<SkinManager>();
            SkinManager skins = g.GetComponent<SkinManager>();
            Art.Set(skins, "animationNames", SkinNames.ToList());
            // Prices rise by 10 per index: pigeon (0) costs 20, sparrow 30, and turkey (21) costs
            // 230.
            Art.Set(skins, "prices", Enumerable.Range(0, SkinNames.Count).Select(i => 20 + 10 * i).ToList());
            return g;
        });
        Host.RegisterPrefab("MusicManager", () =>
        {
            GameObject g = Manager<MusicManager>();
            // Deactivates the game object of the component held in MusicManager's "fogmusic"
            // field.
            Art.Get(g.GetComponent<MusicManager>(), "fogmusic").As<Component>().gameObject.SetActive(false);
            return g;
        });
        Host.RegisterScene(First, () => new GameObject("EmptyStart").AddComponent<EmptyStart>());
        Host.RegisterScene("Scene1", BuildScene1);
        Host.RegisterScene("Feeding", BuildFeeding);
        Host.RegisterScene("Football", BuildFootball);
    }

    /// <summary>
    /// Creates an object named after T with a single T component, whose fields Art.Fill sets before
    /// it is returned.
    /// </summary>
    private static GameObject Manager<T>() where T : MonoBehaviour
    {
        GameObject g = new GameObject(typeof(T).Name);
        Art.Fill(g.AddComponent<T>());
        return g;
    }

    /// <summary>
    /// A plain cast, so a value of another type throws InvalidCastException.
    /// </summary>
    private static T As<T>(this object o) => (T)o;

    /// <summary>Scene-specific lines of the show command.</summary>
    public static void ShowScene(StringWriter s)
    {
        ShowFootball(s);
        ShowMenus(s);
        ShowFeeding(s);
        // Without a Gameplay, only the football, menu and feeding lines are written.
        Gameplay gameplay = BaseSceneManager<Gameplay>.Instance;
        if (gameplay == null)
        {
            return;
        }
        // The stored number is zero-based, so it is shown plus one.
        s.WriteLine("level: " + (gameplay.GetLevelNumber() + 1) + (gameplay.IsPaused() ? " (paused)" : ""));
        Level level = gameplay.GetCurrentLevel();
        if (level == null)
        {
            return;
        }
        Hen hen = BaseSceneManager<Hen>.Instance;
        // Invoke writes the private method's out value, the nearest distance, back into args[1],
        // replacing the 0f placeholder.
        object[] args = { hen.transform.position + hen.correction, 0f };
        // Uses the same private lookup a tap uses, so the marker matches what a peck would hit.
        Seed under = (Seed)typeof(Gameplay).GetMethod("GetSeedUnderBeak", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gameplay, args);
        // A tap pecks the insect instead when it is nearer than the seed.
        bool insectUnder = level.GetInsect() != null && level.GetInsect().HowIsPointIn((Vector3)args[0]) < (float)args[1];
        s.WriteLine("fruit: " + level.GetType().Name + " (" + level.GetFruitType() + "), good seeds left " + level.SeedsLeft() + "/" + level.GoodSeedsOnStart());
        List<Seed> seeds = level.GetAllSeeds();
        for (int i = 0; i < seeds.Count; i++)
        {
            // The " > " marker goes on the seed a tap would peck, unless the insect is nearer.
            s.WriteLine((seeds[i] == under && !insectUnder ? " > " : "   ") + i + " " + seeds[i].seedType + " " + seeds[i].seedState + (seeds[i].IsOpened() ? "" : " closed"));
        }
        if (level.GetInsect() != null)
        {
            s.WriteLine((insectUnder ? " > " : "   ") + "insect: " + (level.GetInsect().IsGood() ? "good" : "bad"));
        }
        Spine.AnimationState body = ((SkeletonAnimation)Art.Get(hen, "body")).AnimationState;
        // Tracks 0 and 1 are read; empty tracks are skipped, so an idle hen lists no animation.
        s.WriteLine("hen: " + string.Join(" / ", new[] { 0, 1 }.Select(t => body.GetCurrent(t)?.Animation.Name).Where(n => n != null))
            + ", skin " + ((SkeletonAnimation)Art.Get(hen, "body")).Skeleton.Skin?.Name);
    }
}
