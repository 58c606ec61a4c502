// Stand-in for the Unity engine: only the members that the project's scripts call. It renders
// nothing. PlayerLoop.Update runs one frame: Start, then coroutines and Invoke when due, then
// Destroy. Resources.Load reads Resources/path.txt: a line an object, the root first, then paths
// below it, each followed by its components ("hidden": inactive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip) { }
}

public class SpaceAttribute : Attribute
{
    public SpaceAttribute(float height) { }
}

public class SerializeField : Attribute;

public enum RuntimePlatform
{
    OSXEditor,
    WindowsEditor,
    LinuxPlayer,
    Android,
}

public static class Application
{
    /// <summary>
    /// This is a writable field here, so callers can choose the platform; Unity's
    /// Application.platform is read-only.
    /// </summary>
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
}

public static class Time
{
    public static float deltaTime;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);

    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public struct Color
{
    public float a;
}

public class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public static class PlayerPrefs
{
    internal static Dictionary<string, string> prefs;

    static Dictionary<string, string> Prefs => prefs ??= File.Exists("PlayerPrefs.txt")
        ? File.ReadAllLines("PlayerPrefs.txt").Select(l => l.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1])
        : new Dictionary<string, string>();

    public static string GetString(string key) => Prefs.GetValueOrDefault(key, "");

    public static void SetString(string key, string value) => Prefs[key] = value;

    public static void Save() => File.WriteAllLines("PlayerPrefs.txt", Prefs.Select(p => p.Key + "=" + p.Value));
}

public static class Caching
{
    public static bool CleanCache()
    {
        if (Directory.Exists("UnityCache"))
            Directory.Delete("UnityCache", true);
        Directory.CreateDirectory("UnityCache");
        Debug.Log("Caching: UnityCache emptied");
        // This always returns true here; Unity's version reports false when the cache is in use.
        return true;
    }
}

public static class Resources
{
    public static Object Load(string path)
    {
        GameObject root = null;
        // A path with no file throws here, where Unity's Resources.Load returns null.
        foreach (string[] words in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")).Select(l => l.Split(' ')))
        {
            int slash = words[0].LastIndexOf('/');
            GameObject go = new GameObject(words[0].Substring(slash + 1), false);
            if (root == null)
                root = go;
            else
                go.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(words[0].Substring(0, slash)));
            foreach (string word in words.Skip(1))
            {
                if (word == "hidden")
                    go.SetActive(false);
                else
                    go.AddComponent(typeof(Resources).Assembly.GetTypes().First(t => t.Name == word));
            }
        }
        return root;
    }

    /// <summary>
    /// This does nothing here; Unity unloads the asset.
    /// </summary>
    public static void UnloadAsset(Object assetToUnload)
    {
    }
}

public class Object
{
    /// <summary>
    /// Only GameObjects can be destroyed here; passing a component throws on the cast, where Unity
    /// removes the component.
    /// </summary>
    public static void Destroy(Object obj) => PlayerLoop.destroyed.Add((GameObject)obj);

    public static void DontDestroyOnLoad(Object target)
    {
    }

    public static Object Instantiate(Object original)
    {
        List<Component> copies = new();
        GameObject copy = Copy((GameObject)original, null, copies);
        copy.name += "(Clone)";
        // Awake runs and Start is queued for every copy, even one under an inactive object; Unity
        // waits until the object is active.
        copies.ForEach(PlayerLoop.Awaken);
        return copy;
    }

    static GameObject Copy(GameObject original, Transform parent, List<Component> copies)
    {
        GameObject copy = new GameObject(original.name);
        copy.SetActive(original.activeSelf);
        copy.transform.SetParent(parent);
        foreach (Component c in original.components)
            copies.Add(copy.Attach(c.Clone()));
        foreach (Transform child in original.transform.children)
            Copy(child.gameObject, copy.transform, copies);
        return copy;
    }
}

public sealed class GameObject : Object
{
    public string name;
    public readonly Transform transform;
    internal readonly List<Component> components = new();
    private readonly bool inScene;

    public GameObject(string name) : this(name, true)
    {
    }

    internal GameObject(string name, bool inScene)
    {
        this.name = name;
        this.inScene = inScene;
        transform = new Transform { gameObject = this };
        if (inScene)
            PlayerLoop.scene.Add(this);
    }

    public GameObject gameObject => this;

    public bool activeSelf { get; private set; } = true;

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        Component c = Attach((Component)Activator.CreateInstance(componentType));
        if (inScene)
            PlayerLoop.Awaken(c);
        return c;
    }

    internal Component Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// A message with no receiver is ignored here; Unity's default logs an error.
    /// </summary>
    public void SendMessage(string methodName, object value) => components.ForEach(c => PlayerLoop.Call(c, methodName, value));

    /// <summary>
    /// This matches names only; Unity's Find also accepts a path with '/'.
    /// </summary>
    public static GameObject Find(string name) => PlayerLoop.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    internal virtual Component Clone() => (Component)MemberwiseClone();
}

public class Transform : Component
{
    internal Transform parent;
    internal readonly List<Transform> children = new();

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
            t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
        return t;
    }
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(PlayerLoop.Add(this, routine, null, 0));

    public void StopAllCoroutines() => PlayerLoop.routines.RemoveAll(r => r.owner == this && r.body != null);

    public void Invoke(string methodName, float time) => PlayerLoop.Add(this, null, methodName, time);
}

public static class PlayerLoop
{
    internal record Routine(MonoBehaviour owner, IEnumerator body, string method)
    {
        public float due;
    }

    internal static readonly List<GameObject> scene = new();
    internal static readonly List<GameObject> destroyed = new();
    internal static readonly List<Routine> routines = new();
    static readonly List<MonoBehaviour> starting = new();
    static float time;

    public static void Update(float deltaTime = 1f / 60)
    {
        time += deltaTime;
        Time.deltaTime = deltaTime;
        Routine[] waiting = routines.ToArray();
        foreach (MonoBehaviour b in starting.ToArray())
        {
            starting.Remove(b);
            Call(b, "Start");
        }
        foreach (Routine r in waiting.Where(r => time >= r.due))
        {
            if (routines.Contains(r))
                Step(r);
        }
        destroyed.ForEach(Remove);
        destroyed.Clear();
    }

    public static void Reset()
    {
        scene.Clear();
        destroyed.Clear();
        routines.Clear();
        starting.Clear();
        time = 0;
        PlayerPrefs.prefs = null;
    }

    internal static Routine Add(MonoBehaviour owner, IEnumerator body, string method, float delay)
    {
        Routine r = new Routine(owner, body, method) { due = time + delay };
        routines.Add(r);
        return r;
    }

    internal static void Step(Routine r)
    {
        if (r.body == null || !r.body.MoveNext())
        {
            routines.Remove(r);
            if (r.body == null)
                Call(r.owner, r.method);
            return;
        }
        // Any yield other than WaitForSeconds resumes on the next frame, so yielding a nested
        // coroutine does not wait for it to finish as Unity does.
        r.due = time + ((r.body.Current as WaitForSeconds)?.seconds ?? 0);
    }

    internal static void Awaken(Component c)
    {
        Call(c, "Awake");
        if (c is MonoBehaviour b)
            starting.Add(b);
    }

    internal static void Call(Component c, string method, params object[] args) =>
        c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

    static void Remove(GameObject go)
    {
        scene.Remove(go);
        go.transform.SetParent(null);
        routines.RemoveAll(r => r.owner.gameObject == go);
        foreach (Transform child in go.transform.children.ToArray())
            Remove(child.gameObject);
    }
}
