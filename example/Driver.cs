// The host's command loop: runs frames at 60 a second and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Steps the game with a fixed delta and turns script commands into simulated input. Every input is
/// held for one frame and released for the next, so the game sees both the press and the release.
/// </summary>
public class Driver
{
    /// <summary>
    /// Every Host.Step receives this delta, so one second is 60 frames.
    /// </summary>
    public const float Frame = 1f / 60f;
    private readonly TextWriter output;

    public Driver(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Registers the scenes and prefabs, points the prefs at dataPath and loads the first scene.</summary>
    public static Driver Start(string dataPath, TextWriter output)
    {
        // Host is reset before the path and the log are set, and the scenes are registered before
        // LoadScene looks up Scenes.First.
        Host.Reset();
        Host.DataPath = dataPath;
        Host.Log = output.WriteLine;
        Scenes.Register();
        Host.LoadScene(Scenes.First);
        Driver driver = new Driver(output);
        // The first scene hands over to Scene1 at the end of its first frame.
        driver.Frames(2);
        return driver;
    }

    public void Frames(int count)
    {
        // Stops early once the game asks to quit, so no frames run after a quit.
        for (int i = 0; i < count && !Host.QuitRequested; i++)
        {
            Host.Step(Frame);
        }
    }

    /// <summary>
    /// Rounds to the nearest frame count. For example, 0.5 s gives 30 frames, 0.01 s gives 0.6 and
    /// so 1 frame, and 0.005 s gives 0.3 and so no frame at all.
    /// </summary>
    public void Wait(float seconds) => Frames((int)Math.Round(seconds * 60f));

    public void Tap(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0f);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    public void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    /// <summary>Calls a public handler on the active object of the named type, as its button would.</summary>
    public object Press(string typeAndMethod, params object[] args)
    {
        // "Type.Method" is split at the dot, and the type is looked up by name in the game's
        // assembly. The target is the first active behaviour of that type. The method is matched
        // by name and argument count only, taking the first match.
        string[] parts = typeAndMethod.Split('.');
        Type type = typeof(Gameplay).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no type " + parts[0]);
        UnityEngine.Object target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(type.IsInstanceOfType)
            ?? throw new InvalidOperationException("no active " + parts[0]);
        MethodInfo method = type.GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == args.Length);
        // Invoke wraps any exception the handler throws, and the command loop prints the inner
        // exception's message.
        object result = method.Invoke(target, args);
        Frames(1);
        return result;
    }

    /// <summary>Runs one command line; returns false on quit.</summary>
    public bool Run(string line)
    {
        // Blank lines and lines starting with "#" do nothing and return true, so reading goes on.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
        {
            return true;
        }
        switch (w[0])
        {
            case "wait":
                Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                // Both coordinates are needed to aim the tap. With one number or none, the tap
                // lands at the screen's center.
                Tap(w.Length > 2 ? float.Parse(w[1], CultureInfo.InvariantCulture) : Screen.width / 2f,
                    w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : Screen.height / 2f);
                break;
            case "hold":
                // "left" presses at a quarter of the width and any other word at three quarters,
                // at half the height. The press is held for the given seconds and then released
                // for one frame.
                Input.mousePosition = new Vector3(w[1] == "left" ? Screen.width / 4f : Screen.width * 3f / 4f, Screen.height / 2f, 0f);
                Input.SetMouseButton(0, true);
                Wait(float.Parse(w[2], CultureInfo.InvariantCulture));
                Input.SetMouseButton(0, false);
                Frames(1);
                break;
            case "key":
                Key(Enum.Parse<KeyCode>(w[1]));
                break;
            case "press":
                // Arguments after the handler name are parsed only as integers.
                object result = Press(w[1], w.Skip(2).Select(a => (object)int.Parse(a)).ToArray());
                if (result != null)
                {
                    output.WriteLine(w[1] + " -> " + result);
                }
                break;
            case "popup":
                MNPopup.Choose(w[1]);
                Frames(1);
                break;
            case "show":
                output.Write(Show());
                break;
            case "prefs":
                foreach (KeyValuePair<string, string> p in PlayerPrefs.All.OrderBy(p => p.Key, StringComparer.Ordinal))
                {
                    output.WriteLine(p.Key + " = " + p.Value);
                }
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + w[0]);
                break;
        }
        // Returns false when a command made the game quit, so the caller stops reading.
        return !Host.QuitRequested;
    }

    /// <summary>
    /// Only these type names appear on the screens line; other active behaviours are left out.
    /// </summary>
    private static readonly string[] ScreenTypes =
    {
        "StartScreen", "Skins", "LevelScreen", "GameSettings", "Modes", "UpdateScreen", "GamePassed", "FinalScreenInfinite", "Hud", "FootballHud"
    };

    /// <summary>What the screen shows: scene, open screens, texts, coins, level, seeds and the hen.</summary>
    public string Show()
    {
        StringWriter s = new StringWriter();
        s.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        List<MonoBehaviour> active = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().ToList();
        // Distinct keeps one name when several objects of the same screen type are active.
        s.WriteLine("screens: " + string.Join(", ", active.Select(b => b.GetType().Name).Where(ScreenTypes.Contains).Distinct()));
        // Panels are found by name among all host objects and listed only while active in the
        // hierarchy.
        foreach (GameObject panel in Host.Objects.Where(g => g.activeInHierarchy && (g.name == "pauseMenu" || g.name == "revive" || g.name == "newSkinScreen" || g.name == "powerupBar" || g.name == "tutorial" || g.name == "fog")))
        {
            s.WriteLine("open: " + panel.name);
        }
        foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
        {
            s.WriteLine("text " + text.name + ": " + text.text);
        }
        s.WriteLine("coins: " + BaseGameManager<MainManager>.GetInstance().GetCoins());
        // Scene-specific lines follow the common ones.
        Scenes.ShowScene(s);
        return s.ToString();
    }
}
