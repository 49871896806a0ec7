// Part of the stand-in for the Unity engine: the runtime (objects, frames, messages, coroutines, scenes, prefabs) and the host side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine;

// All the state of the running game, in one place so that Host.Reset can clear it.
internal static class Runtime
{
    internal class Entry { internal string path; internal Object asset; internal Func<GameObject> recipe; internal GameObject prefab; }

    internal static int nextId, inertDepth, frameCount, pendingScene = -1;
    internal static double time;
    internal static float deltaTime, timeScale = 1f;
    internal static Scene activeScene = new Scene("", -1);
    internal static readonly List<GameObject> objects = new();           // live scene objects, creation order
    internal static readonly List<MonoBehaviour> behaviours = new();  // creation order
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<(Object obj, double due)> destroys = new(); // due < 0: end of frame
    internal static readonly List<List<MonoBehaviour>> builds = new();   // Awakes deferred per build
    internal static readonly List<(string name, Action build)> scenes = new();
    internal static readonly List<AsyncOperation> pendingOps = new();
    internal static readonly List<Entry> entries = new();
    internal static Dictionary<long, (SphereCollider a, SphereCollider b, bool trigger)> contacts = new();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();

    internal static void Reset()
    {
        foreach (GameObject go in objects) MarkDestroyed(go);
        foreach (Entry e in entries) if (e.prefab is not null) MarkDestroyed(e.prefab);
        inertDepth = frameCount = 0; pendingScene = -1;
        time = 0; deltaTime = 0f; timeScale = 1f;
        activeScene = new Scene("", -1);
        objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); builds.Clear();
        scenes.Clear(); pendingOps.Clear(); entries.Clear(); contacts.Clear(); messages.Clear();
    }

    internal static Component AddComponent(GameObject go, Type type)
    {
        if (go.destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("Not a component type: " + type);
        if (typeof(Transform).IsAssignableFrom(type))
        {
            if (type == typeof(RectTransform) && !(go.transform is RectTransform)) MakeRect(go);
            return go.transform;
        }
        foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (Type req in rc.types) if (go.GetComponent(req) == null) AddComponent(go, req);
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = go;
        go.components.Add(c);
        if (c is MonoBehaviour mb && !go.inert)
        {
            behaviours.Add(mb);
            if (builds.Count > 0) { mb.deferred = true; builds[builds.Count - 1].Add(mb); }
            else if (go.activeInHierarchy) Awake(mb);
        }
        return c;
    }

    // Gives the object a RectTransform in place of its Transform, with the same place, parent and children.
    static void MakeRect(GameObject go)
    {
        Transform old = go.transform;
        var r = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation };
        r.m_Parent = old.m_Parent;
        if (old.m_Parent is not null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = r;
        foreach (Transform child in old.children) { child.m_Parent = r; r.children.Add(child); }
        old.children.Clear(); old.m_Parent = null; old.destroyed = true;
        go.components[go.components.IndexOf(old)] = r;
        go.transform = r;
    }

    static void Awake(MonoBehaviour mb) { mb.awoken = true; Send(mb, "Awake"); }

    // Runs the Awakes a (de)activation or reparenting calls for, and ends the coroutines it stops.
    internal static void ActiveChanged(GameObject go, bool was)
    {
        bool now = go.activeInHierarchy;
        if (go.inert || was == now) return;
        if (!now) { EndCoroutines(); return; }
        foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            if (!mb.awoken && !mb.deferred && !mb.destroyed && mb.gameObject.activeInHierarchy) Awake(mb);
    }

    static MethodInfo FindMessage(Type type, string name)
    {
        if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
        return messages[(type, name)] = found;
    }

    internal static void Send(MonoBehaviour mb, string name, object arg = null)
    {
        MethodInfo m = FindMessage(mb.GetType(), name);
        if (m == null) return;
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length == 1 && (arg == null || !ps[0].ParameterType.IsInstanceOfType(arg))) return;
        object result = null;
        try { result = m.Invoke(mb, ps.Length == 1 ? new[] { arg } : null); }
        catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        if (result is IEnumerator routine) StartCoroutine(mb, routine);
    }

    // A message to every behaviour of an active object (physics messages reach disabled behaviours too).
    internal static void SendToObject(GameObject go, string name, object arg)
    {
        if (go.destroyed || !go.activeInHierarchy) return;
        foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, name, arg);
    }

    // Exceptions from the game's code are printed and the frame goes on, as in the engine.
    internal static void LogException(Exception e)
    {
        string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
        Debug.LogError(e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(where) ? "" : " (" + where + ")"));
    }

    internal static void Guard(Action action) { try { action(); } catch (Exception e) { LogException(e); } }

    // Runs a scene builder or a prefab recipe; the Awakes of what it creates wait until it returns.
    internal static T Build<T>(Func<T> build)
    {
        var list = new List<MonoBehaviour>();
        builds.Add(list);
        T result;
        try { result = build(); }
        finally
        {
            builds.Remove(list);
            foreach (MonoBehaviour mb in list) mb.deferred = false;
        }
        foreach (MonoBehaviour mb in list)
            if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Awake(mb);
        return result;
    }

    internal static Entry FindEntry(string path) => entries.FirstOrDefault(e => e.path == path);

    // The prefab object itself: made once by running the recipe inertly (not in the scene, never updated, no Awake).
    internal static GameObject Prefab(Entry e)
    {
        if (e.prefab is null)
        {
            inertDepth++;
            try { e.prefab = e.recipe() ?? throw new InvalidOperationException("Prefab recipe returned null: " + e.path); }
            finally { inertDepth--; }
            e.prefab.prefabPath = e.path;
        }
        return e.prefab;
    }

    internal static Object Instantiate(Object original)
    {
        if (original == null) throw new ArgumentException("Instantiate needs an object, not null.");
        GameObject go = original as GameObject ?? (original as Component)?.gameObject;
        GameObject root = go?.transform.root.gameObject;
        Entry e = root is not null && root.inert && root.prefabPath != null ? FindEntry(root.prefabPath) : null;
        // Only an object whose root is a prefab registered with Host.AddPrefab can be copied, and
        // the copy is a new run of that prefab's recipe. Unity's Instantiate clones any object
        // together with its current field values.
        if (e == null) throw new NotSupportedException("Only prefabs registered with Host.AddPrefab can be instantiated: " + original.name);
        GameObject copy = inertDepth > 0 ? e.recipe() : Build(e.recipe);
        if (ReferenceEquals(original, root)) return copy;
        // The part of the copy at the same place: the same index in a depth-first walk of both hierarchies.
        if (original is GameObject)
            return copy.GetComponentsInChildren<Transform>(true).ElementAtOrDefault(Array.IndexOf(root.GetComponentsInChildren<Transform>(true), go.transform))?.gameObject;
        Component[] parts = copy.GetComponentsInChildren<Component>(true);
        int index = Array.IndexOf(root.GetComponentsInChildren<Component>(true), original);
        return index < parts.Length && parts[index].GetType() == original.GetType() ? parts[index] : parts.FirstOrDefault(c => c.GetType() == original.GetType());
    }

    internal static void Destroy(Object obj, float delay)
    {
        if (obj == null) return;
        if (obj is GameObject g && g.inert || obj is Component c && c.gameObject.inert) Debug.LogError("A prefab is not destroyed: " + obj.name);
        else destroys.Add((obj, delay > 0f ? time + delay : -1));
    }

    internal static void DestroyNow(Object obj)
    {
        if (obj is null || obj.destroyed) return;
        if (obj is GameObject go) { go.transform.m_Parent?.children.Remove(go.transform); MarkDestroyed(go); }
        else if (obj is Transform) Debug.LogError("A Transform goes only with its GameObject: " + obj.name);
        else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
        else obj.destroyed = true;
        EndCoroutines();
    }

    static void MarkDestroyed(GameObject go)
    {
        foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        foreach (Component c in go.components) c.destroyed = true;
        go.destroyed = true;
    }

    static void Purge()
    {
        objects.RemoveAll(o => o.destroyed);
        behaviours.RemoveAll(b => b.destroyed);
        coroutines.RemoveAll(c => c.done);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (owner.destroyed || !owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("No coroutine on the inactive object " + owner.name);
            return null;
        }
        var co = new Coroutine { owner = owner, routine = routine };
        coroutines.Add(co);
        Step(co);
        return co;
    }

    static void Step(Coroutine co)
    {
        bool more;
        try { more = co.routine.MoveNext(); }
        catch (Exception e) { LogException(e); more = false; }
        if (co.done) return;
        if (!more) { co.done = true; return; }
        object y = co.routine.Current;
        co.frame = frameCount;
        co.wait = y;
        if (y is WaitForSeconds w) co.due = time + w.seconds;
        else if (y is IEnumerator nested) co.wait = StartCoroutine(co.owner, nested);
    }

    // Coroutines end with the destruction or deactivation of their object.
    static void EndCoroutines()
    {
        foreach (Coroutine co in coroutines)
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
    }

    // fixedPhase: after the physics of a fixed step (WaitForFixedUpdate); otherwise after Update
    // (a frame, WaitForSeconds, an AsyncOperation or another coroutine; never in the frame it yielded).
    static void Resume(bool fixedPhase)
    {
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (co.done) continue;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
            object w = co.wait;
            bool ready;
            if (w is WaitForFixedUpdate) ready = fixedPhase;
            else if (fixedPhase || co.frame >= frameCount) ready = false;
            else if (w is WaitForSeconds) ready = time >= co.due - 1e-6;
            else if (w is AsyncOperation op) ready = op.isDone;
            else if (w is Coroutine other) ready = other.done;
            else ready = true;
            if (ready) Step(co);
        }
    }

    internal static AsyncOperation RequestLoad(int index, string what)
    {
        if (index < 0 || index >= scenes.Count)
        {
            Debug.LogError("No scene registered as " + what);
            return null;
        }
        pendingScene = index;
        var op = new AsyncOperation();
        pendingOps.Add(op);
        return op;
    }

    internal static void LoadNow(int index)
    {
        pendingScene = -1;
        foreach (GameObject go in objects.ToArray())
            if (!go.destroyed && go.transform.m_Parent is null && !go.keep) DestroyNow(go);
        Purge();
        activeScene = new Scene(scenes[index].name, index);
        AsyncOperation[] ops = pendingOps.ToArray();
        pendingOps.Clear();
        Build(() => { scenes[index].build?.Invoke(); return 0; });
        foreach (AsyncOperation op in ops) op.isDone = true;
    }

    static bool Add(List<Object> list, Object obj) { list.Add(obj); return true; }

    static void Each(string message)
    {
        foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
    }

    internal static void Frame()
    {
        frameCount++;
        float scale = timeScale;
        // Every frame advances game time by a fixed 0.02 s times timeScale. In Unity, deltaTime is
        // the measured length of each frame.
        deltaTime = 0.02f * scale;
        time += deltaTime;
        if (pendingScene >= 0) LoadNow(pendingScene);
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (!mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
        // While time runs, exactly one FixedUpdate and one physics step happen per frame. Unity
        // runs as many fixed steps as the elapsed time calls for, which may be zero or several.
        if (scale > 0f)
        {
            Each("FixedUpdate");
            Physics.Step();
            Resume(true);
        }
        Each("Update");
        Resume(false);
        Each("LateUpdate");
        var due = new List<Object>();
        destroys.RemoveAll(d => (d.due < 0 || time >= d.due - 1e-6) && Add(due, d.obj));
        foreach (Object obj in due) DestroyNow(obj);
        Purge();
    }
}

