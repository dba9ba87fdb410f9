// The "Feeding" scene: the Gameplay of Scene1 with its levels, run fruit after fruit by Feeding, and
// the final screen of the round.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    private static void BuildFeeding()
    {
        Gameplay gameplay = new GameObject("Gameplay").AddComponent<Gameplay>();
        BuildGameplay(gameplay, Levels());
        // The fruits are random, so the HUD shows the score instead of a level number.
        ((Component)Art.Get(Art.Get(gameplay, "hud"), "level")).gameObject.SetActive(false);
        BackgroundSwitcher background = new GameObject("BackgroundSwitcher").AddComponent<BackgroundSwitcher>();
        Art.Set(background, "feedingBackgrounds", Enumerable.Range(0, 3).Select(i => Art.Child(background.transform, "feedingBackground" + i, false)).ToList());
        Common(background);

        Feeding feeding = new GameObject("Feeding").AddComponent<Feeding>();
        Text score = Art.Add<Text>(feeding.transform, "score");
        score.text = "0";
        Art.Set(feeding, "scoreText", score);
        FinalScreenInfinite final = Art.Child(feeding.transform, "finalScreen").AddComponent<FinalScreenInfinite>();
        // Holder i shows i + 1 birds, one for each skin.
        Art.Set(final, "birdHolders", Enumerable.Range(0, SkinNames.Count).Select(i =>
        {
            GameObject holder = Art.Child(final.transform, "birds" + (i + 1), false);
            for (int j = 0; j <= i; j++)
            {
                Art.Add<SkeletonGraphic>(holder.transform, "bird" + j);
            }
            return holder;
        }).ToList());
        Art.Fill(final);
        ((PhotoLab)Art.Get(final, "photoLab")).gameObject.SetActive(false);
        Art.Set(feeding, "finalScreen", final);
        final.gameObject.SetActive(false);
    }

    /// <summary>Feeding's lines of the show command: the background and the final screen's birds.</summary>
    private static void ShowFeeding(StringWriter s)
    {
        BackgroundSwitcher background = BaseSceneManager<BackgroundSwitcher>.Instance;
        if (BaseSceneManager<Feeding>.Instance == null || background == null)
        {
            return;
        }
        s.WriteLine("background: " + string.Join(", ", background.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("feedingBackground")).Select(t => t.name)));
        FinalScreenInfinite final = Object.FindObjectOfType<FinalScreenInfinite>();
        if (final != null)
        {
            s.WriteLine("birds: " + string.Join(", ", ((List<GameObject>)Art.Get(final, "birdHolders"))
                .SelectMany(h => h.GetComponentsInChildren<SkeletonGraphic>()).Select(b => b.Skeleton.Skin?.Name + " " + b.AnimationState.GetCurrent(0)?.Animation.Name)));
            s.WriteLine("bird button: " + ((SkeletonGraphic)Art.Get(final, "birdButton")).AnimationState.GetCurrent(0)?.Animation.Name);
        }
    }
}
