// Stand-in for the game engine: objects, components, transforms, lifecycle, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

// Base of scene objects, components and assets.
public class EngineObject {
    string objectName = "";

    public virtual string name {
        get => objectName;
        set => objectName = value ?? "";
    }

    public override string ToString() => name + " (" + GetType().Name + ")";

    internal EngineObject shallowCopy() => (EngineObject)MemberwiseClone();

    public static T Instantiate<T>(T original) where T : EngineObject =>
        Cloner.clone(original, null, false);

    // Without worldPositionStays the clone keeps the original's local position under parent.
    public static T Instantiate<T>(T original, Transform parent) where T : EngineObject =>
        Cloner.clone(original, parent, false);

    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : EngineObject =>
        Cloner.clone(original, parent, worldPositionStays);

    // Takes effect at the end of the current frame (or of the next one, between frames).
    public static void Destroy(EngineObject obj) {
        // Destroying an asset is skipped silently here, while Unity logs an error; == null is a
        // plain reference test, unlike Unity, whose overloaded equality also treats destroyed
        // objects as null.
        if (obj == null || (obj is GameObject g && g.isAsset)) {
            return;
        }
        if (!Engine.pendingDestroy.Contains(obj)) {
            Engine.pendingDestroy.Add(obj);
        }
    }

    public static T FindObjectOfType<T>() where T : EngineObject {
        foreach (GameObject g in Engine.objects) {
            if (!g.activeInHierarchy) {
                continue;
            }
            foreach (Component c in g.components) {
                if (c is T found) {
                    return found;
                }
            }
        }
        return null;
    }
}