// The Unity player's part, for the example and the tests.
public static class Host
{
    // Scenes in build order: the first registered is build index 0.
    public static void AddScene(string name, Action build) => Runtime.scenes.Add((name, build));

    // Resources.Load<GameObject>(path) then gives the prefab (made once by running the recipe
    // inertly); Object.Instantiate of it runs the recipe again, live, and returns what it built.
    public static void AddPrefab(string path, Func<GameObject> recipe)
    {
        Runtime.entries.RemoveAll(e => e.path == path);
        Runtime.entries.Add(new Runtime.Entry { path = path, recipe = recipe });
    }

    public static void AddAsset(string path, Object asset)
    {
        if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
        Runtime.entries.RemoveAll(e => e.path == path);
        Runtime.entries.Add(new Runtime.Entry { path = path, asset = asset });
    }

    public static void Start() => Runtime.LoadNow(0);

    public static void Frame() => Runtime.Frame();

    // round(seconds * 50) frames, whatever the time scale.
    public static void Run(float seconds) { for (int n = (int)Math.Round(seconds * 50.0); n > 0; n--) Runtime.Frame(); }

    public static bool QuitRequested { get; set; }

    public static GameObject Find(string name) =>
        Runtime.objects.FirstOrDefault(o => !o.destroyed && o.activeInHierarchy && o.name == name);

