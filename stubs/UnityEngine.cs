// Stand-in for Unity's engine.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original, Transform parent) where T : Component => Clone(original, clone => clone.parent = parent);
    /// <summary>
    /// The rotation is ignored here; Unity applies it to the clone.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component => Clone(original, clone => clone.position = position);

    static T Clone<T>(T original, Action<Transform> place) where T : Component
    {
        // The clone is rebuilt by running the original's build delegate again, so changes made to
        // the original after it was built are lost, unlike Unity, which copies its current state.
        var clone = new GameObject { build = original.gameObject.build };
        clone.build(clone);
        place(clone.transform);
        Engine.Wake();
        return (T)clone.components.Find(component => component.GetType() == original.GetType());
    }

    /// <summary>
    /// Destroys at once; Unity delays destruction until after the current Update loop.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        foreach (Component component in obj.components)
        {
            if (obj.activeSelf) Engine.Call(component, "OnDisable");
            Engine.Call(component, "OnDestroy");
            component.destroyed = true;
            component.gameObject = null;
        }
        obj.destroyed = true;
        Engine.live.Remove(obj);
    }

    public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() => Engine.live.Where(gameObject => gameObject.activeSelf).SelectMany(gameObject => gameObject.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    internal List<Component> components = new();
    internal Action<GameObject> build;
    internal bool kept;
    public bool activeSelf = true;
    public Transform transform => (Transform)components[0];

    public GameObject()
    {
        Engine.fresh.Add(this);
        AddComponent<Transform>();
    }

    /// <summary>
    /// No OnEnable or OnDisable is called here, unlike Unity's SetActive.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        // No Awake or OnEnable runs here until Engine.Wake, while Unity calls them during
        // AddComponent on an active object.
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) Engine.coroutines.Add((this, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }
}

public class Transform : Component
{
    Vector3 local;
    Transform parentTransform;
    Vector3 origin => parentTransform == null ? default : parentTransform.position;

    public Vector3 position { get => origin + local; set => local = value + -origin; }

    public Transform parent
    {
        set
        {
            Vector3 kept = position;
            parentTransform = value;
            position = kept;
        }
    }
}

public class SpriteRenderer : Behaviour { }

public class Collider2D : Behaviour { }

public class Rigidbody2D : Component
{
    /// <summary>
    /// Velocity only moves the body here, with no gravity or collision, unlike Unity, where a
    /// default body falls.
    /// </summary>
    public Vector3 velocity;
}

public class Collision2D
{
    public Transform transform;
    public ContactPoint2D[] contacts;
}

public struct ContactPoint2D
{
    public Vector3 normal;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) => inDirection + inNormal * (-2 * (inDirection.x * inNormal.x + inDirection.y * inNormal.y + inDirection.z * inNormal.z));

    public override string ToString() => $"({x}, {y}, {z})";
}

public struct Quaternion
{
    public static Quaternion identity => default;
}

public static class Time
{
    /// <summary>
    /// A fixed frame time here; Unity's deltaTime varies from frame to frame.
    /// </summary>
    public static float deltaTime = 1f / 32, time;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class TextEditor
{
    public string text;
    string selection;

    public void SelectAll() => selection = text;
    public void Copy() => GUIUtility.systemCopyBuffer = selection;
}

public static class GUIUtility
{
    public static string systemCopyBuffer;
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class SerializeField : Attribute { }

// Set by the host, as a keyboard would.
public static class Input
{
    public static Dictionary<string, float> axes = new();
    public static HashSet<string> buttonsDown = new();

    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
}

public static class Application
{
    /// <summary>
    /// Only sends OnApplicationQuit here; Unity's Quit also ends the player.
    /// </summary>
    public static void Quit() => Array.ForEach(Object.FindObjectsOfType<MonoBehaviour>(), behaviour => Engine.Call(behaviour, "OnApplicationQuit"));
}

// What Unity's player does and names nowhere.
public static class Engine
{
    internal static List<GameObject> fresh = new(), live = new();
    internal static List<(MonoBehaviour owner, IEnumerator routine, float resume)> coroutines = new();

    public static void Reset()
    {
        foreach (GameObject gameObject in live.ToArray()) Object.Destroy(gameObject);
        coroutines.Clear();
    }

    public static T Prefab<T>(Action<GameObject> build) where T : Component
    {
        var prefab = new GameObject { build = build };
        build(prefab);
        fresh.Remove(prefab);
        return prefab.GetComponent<T>();
    }

    public static void Frame()
    {
        Time.time += Time.deltaTime;
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(behaviour => !behaviour.destroyed))
        {
            if (!behaviour.started) Call(behaviour, "Start");
            behaviour.started = true;
            Call(behaviour, "Update");
        }
        foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.transform.position += body.velocity * Time.deltaTime;
        foreach (var coroutine in coroutines.Where(coroutine => coroutine.resume <= Time.time).ToList())
        {
            coroutines.Remove(coroutine);
            if (!coroutine.owner.destroyed) coroutine.owner.StartCoroutine(coroutine.routine);
        }
        Input.buttonsDown.Clear();
        SceneManager.Load();
    }

    internal static void Wake()
    {
        List<GameObject> woken = fresh;
        fresh = new();
        live.AddRange(woken);
        foreach (Component component in woken.Where(gameObject => gameObject.activeSelf).SelectMany(gameObject => gameObject.components.ToList()))
        {
            Call(component, "Awake");
            Call(component, "OnEnable");
        }
    }

    // Sends a message (the host's collisions too); an exception in it is logged.
    public static void Call(object target, string message, params object[] args)
    {
        try
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.Log(e.InnerException);
        }
    }
}
