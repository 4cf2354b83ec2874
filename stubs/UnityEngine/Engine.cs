// A stand-in for the Unity engine: objects, transforms, the frame loop, coroutines, keys, scene
// loads and circle contacts, only the members the game's scripts call. Engine holds the host's
// side, what the start and the tests call in place of Unity's player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>Copies the object with its children and components; fields pointing into the
    /// copied hierarchy point at the copy. The copy stands at the root.</summary>
    public static GameObject Instantiate (GameObject original) => Engine.Copy (original);

    /// <summary>Removes the object and its children at the end of the frame.</summary>
    public static void Destroy (GameObject obj) => Engine.doomed.Add (obj);

    /// <summary>The components of type T on active objects.</summary>
    public static T[] FindObjectsOfType<T> () => Engine.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<T> ()).ToArray ();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public readonly Transform transform;
    internal readonly List<Component> components = new ();

    public GameObject (string name = "GameObject")
    {
        this.name = name;
        transform = AddComponent<Transform> ();
        Engine.objects.Add (this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Unity also sends OnEnable or OnDisable here; this stub only flips the flag.
    /// </summary>
    public void SetActive (bool value) => activeSelf = value;

    public T AddComponent<T> () where T : Component, new ()
    {
        T component = new T { gameObject = this };
        components.Add (component);
        return component;
    }

    public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

    /// <summary>This object's components and those of its active descendants.</summary>
    public T[] GetComponentsInChildren<T> () => components.OfType<T> ()
        .Concat (transform.children.Where (c => c.gameObject.activeSelf).SelectMany (c => c.gameObject.GetComponentsInChildren<T> ()))
        .ToArray ();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T> ();

    internal Component Clone () => (Component)MemberwiseClone ();
}

/// <summary>Position and rotation, local to the parent; scale is not modelled.</summary>
public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    internal readonly List<Transform> children = new ();
    internal Transform parentTransform;

    /// <summary>Setting it keeps the world position and rotation.</summary>
    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove (this);
            parentTransform = value;
            value?.children.Add (this);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : parent.rotation.inverse * value;
    }

    public Vector3 up => rotation * Vector3.up;

    /// <summary>Rotates about the object's own axes.</summary>
    public void Rotate (Vector3 eulers) => localRotation = localRotation * Quaternion.Euler (eulers);

    /// <summary>Moves along the object's own axes.</summary>
    public void Translate (Vector3 translation) => position += rotation * translation;
}

public class MonoBehaviour : Component
{
    /// <summary>Runs the named IEnumerator method at once up to its first yield.</summary>
    public void StartCoroutine (string methodName) =>
        Engine.Resume (new Engine.Coroutine { owner = this, routine = (IEnumerator)GetType ().GetMethod (methodName, Engine.Flags).Invoke (this, null) });
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds (float seconds) { this.seconds = seconds; }
}

public static class Time
{
    public static float timeScale = 1;
    /// <summary>
    /// Unity measures each frame's real duration; this stub fixes every frame at 1/60 s, so 60
    /// calls to Frame make one second of game time.
    /// </summary>
    public static float unscaledDeltaTime => 1 / 60f;
    public static float deltaTime => unscaledDeltaTime * timeScale;
    internal static double time;
}

/// <summary>
/// Only these twelve keys exist, numbered 0 to 11. Unity's KeyCode has many more keys with other
/// values; Space is 32 there.
/// </summary>
public enum KeyCode { W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, Space, RightControl, RightCommand, Escape }

public static class Input
{
    internal static readonly HashSet<KeyCode> held = new (), pressed = new ();

    public static bool GetKey (KeyCode key) => held.Contains (key);
    public static bool GetKeyDown (KeyCode key) => pressed.Contains (key);
    public static bool anyKeyDown => pressed.Count > 0;
}

public static class Application
{
    /// <summary>
    /// Unity closes the player. Here Quit only sets the flag, and frames keep running if the host
    /// keeps calling them.
    /// </summary>
    public static void Quit () => Engine.quit = true;
}

/// <summary>The host's side: registers scenes, presses keys and runs frames of 1/60 s.</summary>
public static class Engine
{
    internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static readonly List<GameObject> objects = new (), doomed = new ();
    static readonly HashSet<MonoBehaviour> awoken = new (), started = new ();
    static readonly List<Coroutine> coroutines = new ();
    static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new ();
    static long frameCount;

    /// <summary>Set once Application.Quit is called.</summary>
    public static bool quit { get; internal set; }

    internal class Coroutine
    {
        public MonoBehaviour owner;
        public IEnumerator routine;
        public long frame;
        public double resumeAt;
    }

    public static void Register (string scene, Action build) => SceneManager.builders[scene] = build;

    public static void Press (KeyCode key)
    {
        if (Input.held.Add (key))
            Input.pressed.Add (key);
    }

    public static void Release (KeyCode key) => Input.held.Remove (key);