public sealed class GameObject : EngineObject {
    internal readonly List<Component> components = new List<Component>();
    internal readonly RectTransform rect;
    internal bool selfActive = true;
    internal bool isAsset;
    internal bool destroyed;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) : this(name, false) { }

    internal GameObject(string name, bool asset) {
        this.name = name;
        isAsset = asset;
        rect = new RectTransform();
        rect.go = this;
        components.Add(rect);
        if (!asset) {
            Engine.objects.Add(this);
        }
    }

    public GameObject gameObject => this;
    public Transform transform => rect;
    public bool activeSelf => selfActive;

    public bool activeInHierarchy =>
        !destroyed && selfActive && (rect.parentT == null ? !isAsset : rect.parentT.go.activeInHierarchy);

    // Active up to its root, whether or not the root is an asset; used by the component searches.
    internal bool activeChain => selfActive && (rect.parentT == null || rect.parentT.go.activeChain);

    public void SetActive(bool value) {
        if (selfActive == value) {
            return;
        }
        bool was = activeInHierarchy;
        selfActive = value;
        Engine.activeChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) {
        if (typeof(Transform).IsAssignableFrom(type)) {
            return rect;
        }
        Component c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        components.Add(c);
        if (Engine.loaded && activeInHierarchy && c is MonoBehaviour b) {
            Engine.runActivation(new List<MonoBehaviour> { b });
        }
        return c;
    }

    public T GetComponent<T>() {
        foreach (Component c in components) {
            if (c is T found) {
                return found;
            }
        }
        return default;
    }

    public T[] GetComponents<T>() {
        List<T> found = new List<T>();
        addComponents(this, found);
        return found.ToArray();
    }

    public T GetComponentInChildren<T>(bool includeInactive = false) {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
        List<T> found = new List<T>();
        if (includeInactive || activeChain) {
            collectInChildren(this, includeInactive, found);
        }
        return found.ToArray();
    }

    static void addComponents<T>(GameObject g, List<T> found) {
        foreach (Component c in g.components) {
            if (c is T t) {
                found.Add(t);
            }
        }
    }

    static void collectInChildren<T>(GameObject g, bool includeInactive, List<T> found) {
        addComponents(g, found);
        foreach (Transform child in g.rect.children) {
            if (includeInactive || child.go.selfActive) {
                collectInChildren(child.go, includeInactive, found);
            }
        }
    }

    // Calls the method of that name (private ones too, no arguments) on each script of this
    // object; like the engine, it sends nothing to an inactive object.
    public void SendMessage(string methodName) {
        if (!activeInHierarchy) {
            return;
        }
        bool received = false;
        foreach (Component c in components.ToArray()) {
            if (c is MonoBehaviour b && Engine.call(b, methodName, out _)) {
                received = true;
            }
        }
        if (!received) {
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    // The first active object of that name, in scene order.
    public static GameObject Find(string name) {
        foreach (GameObject g in Engine.sceneObjects()) {
            if (g.name == name) {
                return g;
            }
        }
        return null;
    }
}

public class Component : EngineObject {
    internal GameObject go;
    internal bool destroyed;

    public GameObject gameObject => go;
    public Transform transform => go?.rect;

    public override string name {
        get => go != null ? go.name : base.name;
        set {
            if (go != null) {
                go.name = value;
            } else {
                base.name = value;
            }
        }
    }

    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component {
    /// <summary>
    /// Setting enabled calls no OnEnable or OnDisable in this stub, unlike Unity; the flag only
    /// gates Start, Update and the OnEnable run on activation.
    /// </summary>
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour {
    internal bool awoken;
    internal bool started;
    // OnEnable has run since the object last became active.
    internal bool live;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.startCoroutine(this, routine);
}

// Position and rotation; a child's world position is its parent's plus its local position,
// and rotation is not passed on to children.
public class Transform : Component {
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 local;
    internal Vector3 euler;

    internal Transform() { }

    public Vector3 localPosition {
        get => local;
        set => local = value;
    }

    public Vector3 position {
        get => parentT == null ? local : parentT.position + local;
        set => local = parentT == null ? value : value - parentT.position;
    }

    public Vector3 eulerAngles {
        get => euler;
        set => euler = new Vector3(wrap(value.x), wrap(value.y), wrap(value.z));
    }

    static float wrap(float angle) {
        angle %= 360f;
        return angle < 0 ? angle + 360f : angle;
    }

    /// <summary>
    /// Adds the angles component by component, unlike Unity, which composes the rotations, so the
    /// resulting Euler angles can differ when more than one axis turns.
    /// </summary>
    public void Rotate(Vector3 eulers) => eulerAngles = euler + eulers;

    public Transform parent {
        get => parentT;
        set => SetParent(value, true);
    }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    // Puts this last among parent's children; the world position stays unless worldPositionStays is false.
    public void SetParent(Transform parent, bool worldPositionStays = true) {
        if (parent == parentT) {
            return;
        }
        for (Transform t = parent; t != null; t = t.parentT) {
            if (t == this) {
                Debug.LogError("Cannot make " + name + " a child of itself.");
                return;
            }
        }
        bool was = go.activeInHierarchy;
        Vector3 world = position;
        parentT?.children.Remove(this);
        parentT = parent;
        parent?.children.Add(this);
        if (worldPositionStays) {
            position = world;
        }
        Engine.activeChanged(go, was);
    }
}

public sealed class RectTransform : Transform {
    /// <summary>
    /// sizeDelta and the anchored positions are plain stored values that never move the transform,
    /// unlike Unity, where anchoredPosition and localPosition change together.
    /// </summary>
    Vector3 anchored;

    internal RectTransform() { }

    public Vector2 sizeDelta { get; set; }

    public Vector2 anchoredPosition {
        get => anchored;
        set => anchored = new Vector3(value.x, value.y, anchored.z);
    }

    public Vector3 anchoredPosition3D {
        get => anchored;
        set => anchored = value;
    }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;

    public WaitForSeconds(float seconds) {
        this.seconds = seconds;
    }
}

public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    internal int resumeFrame;
    internal double resumeTime;
    // a WWW or a Coroutine to wait for
    internal object waitFor;

    internal Coroutine() { }
}

// Copies a hierarchy the way the engine serializes it.
static class Cloner {
    internal static T clone<T>(T original, Transform parent, bool worldPositionStays) where T : EngineObject {
        if (original == null) {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if (source == null) {
            EngineObject copy = original.shallowCopy();
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
        Dictionary<EngineObject, EngineObject> map = new Dictionary<EngineObject, EngineObject>();
        GameObject root = copyTree(source, map);
        root.name = source.name + "(Clone)";
        foreach (KeyValuePair<EngineObject, EngineObject> pair in map) {
            if (pair.Key is Component c && !(c is Transform)) {
                copyFields(c, (Component)pair.Value, map);
            }
        }
        if (parent == null) {
            root.rect.local = source.rect.position;
        } else {
            root.rect.parentT = parent;
            parent.children.Add(root.rect);
            root.rect.local = worldPositionStays ? source.rect.position - parent.position : source.rect.local;
        }
        if (Engine.loaded && root.activeInHierarchy) {
            Engine.activate(root);
        }
        return (T)map[original];
    }

    static GameObject copyTree(GameObject source, Dictionary<EngineObject, EngineObject> map) {
        GameObject copy = new GameObject(source.name);
        copy.selfActive = source.selfActive;
        map[source] = copy;
        map[source.rect] = copy.rect;
        copy.rect.local = source.rect.local;
        copy.rect.euler = source.rect.euler;
        copy.rect.sizeDelta = source.rect.sizeDelta;
        copy.rect.anchoredPosition3D = source.rect.anchoredPosition3D;
        foreach (Component c in source.components) {
            if (c is Transform) {
                continue;
            }
            Component made = (Component)Activator.CreateInstance(c.GetType(), true);
            made.go = copy;
            copy.components.Add(made);
            map[c] = made;
        }
        foreach (Transform child in source.rect.children) {
            GameObject childCopy = copyTree(child.go, map);
            childCopy.rect.parentT = copy.rect;
            copy.rect.children.Add(childCopy.rect);
        }
        return copy;
    }

    static void copyFields(Component source, Component copy, Dictionary<EngineObject, EngineObject> map) {
        if (source is Behaviour b) {
            ((Behaviour)copy).enabled = b.enabled;
        }
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = source.GetType(); t != typeof(Component) && t != null; t = t.BaseType) {
            foreach (FieldInfo f in t.GetFields(flags)) {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))) {
                    continue;
                }
                // Unity copies the event's persistent listeners to the clone, whereas this stub
                // gives the clone an event with none.
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) {
                    // a new empty event, never shared with the original
                    object old = f.GetValue(source);
                    f.SetValue(copy, Activator.CreateInstance(old != null ? old.GetType() : f.FieldType));
                } else if (serialized(f.FieldType)) {
                    f.SetValue(copy, copyValue(f.GetValue(source), map));
                }
            }
        }
    }

    static bool plain(Type t) =>
        t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3)
        || t == typeof(Rect) || typeof(EngineObject).IsAssignableFrom(t);

    /// <summary>
    /// Fields of any other type, such as [Serializable] classes and structs, keep their defaults in
    /// the clone, unlike Unity's serialization, which copies them.
    /// </summary>
    static bool serialized(Type t) =>
        plain(t) || (t.IsSZArray && plain(t.GetElementType()))
        || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && plain(t.GetGenericArguments()[0]));

    static object copyValue(object value, Dictionary<EngineObject, EngineObject> map) {
        switch (value) {
        case EngineObject o:
            return map.TryGetValue(o, out EngineObject mapped) ? mapped : o;
        case Array array:
            Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) {
                newArray.SetValue(copyValue(array.GetValue(i), map), i);
            }
            return newArray;
        case IList list:
            IList newList = (IList)Activator.CreateInstance(list.GetType());
            foreach (object item in list) {
                newList.Add(copyValue(item, map));
            }
            return newList;
        default:
            return value;
        }
    }
}

