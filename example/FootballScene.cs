// The "Football" scene: the ball, the bird, a low and a high kick with their left and right kick points,
// one balance with its points, and the HUD. World units: a falling ball is dropped below y -2.4.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Spine.Unity;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the football scene. The ball starts at y -2.5 and the bird at -1.5. The kick and
    /// balance points are children of the Football object, placed in world coordinates.
    /// </summary>
    private static void BuildFootball()
    {
        Football football = new GameObject("Football").AddComponent<Football>();
        Transform t = football.transform;
        SkeletonAnimation ball = Art.Add<SkeletonAnimation>(t, "ball"), bird = Art.Add<SkeletonAnimation>(t, "bird");
        ball.transform.position = new Vector3(0f, -2.5f, 0f);
        bird.transform.position = new Vector3(0f, -1.5f, 0f);
        Art.Set(football, "ball", ball);
        Art.Set(football, "bird", bird);
        // Two kick tasks with stakes 1 and 2. In each, index 0 is the left point and animation,
        // and index 1 the right one, matching how ShowFootball reads side 0 as left.
        Art.Set(football, "kicks", Tasks("FootballKick",
            Task("FootballKick", "idle", 1, ("kickPoints", new List<Transform> { Point(t, "lowLeft", -0.8f, -1.8f), Point(t, "lowRight", 0.8f, -1.8f) }),
                ("kickAnimationNames", new List<string> { "kick_left", "kick_right" })),
            Task("FootballKick", "idle_high", 2, ("kickPoints", new List<Transform> { Point(t, "highLeft", -0.6f, -0.2f), Point(t, "highRight", 0.6f, -0.2f) }),
                ("kickAnimationNames", new List<string> { "head_left", "head_right" }))));
        // A single balance task with stake 5, holding center, top, left and right points.
        Art.Set(football, "balances", Tasks("FootballBalancer",
            Task("FootballBalancer", "balance_idle", 5, ("center", Point(t, "center", 0f, -0.8f)), ("top", Point(t, "top", 0f, 0.2f)),
                ("left", Point(t, "left", -0.9f, -0.4f)), ("right", Point(t, "right", 0.9f, -0.4f)), ("playAnimationName", "balance"))));
        // The HUD is assigned and then hidden. Fill runs last, so it creates objects only for the
        // fields still empty.
        Art.Set(football, "hud", Art.Add<FootballHud>(t, "hud"));
        ((Component)Art.Get(football, "hud")).gameObject.SetActive(false);
        Art.Fill(football);
    }

    /// <summary>
    /// The task types are non-public types nested in Football, so they can only be reached through
    /// reflection.
    /// </summary>
    private static Type Nested(string name) => typeof(Football).GetNestedType(name, BindingFlags.NonPublic);

    private static IList Tasks(string type, params object[] tasks)
    {
        // The list is built as a List of the nested type, because the field's exact list type must
        // match for SetValue. A List of object would not be assignable.
        IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(Nested(type)));
        foreach (object task in tasks)
        {
            list.Add(task);
        }
        return list;
    }

    /// <summary>A kick or balance task: its idle animation, stake and the named fields.</summary>
    private static object Task(string type, string idle, int stake, params (string field, object value)[] fields)
    {
        // Each task is made with its parameterless constructor, then given the shared idle and
        // stake fields, then the extras. A misspelled field name throws MissingFieldException from
        // Art.
        object task = Activator.CreateInstance(Nested(type));
        Art.Set(task, "idleAnimationName", idle);
        Art.Set(task, "stake", stake);
        foreach ((string field, object value) in fields)
        {
            Art.Set(task, field, value);
        }
        return task;
    }

    private static Transform Point(Transform parent, string name, float x, float y)
    {
        Transform point = Art.Child(parent, name).transform;
        point.position = new Vector3(x, y, 0f);
        return point;
    }

    /// <summary>Football's lines of the show command: state, score, ball height, the side to kick or the balance bar.</summary>
    private static void ShowFootball(StringWriter s)
    {
        Football football = BaseSceneManager<Football>.Instance;
        // Prints nothing unless Football is the active scene and its manager exists.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Football" || football == null)
        {
            return;
        }
        // Unboxes to float, so it only takes float values. The invariant culture always prints a
        // dot: -1.8 with "0.00" gives "-1.80".
        string F(object value, string format) => ((float)value).ToString(format, CultureInfo.InvariantCulture);
        s.WriteLine("football: " + football.GetState() + ", score " + football.GetScore() + ", ball y " + F(((Component)Art.Get(football, "ball")).transform.position.y, "0.00")
            + (((Vector3)Art.Get(football, "ballVelocity")).y < 0f ? " falling" : " rising"));
        object hud = Art.Get(football, "hud");
        // The side index picks a point from the current kick's list. For example, side 1 in kick 0
        // is lowRight, printed as "kick right at y -1.80".
        if (football.GetState() == Football.FootballState.FS_WaitingForKick)
        {
            int side = (int)Art.Get(football, "currentKickLeftOrRight");
            List<Transform> points = (List<Transform>)Art.Get(((IList)Art.Get(football, "kicks"))[(int)Art.Get(football, "currentKickNumber")], "kickPoints");
            s.WriteLine("kick " + (side == 0 ? "left" : "right") + " at y " + F(points[side].position.y, "0.00"));
        }
        else if (((GameObject)Art.Get(hud, "balanceHolder")).activeInHierarchy)
        {
            s.WriteLine("balance bar: ball " + F(((RectTransform)Art.Get(hud, "balanceBall")).anchoredPosition.x, "0") + ", bird "
                + F(Art.Get(football, "currentBalanceBirdPosition"), "0.00") + ", " + F(Art.Get(football, "balanceTimer"), "0.0") + " s to hold");
        }
    }
}
