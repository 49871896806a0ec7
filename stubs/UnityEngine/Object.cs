// Part of the stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the coroutine waits.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    internal readonly int id = ++Runtime.nextId;
    string m_Name = "";

    public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => id;

    // A destroyed object compares equal to null, as the engine's objects do.
    static bool IsNull(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    public static Object Instantiate(Object original) => Runtime.Instantiate(original);
    public static T Instantiate<T>(T original) where T : Object => (T)Runtime.Instantiate(original);
    public static void Destroy(Object obj) => Runtime.Destroy(obj, 0f);
    public static void Destroy(Object obj, float t) => Runtime.Destroy(obj, t);
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        // The root of the hierarchy is marked even when the target is a child, unlike Unity, which
        // applies DontDestroyOnLoad only to root objects and warns for others.
        if (go != null) go.transform.root.gameObject.keep = true;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool m_Active = true, keep, inert;
    internal string prefabPath;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, new Type[0]) { }
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        inert = Runtime.inertDepth > 0;
        bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
        transform = rect ? new RectTransform() : new Transform();
        transform.gameObject = this;
        this.components.Add(transform);
        if (!inert) Runtime.objects.Add(this);
        if (components != null) foreach (Type t in components) AddComponent(t);
    }

    public Transform transform { get; internal set; }
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not defined
    /// in the project.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => m_Active && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (m_Active == value) return;
        bool was = activeInHierarchy;
        m_Active = value;
        Runtime.ActiveChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)Runtime.AddComponent(this, typeof(T));
    public Component AddComponent(Type componentType) => Runtime.AddComponent(this, componentType);

    public T GetComponent<T>()
    {
        foreach (Component c in components) if (c is T t) return t;
        return default;
    }
    public Component GetComponent(Type type)
    {
        foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
        return null;
    }
    // Self first, then the children depth first. Without the argument inactive objects are included too.
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(true);
    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        var list = new List<T>();
        Collect(list, includeInactive);
        return list.ToArray();
    }
    void Collect<T>(List<T> list, bool includeInactive)
    {
        if (!includeInactive && !activeInHierarchy) return;
        foreach (Component c in components) if (c is T t) list.Add(t);
        foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>()
    {
        // Inactive parents are searched too, unlike Unity, whose GetComponentInParent without
        // arguments returns only components on active objects.
        for (Transform t = transform; t is not null; t = t.m_Parent)
        {
            T c = t.gameObject.GetComponent<T>();
            if (c != null) return c;
        }
        return default;
    }
}

public class Behaviour : Component
{
    /// <summary>
    /// Setting enabled only stores the flag; unlike Unity, no OnEnable or OnDisable message
    /// follows.
    /// </summary>
    public bool enabled { get; set; } = true;
    public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
}

// Message methods (Awake, Start, FixedUpdate, Update, LateUpdate, OnTriggerEnter, OnTriggerExit,
// OnCollisionEnter) are found by name at any access level, as the engine does; see Runtime.
public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, deferred;

    public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForFixedUpdate : YieldInstruction { }

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    internal object wait;
    internal int frame;
    internal double due;
}