    public static void Frame ()
    {
        frameCount++;
        Time.time += Time.deltaTime;
        // Unity calls Awake as soon as an object is created or instantiated. Here a new
        // behaviour's Awake waits for the next Frame, where it runs just before Start.
        foreach (MonoBehaviour b in Live ().ToList ())
            if (awoken.Add (b))
                Call (b, "Awake");
        foreach (MonoBehaviour b in Live ())
            if (started.Add (b))
                Call (b, "Start");
        foreach (MonoBehaviour b in Live ())
            Call (b, "Update");
        foreach (Coroutine c in coroutines.ToList ())
            if (frameCount > c.frame && Time.time >= c.resumeAt)
                Resume (c);
        foreach (MonoBehaviour b in Live ())
            Call (b, "LateUpdate");
        // Unity's physics runs at its own fixed step before Update and also sends stay and exit
        // messages. Here overlaps are checked once per frame after LateUpdate, only enter messages
        // are sent, and nothing is pushed apart.
        Contacts ();
        foreach (GameObject go in doomed.ToList ())
        {
            go.transform.parent?.children.Remove (go.transform);
            Remove (go);
        }
        doomed.Clear ();
        if (SceneManager.pending != null)
            Load ();
        Input.pressed.Clear ();
    }

    /// <summary>Behaviours on active objects, each checked when it is reached.</summary>
    static IEnumerable<MonoBehaviour> Live () => objects.ToList ()
        .SelectMany (o => o.components.OfType<MonoBehaviour> ().ToList ())
        .Where (b => b.gameObject.activeInHierarchy);

    static void Call (object target, string method, params object[] args) =>
        target.GetType ().GetMethod (method, Flags)?.Invoke (target, args);

    internal static void Resume (Coroutine c)
    {
        coroutines.Remove (c);
        if (!c.routine.MoveNext ())
            return;
        c.frame = frameCount;
        c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        coroutines.Add (c);
    }

    /// <summary>Calls the enter messages for each pair of circles that started to overlap.</summary>
    static void Contacts ()
    {
        CircleCollider2D[] live = Object.FindObjectsOfType<CircleCollider2D> ();
        var now = new HashSet<(CircleCollider2D, CircleCollider2D)> ();
        for (int i = 0; i < live.Length; i++)
            for (int j = i + 1; j < live.Length; j++)
            {
                CircleCollider2D a = live[i], b = live[j];
                Vector3 d = a.transform.position - b.transform.position;
                if (a.gameObject != b.gameObject && new Vector3 (d.x, d.y).magnitude < a.radius + b.radius)
                    now.Add ((a, b));
            }
        List<(CircleCollider2D, CircleCollider2D)> entered = now.Where (p => !touching.Contains (p)).ToList ();
        touching = now;
        foreach ((CircleCollider2D a, CircleCollider2D b) in entered)
        {
            Touch (a, b);
            Touch (b, a);
        }
    }

    static void Touch (Collider2D self, Collider2D other)
    {
        foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour> ().ToList ())
            if (self.isTrigger || other.isTrigger)
                Call (b, "OnTriggerEnter2D", other);
            else
                Call (b, "OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
    }

    static void Remove (GameObject go)
    {
        objects.Remove (go);
        // Unity calls OnDestroy on each destroyed behaviour; this stub removes objects without any
        // message.
        coroutines.RemoveAll (c => c.owner.gameObject == go);
        foreach (Transform child in go.transform.children)
            Remove (child.gameObject);
    }

    /// <summary>Removes every object of the scene and builds the pending one.</summary>
    static void Load ()
    {
        objects.Clear ();
        coroutines.Clear ();
        awoken.Clear ();
        started.Clear ();
        touching.Clear ();
        SceneManager.active = SceneManager.pending;
        SceneManager.pending = null;
        SceneManager.builders[SceneManager.active] ();
    }

    internal static GameObject Copy (GameObject original)
    {
        var map = new Dictionary<object, object> ();
        GameObject copy = Clone (original, map);
        copy.transform.localPosition = original.transform.position;
        copy.transform.localRotation = original.transform.rotation;
        // Only direct fields are remapped. MemberwiseClone leaves lists and arrays shared with the
        // original, and references inside them keep pointing at the original objects, whereas
        // Unity gives a copy its own.
        foreach (Component c in map.Values.OfType<Component> ().Where (c => !(c is Transform)))
            foreach (FieldInfo f in c.GetType ().GetFields (Flags))
                if (f.GetValue (c) is object value && !f.FieldType.IsValueType && map.TryGetValue (value, out object mine))
                    f.SetValue (c, mine);
        return copy;
    }

    static GameObject Clone (GameObject original, Dictionary<object, object> map)
    {
        var copy = new GameObject (original.name) { tag = original.tag };
        copy.SetActive (original.activeSelf);
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        map[original] = copy;
        map[original.transform] = copy.transform;
        foreach (Component c in original.components.Where (c => !(c is Transform)))
        {
            Component mine = c.Clone ();
            mine.gameObject = copy;
            copy.components.Add (mine);
            map[c] = mine;
        }
        foreach (Transform child in original.transform.children)
        {
            Transform t = Clone (child.gameObject, map).transform;
            t.parentTransform = copy.transform;
            copy.transform.children.Add (t);
        }
        return copy;
    }
}