    public static IEnumerable<GameObject> Objects => Runtime.objects.Where(o => !o.destroyed).ToArray();

    public static bool Press(string name) => Pointer(Find(name), true);
    public static bool Release(string name) => Pointer(Find(name), false);

    // Press, release, then the Button's onClick if it is interactable and enabled.
    public static bool Click(string name)
    {
        GameObject go = Find(name);
        if (!Pointer(go, true)) return false;
        Pointer(go, false);
        Button button = go.GetComponent<Button>();
        if (button != null && button.interactable && button.isActiveAndEnabled) Runtime.Guard(button.onClick.Invoke);
        return true;
    }

    // OnPointerDown or OnPointerUp to every enabled handler on the object, as the event system would.
    static bool Pointer(GameObject go, bool down)
    {
        if (go is null) return false;
        foreach (Component c in go.components.ToArray())
        {
            if (c.destroyed || c is Behaviour b && !b.isActiveAndEnabled) continue;
            if (down && c is IPointerDownHandler d) Runtime.Guard(() => d.OnPointerDown(new PointerEventData()));
            if (!down && c is IPointerUpHandler u) Runtime.Guard(() => u.OnPointerUp(new PointerEventData()));
        }
        return true;
    }

    public static string PrefsFile { get => PlayerPrefs.file; set { PlayerPrefs.file = value; PlayerPrefs.Unload(); } }

    // Back to a fresh engine: every object gone (kept ones too), nothing registered, time at 0.
    // The PlayerPrefs file stays where it is set; its contents are read again on next use.
    public static void Reset()
    {
        Runtime.Reset();
        QuitRequested = false;
        AudioListener.volume = 1f;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Screen.Reset();
        NetworkManager.singleton = null;
        PlayerPrefs.Unload();
        Random.Reset();
    }
}