// The engine loop, for the start and the tests (not part of the engine's own API).
public static class Engine {
    public const float frameTime = 1f / 60f;

    // scene objects in creation order, assets excluded
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<EngineObject> pendingDestroy = new List<EngineObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    internal static bool loaded;
    internal static int frameCount;
    internal static double clock;
    static readonly Stopwatch pacer = Stopwatch.StartNew();

    // The live root objects in creation order.
    public static List<GameObject> rootObjects {
        get {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject g in objects) {
                if (g.rect.parentT == null && !g.destroyed) {
                    roots.Add(g);
                }
            }
            return roots;
        }
    }

    // Awake, then OnEnable, for the scripts of every active object, in scene order.
    public static void loadScene() {
        if (loaded) {
            return;
        }
        loaded = true;
        runActivation(behaviours(sceneObjects()));
    }

    // One frame: Start, Update, coroutines, destroys; then the clock moves on 1/60 s.
    public static void frame() {
        loadScene();
        frameCount++;
        Input.beginFrame();
        foreach (MonoBehaviour b in behaviours(sceneObjects())) {
            if (!b.started && b.awoken && b.enabled && alive(b)) {
                b.started = true;
                // A Start that returns IEnumerator only creates its iterator here, which is never
                // run, unlike Unity, which runs such a Start as a coroutine.
                call(b, "Start", out _);
            }
        }
        // Each frame calls only Start and Update, with no FixedUpdate, LateUpdate or OnGUI, which
        // Unity also calls.
        foreach (MonoBehaviour b in behaviours(sceneObjects())) {
            if (b.started && b.enabled && alive(b)) {
                call(b, "Update", out _);
            }
        }
        foreach (Coroutine c in coroutines.ToArray()) {
            if (c.done) {
                continue;
            }
            if (!alive(c.owner)) {
                c.done = true;
            } else if (ready(c)) {
                step(c);
            }
        }
        coroutines.RemoveAll(c => c.done);
        destroyPending();
        clock += frameTime;
        // While a download runs, a frame lasts 1/60 s of real time as on a device, so that
        // frames counted out by the start or a test leave the transfer time to finish.
        if (Volatile.Read(ref WWW.inFlight) > 0) {
            double wait = frameTime * 1000 - pacer.Elapsed.TotalMilliseconds;
            if (wait > 0) {
                Thread.Sleep(TimeSpan.FromMilliseconds(wait));
            }
        }
        pacer.Restart();
    }

    public static void runFrames(int n) {
        for (int i = 0; i < n; i++) {
            frame();
        }
    }

    public static void runSeconds(float seconds) => runFrames((int)Math.Ceiling(seconds / frameTime - 1e-3));

    // Forgets every object, coroutine, the clock and input, and puts the settings back to their defaults.
    public static void reset() {
        objects.Clear();
        pendingDestroy.Clear();
        coroutines.Clear();
        loaded = false;
        frameCount = 0;
        clock = 0;
        Input.reset();
        Application.reset();
        Resources.reset();
        Camera.reset();
        AndroidJavaObject.activityHandler = null;
    }

    static bool alive(MonoBehaviour b) => !b.destroyed && b.go != null && b.go.activeInHierarchy;

    // active objects, depth-first over the roots in creation order
    internal static List<GameObject> sceneObjects() {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject root in rootObjects) {
            if (root.activeInHierarchy) {
                tree(root, list);
            }
        }
        return list;
    }

    // g and its descendants that are active themselves, depth-first
    static List<GameObject> tree(GameObject g, List<GameObject> list) {
        list.Add(g);
        foreach (Transform child in g.rect.children) {
            if (child.go.selfActive) {
                tree(child.go, list);
            }
        }
        return list;
    }

    // the scripts of these objects, each object's in the order added
    static List<MonoBehaviour> behaviours(List<GameObject> objects) {
        List<MonoBehaviour> list = new List<MonoBehaviour>();
        foreach (GameObject g in objects) {
            foreach (Component c in g.components) {
                if (c is MonoBehaviour b) {
                    list.Add(b);
                }
            }
        }
        return list;
    }

    internal static void activeChanged(GameObject g, bool was) {
        bool now = g.activeInHierarchy;
        if (!loaded || was == now) {
            return;
        }
        if (now) {
            activate(g);
        } else {
            deactivate(g);
        }
    }

    internal static void activate(GameObject g) => runActivation(behaviours(tree(g, new List<GameObject>())));

    internal static void runActivation(List<MonoBehaviour> list) {
        foreach (MonoBehaviour b in list) {
            if (!b.awoken && alive(b)) {
                b.awoken = true;
                call(b, "Awake", out _);
            }
        }
        foreach (MonoBehaviour b in list) {
            if (!b.live && b.enabled && alive(b)) {
                b.live = true;
                call(b, "OnEnable", out _);
            }
        }
    }

    /// <summary>
    /// Deactivation only clears live and ends coroutines whose owners are no longer alive;
    /// OnDisable is never called, unlike Unity.
    /// </summary>
    static void deactivate(GameObject g) {
        foreach (MonoBehaviour b in behaviours(tree(g, new List<GameObject>()))) {
            b.live = false;
        }
        foreach (Coroutine c in coroutines) {
            if (!alive(c.owner)) {
                c.done = true;
            }
        }
    }

    static void destroyPending() {
        EngineObject[] pending = pendingDestroy.ToArray();
        pendingDestroy.Clear();
        foreach (EngineObject obj in pending) {
            if (obj is GameObject g && !g.destroyed) {
                List<MonoBehaviour> list = behaviours(tree(g, new List<GameObject>()));
                markDestroyed(g);
                g.rect.parentT?.children.Remove(g.rect);
                g.rect.parentT = null;
                finish(list);
            } else if (obj is Component c && !(c is Transform) && !c.destroyed && c.go != null) {
                c.go.components.Remove(c);
                c.destroyed = true;
                if (c is MonoBehaviour b) {
                    finish(new List<MonoBehaviour> { b });
                }
            }
        }
        objects.RemoveAll(g => g.destroyed);
        coroutines.RemoveAll(c => c.done || c.owner.destroyed);
    }

    static void markDestroyed(GameObject g) {
        g.destroyed = true;
        foreach (Component c in g.components) {
            c.destroyed = true;
        }
        foreach (Transform child in g.rect.children) {
            markDestroyed(child.go);
        }
    }

    /// <summary>
    /// Destroying calls neither OnDisable nor OnDestroy in this stub, unlike Unity; the scripts are
    /// only marked as no longer live.
    /// </summary>
    static void finish(List<MonoBehaviour> list) {
        foreach (MonoBehaviour b in list) {
            b.live = false;
        }
    }

    internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine) {
        if (routine == null) {
            throw new NullReferenceException("routine is null");
        }
        if (owner.go == null || !owner.go.activeInHierarchy) {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine { owner = owner, routine = routine };
        coroutines.Add(c);
        step(c);
        return c;
    }

    static bool ready(Coroutine c) {
        if (frameCount < c.resumeFrame || clock + 1e-6 < c.resumeTime) {
            return false;
        }
        if (c.waitFor is WWW www) {
            return www.isDone;
        }
        return !(c.waitFor is Coroutine inner) || inner.done;
    }

    // runs the coroutine to its next yield and notes what it waits for
    static void step(Coroutine c) {
        object current;
        try {
            if (!c.routine.MoveNext()) {
                c.done = true;
                return;
            }
            current = c.routine.Current;
        } catch (Exception e) {
            c.done = true;
            Debug.LogException(e);
            return;
        }
        c.resumeFrame = frameCount + 1;
        c.resumeTime = 0;
        c.waitFor = null;
        switch (current) {
        case WaitForSeconds wait:
            c.resumeTime = clock + wait.seconds;
            break;
        case WWW www:
            c.waitFor = www;
            break;
        case Coroutine inner:
            c.waitFor = inner;
            break;
        case IEnumerator nested:
            c.waitFor = startCoroutine(c.owner, nested);
            break;
        }
    }

    // Calls the script's method of that name without arguments, private ones and inherited ones
    // too, printing what it throws the way the engine logs it; false when there is no such method.
    internal static bool call(MonoBehaviour b, string name, out object result) {
        result = null;
        if (!methods.TryGetValue((b.GetType(), name), out MethodInfo method)) {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = b.GetType(); t != null && method == null; t = t.BaseType) {
                method = Array.Find(t.GetMethods(flags), m => m.Name == name && m.GetParameters().Length == 0 && !m.ContainsGenericParameters);
            }
            methods[(b.GetType(), name)] = method;
        }
        if (method == null) {
            return false;
        }
        try {
            result = method.Invoke(b, null);
        } catch (TargetInvocationException e) {
            Debug.LogException(e.InnerException ?? e);
        }
        return true;
    }
}
