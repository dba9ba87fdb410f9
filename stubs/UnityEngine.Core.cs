// Stand-in for the Unity engine's object model, life cycle, coroutines, scenes, input, time and
// player prefs: a plain replacement so the game's scripts run without the engine. It renders
// nothing and has no physics; the host (example/, tests/) builds scenes and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// Here a child object or component marks its root object to survive a scene load; Unity
        /// keeps only root objects and warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keepOnLoad;
        internal bool asset;

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Engine.Register(this, rect);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.asset;
        internal bool IsLive => activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Engine.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
            }
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Hierarchy(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        /// <summary>
        /// When no component has the named method, nothing happens here; Unity's default
        /// SendMessage options log an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                Engine.Call(mb, methodName);
            }
        }

        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }
        public Transform transform => gameObject.transform;
        internal override string GetName() => gameObject.name;
        internal override void SetName(string value) => gameObject.name = value;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    Engine.Refresh(gameObject);
                }
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this))
            {
                c.done = true;
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root => parentField == null ? this : parentField.root;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            parentField?.children.Remove(this);
            parentField = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 p = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(worldScale.x, p.x), Div(worldScale.y, p.y), Div(worldScale.z, p.z));
            }
            Engine.Refresh(gameObject);
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentField == null ? local : parentField.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (parentField == null ? point : parentField.InverseTransformPoint(point)) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRotation : parentField.rotation * localRotation;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These three fields are stored separately here and never affect one another or the
        /// position; in Unity, sizeDelta, offsetMin and offsetMax are linked through the anchors.
        /// </summary>
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        /// <summary>
        /// Here this is just the x and y of localPosition; in Unity, anchoredPosition is measured
        /// from the anchors' reference point, so the two agree only in particular layouts.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) => until = Time.unscaledTime + time;
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private int resumeFrame;
        private float resumeTime = float.MinValue;
        private bool endOfFrame;
        private Coroutine awaited;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool atEndOfFrame) => !done && endOfFrame == atEndOfFrame && Time.frameCount >= resumeFrame
            && Time.time >= resumeTime && (awaited == null || awaited.done);

        internal void Advance()
        {
            endOfFrame = false;
            awaited = null;
            resumeTime = float.MinValue;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    resumeTime = Time.time + w.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    endOfFrame = true;
                    resumeFrame = Time.frameCount;
                }
                else if (y is Coroutine c)
                {
                    awaited = c;
                }
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// Only four keys, numbered 0 to 3; Unity's KeyCode has many more members with other values
    /// (Escape is 27), so the same key cast to int gives a different number.
    /// </summary>
    public enum KeyCode { Escape, LeftArrow, RightArrow, C }

    /// <summary>The host sets what is held; down and up are worked out once a frame.</summary>
    public static class Input
    {
        private static readonly HashSet<int> held = new HashSet<int>(), now = new HashSet<int>(), before = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }

        private static int Mouse(int button) => -1 - button;
        public static bool GetMouseButton(int button) => now.Contains(Mouse(button));
        public static bool GetMouseButtonDown(int button) => now.Contains(Mouse(button)) && !before.Contains(Mouse(button));
        public static bool GetMouseButtonUp(int button) => !now.Contains(Mouse(button)) && before.Contains(Mouse(button));
        public static bool GetKey(KeyCode key) => now.Contains((int)key);
        public static bool GetKeyDown(KeyCode key) => now.Contains((int)key) && !before.Contains((int)key);

        public static void SetMouseButton(int button, bool down) => Set(Mouse(button), down);
        public static void SetKey(KeyCode key, bool down) => Set((int)key, down);
        private static void Set(int code, bool down)
        {
            if (down)
            {
                held.Add(code);
            }
            else
            {
                held.Remove(code);
            }
        }

        internal static void BeginFrame()
        {
            now.Clear();
            now.UnionWith(held);
        }

        internal static void EndFrame()
        {
            before.Clear();
            before.UnionWith(now);
        }

        internal static void Clear()
        {
            held.Clear();
            now.Clear();
            before.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size is always reported here; Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }

    public static class Application
    {
        /// <summary>
        /// Always Android here; Unity reports the platform the player is actually running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath => Host.DataPath;
        /// <summary>
        /// Only sets a flag for the host to read; Unity closes the running player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log(message?.ToString());
        public static void LogError(object message)
        {
            Host.Errors.Add(message?.ToString());
            Host.Log("Error: " + message);
        }
    }

    /// <summary>Int, float and string prefs kept in a file in the data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Host.DataPath, "prefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath).Where(l => l.Contains('=')))
                        {
                            values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                        }
                    }
                }
                return values;
            }
        }

        internal static void Unload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void DeleteAll() => Values.Clear();
        public static IReadOnlyDictionary<string, string> All => Values;

        public static void Save()
        {
            Directory.CreateDirectory(Host.DataPath);
            File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The path is looked up only among prefabs the host registered, with null when the path is
        /// not registered; Unity loads assets from the project's Resources folders.
        /// </summary>
        public static Object Load(string path) => Host.prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;
    }

    /// <summary>The host's side of the engine: scenes, prefabs, the frame loop and the data folder.</summary>
    public static class Host
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static string dataPath;

        public static Action<string> Log = Console.WriteLine;
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested { get; internal set; }

        public static string DataPath
        {
            get => dataPath;
            set
            {
                dataPath = value;
                PlayerPrefs.Unload();
            }
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Builds a prefab: an asset that is never updated until it is instantiated.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            return Engine.Suspended(() =>
            {
                GameObject prefab = build();
                prefab.asset = true;
                return prefab;
            });
        }

        public static void RegisterPrefab(string name, Func<GameObject> build) => prefabs[name] = Asset(build);

        public static void LoadScene(string name) => Engine.LoadNow(name);

        public static void Step(float deltaTime) => Engine.Step(deltaTime);

        public static IEnumerable<GameObject> Objects => Engine.LiveObjects();

        /// <summary>Destroys every object, scenes and prefabs included, and resets time and input.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Engine.objects.ToList())
            {
                Engine.DestroyNow(g);
            }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            scenes.Clear();
            prefabs.Clear();
            Errors.Clear();
            Input.Clear();
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            QuitRequested = false;
            IronSource.Reset();
            UnityEngine.Purchasing.StandardPurchasingModule.ApprovePurchasesForTests = false;
            SceneManagement.SceneManager.active = default;
            PlayerPrefs.Unload();
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int suspended;
        private static bool inFrame;
        private static string sceneToLoad;

        internal static void Register(GameObject go, bool rect)
        {
            objects.Add(go);
            Transform t = rect ? new RectTransform() : new Transform();
            t.gameObject = go;
            go.components.Add(t);
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.IsAsset).ToList();

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
            {
                foreach (GameObject g in Hierarchy(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        internal static T Suspended<T>(Func<T> work)
        {
            suspended++;
            try
            {
                return work();
            }
            finally
            {
                suspended--;
                if (suspended == 0)
                {
                    foreach (GameObject g in objects.ToList())
                    {
                        Sync(g);
                    }
                }
            }
        }

        /// <summary>Runs Awake, OnEnable and OnDisable for a hierarchy whose activity changed.</summary>
        internal static void Refresh(GameObject root)
        {
            if (suspended == 0 && root != null)
            {
                foreach (GameObject g in Hierarchy(root).ToList())
                {
                    Sync(g);
                }
            }
        }

        private static void Sync(GameObject g)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed)
                {
                    continue;
                }
                if (g.IsLive && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                bool enable = g.IsLive && mb.enabled && mb.awoken && !mb.destroyed;
                if (enable && !mb.onEnabled)
                {
                    mb.onEnabled = true;
                    Call(mb, "OnEnable");
                }
                else if (!enable && mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Call(mb, "OnDisable");
                }
                if (!g.IsLive)
                {
                    mb.StopAllCoroutines();
                }
            }
        }

        private static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(mb, null);
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Host.Errors.Add(e.ToString());
            Host.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>
        /// Only Start, Update and coroutines run in a frame here; unlike Unity, there is no physics
        /// step, and FixedUpdate and LateUpdate are never called.
        /// </summary>
        internal static void Step(float dt)
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            Input.BeginFrame();

            List<MonoBehaviour> current = behaviours.Where(b => !b.destroyed).ToList();
            foreach (MonoBehaviour mb in current.Where(b => !b.started).ToList())
            {
                if (!mb.destroyed && mb.isActiveAndEnabled && !mb.gameObject.IsAsset)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in current)
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled && !mb.gameObject.IsAsset)
                {
                    Call(mb, "Update");
                }
            }
            RunCoroutines(false);
            RunCoroutines(true);

            while (destroyQueue.Count > 0)
            {
                Object target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(target);
            }
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(g => g.destroyed);
            Input.EndFrame();
            inFrame = false;

            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadNow(name);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.Ready(endOfFrame) && !c.owner.destroyed && c.owner.gameObject.IsLive)
                {
                    c.Advance();
                }
            }
        }

        internal static void RequestLoad(string name) => sceneToLoad = name;

        internal static void LoadNow(string name)
        {
            foreach (GameObject g in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keepOnLoad && !g.asset).ToList())
            {
                DestroyNow(g);
            }
            objects.RemoveAll(g => g.destroyed);
            SceneManagement.SceneManager.active = new SceneManagement.Scene(name);
            Suspended(() =>
            {
                Host.scenes[name]();
                return 0;
            });
        }

        /// <summary>
        /// Outside a Step the object is destroyed at once; Unity always delays Destroy until after
        /// the current Update loop.
        /// </summary>
        internal static void Destroy(Object target)
        {
            if (inFrame)
            {
                destroyQueue.Add(target);
            }
            else
            {
                DestroyNow(target);
            }
        }

        /// <summary>
        /// OnDisable can still run through Sync or through disabling the behaviour, but OnDestroy
        /// is never called here; Unity calls OnDestroy on destroyed MonoBehaviours.
        /// </summary>
        internal static void DestroyNow(Object target)
        {
            if (ReferenceEquals(target, null) || target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                go.transform.parentField?.children.Remove(go.transform);
                foreach (GameObject g in Hierarchy(go).Reverse().ToList())
                {
                    g.active = false;
                    Sync(g);
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    mb.enabled = false;
                    mb.StopAllCoroutines();
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                target.destroyed = true;
            }
        }

        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            return Suspended(() =>
            {
                GameObject clone = CloneHierarchy(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Engine).Assembly);
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                if (placed)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }
                return (T)map[original];
            });
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform) { active = source.active };
            map[source] = clone;
            Transform st = source.transform, ct = clone.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            if (st is RectTransform sr && ct is RectTransform cr)
            {
                cr.sizeDelta = sr.sizeDelta;
                cr.offsetMin = sr.offsetMin;
                cr.offsetMax = sr.offsetMax;
            }
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                if (copy is MonoBehaviour mb)
                {
                    behaviours.Add(mb);
                }
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.parentField = ct;
                ct.children.Add(childClone.transform);
            }
            return clone;
        }

        /// <summary>Copies serialized fields (all fields of engine types), pointing references into the clone.</summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, bool allFields)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((allFields || f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        private static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && !t.IsGenericType)
            || (t.IsArray && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    IList listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, false);
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) => this.name = name;
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
