// Stand-in for the Unity engine (headless, no renderer): the frame loop that the host runs, and
// the static services the scripts call (Time, Input, Random, Debug, Application, JsonUtility, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// What Unity's player does between frames. The host builds scenes through SceneBuilder and
    /// calls Step once a frame; scripts may call Destroy and SceneManager.LoadScene from other threads.
    /// </summary>
    public static class Engine
    {
        internal static readonly object sync = new object();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(MonoBehaviour owner, string method, float due, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        internal static bool Cloning;

        /// <summary>Builds the named scene's objects; called at the frame after LoadScene.</summary>
        public static Action<string> SceneBuilder;
        public static string ActiveScene { get; private set; } = "";

        /// <summary>Makes an object kept out of the scene, to be copied by Instantiate.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            Cloning = true;
            try
            {
                var go = new GameObject(name, components);
                go.isPrefab = true;
                return go;
            }
            finally { Cloning = false; }
        }

        /// <summary>Parents a new object to a prefab, so that it becomes part of it.</summary>
        public static GameObject PrefabChild(GameObject prefab, string name, params Type[] components)
        {
            GameObject go = Prefab(name, components);
            go.isPrefab = false;
            go.transform.SetParent(prefab.transform, false);
            lock (sync) roots.Remove(go);
            return go;
        }

        internal static void Register(GameObject go) { lock (sync) roots.Add(go); }
        internal static bool IsRegistered(GameObject root) { lock (sync) return roots.Contains(root); }

        /// <summary>Every live object of the scene, roots and their children, in creation order.</summary>
        public static List<GameObject> SceneObjects()
        {
            var all = new List<GameObject>();
            lock (sync)
                foreach (GameObject r in roots.Where(r => !r.isPrefab && !r.destroyed && r.transform.parent == null).ToArray())
                    AddTree(r, all);
            return all;
        }

        static void AddTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform) AddTree(child.gameObject, all);
        }

        public static IEnumerable<T> SceneComponents<T>() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.Where(c => !c.destroyed).OfType<T>()).ToList();

        internal static GameObject GameObjectOf(Object o) => o as GameObject ?? ((Component)o).owner;

        public static void Reset()
        {
            lock (sync)
            {
                foreach (GameObject r in roots) MarkDestroyed(r);
                roots.Clear();
                destroyQueue.Clear();
                pendingScene = null;
            }
            invokes.Clear();
            coroutines.Clear();
            touching.Clear();
            SceneBuilder = null;
            ActiveScene = "";
            Time.Reset();
            Input.Clear();
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform) MarkDestroyed(child.owner);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        internal static void LoadScene(string name) { lock (sync) pendingScene = name; }

        internal static void QueueDestroy(Object o) { lock (sync) destroyQueue.Add(o); }

        /// <summary>One frame, in Unity's order.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            string scene;
            lock (sync) { scene = pendingScene; pendingScene = null; }
            if (scene != null) SwitchScene(scene);

            List<MonoBehaviour> scripts = SceneComponents<MonoBehaviour>().ToList();
            foreach (MonoBehaviour s in scripts)
                if (!s.started && s.isActiveAndEnabled) { s.started = true; Call(s, "Start"); }
            // FixedUpdate runs exactly once per Step here, with the frame's deltaTime, unlike
            // Unity, which runs it zero or more times a frame at its own fixed time step.
            Run(scripts, "FixedUpdate");
            Triggers();
            Run(scripts, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (Animator a in SceneComponents<Animator>()) a.Advance(Time.deltaTime);
            foreach (AI.NavMeshAgent a in SceneComponents<AI.NavMeshAgent>()) a.Advance(Time.deltaTime);
            Run(scripts, "LateUpdate");
            Input.EndFrame();
            DestroyQueued();
        }

        static void Run(List<MonoBehaviour> scripts, string message)
        {
            foreach (MonoBehaviour s in scripts)
                if (s.started && s.isActiveAndEnabled) Call(s, message);
        }

        static void SwitchScene(string name)
        {
            GameObject[] leaving;
            lock (sync) leaving = roots.Where(r => !r.isPrefab && !r.keptOnLoad && r.transform.parent == null).ToArray();
            foreach (GameObject go in leaving) DestroyNow(go);
            ActiveScene = name;
            SceneBuilder?.Invoke(name);
        }

        static void DestroyQueued()
        {
            Object[] queued;
            lock (sync) { queued = destroyQueue.ToArray(); destroyQueue.Clear(); }
            foreach (Object o in queued) if (!o.destroyed) DestroyNow(o);
        }

        static void DestroyNow(Object o)
        {
            if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.owner); return; }
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy");
                c.destroyed = true;
                c.owner.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            foreach (Transform child in go.transform) if (!child.destroyed) DestroyNow(child.owner);
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray())
                if (m.awoken) Call(m, "OnDestroy");
            lock (sync) go.transform.parent?.children.Remove(go.transform);
            MarkDestroyed(go);
            lock (sync) roots.Remove(go);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour m && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.InScene) return;
            foreach (Component c in go.components.ToArray()) Awake(c);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) AwakeTree(child.gameObject);
        }

        /// <summary>Calls a script's message by name, as Unity does, and logs what it throws.</summary>
        internal static bool Call(Component target, string name, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsInstanceOfType(arg) || arg == null ? arg : Convert.ChangeType(arg, ps[0].ParameterType) };
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1);
                return methods[(type, name)] = found;
            }
        }

        static void Triggers()
        {
            List<Collider> colliders = SceneComponents<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider owner in colliders)
            {
                if (!owner.owner.components.Any(c => c is MonoBehaviour)) continue;
                Bounds b = owner.bounds;
                foreach (Collider other in colliders)
                {
                    // An overlap here only means that the owner's bounds contain the other
                    // collider's position, with no Rigidbody needed; Unity instead needs the
                    // colliders' volumes to meet and a Rigidbody on one of them before it sends
                    // trigger messages.
                    if (other.owner == owner.owner || other.destroyed || owner.destroyed || !b.Contains(other.transform.position)) continue;
                    now.Add((owner, other));
                    Notify(owner, touching.Contains((owner, other)) ? "OnTriggerStay" : "OnTriggerEnter", other);
                }
            }
            foreach ((Collider owner, Collider other) in touching)
                if (!now.Contains((owner, other)) && !owner.destroyed && !other.destroyed) Notify(owner, "OnTriggerExit", other);
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Notify(Collider owner, string message, Collider other)
        {
            foreach (MonoBehaviour m in owner.owner.components.OfType<MonoBehaviour>().ToArray())
                if (m.started && m.isActiveAndEnabled && !other.destroyed) Call(m, message, other);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add((owner, method, Time.time + delay, rate));

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == (object)owner && i.method == method);

        static void RunInvokes()
        {
            invokes.RemoveAll(i => i.owner.destroyed);
            foreach (var i in invokes.ToArray())
            {
                if (Time.time < i.due || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (i.rate > 0) invokes.Add((i.owner, i.method, i.due + i.rate, i.rate));
                if (i.owner.isActiveAndEnabled) Call(i.owner, i.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine, resumeAt = Time.time };
            if (Resume(c)) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => c.owner == (object)owner);

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (Time.time >= c.resumeAt && !Resume(c)) coroutines.Remove(c);
            }
        }

        static bool Resume(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e) { Debug.LogException(e); return false; }
            // Only WaitForSeconds delays the routine in this stub; any other yielded value, a
            // nested IEnumerator or Coroutine included, resumes it at the next frame, whereas
            // Unity waits for a yielded coroutine to finish.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
            return true;
        }

        /// <summary>Copies an object, its children, components and their serialized fields into the scene.</summary>
        internal static T Clone<T>(T original, Action<Transform> place) where T : Object
        {
            GameObject source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            Cloning = true;
            try { copy = CopyTree(source, map); }
            finally { Cloning = false; }
            copy.transform.SetParent(null, false);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            place?.Invoke(copy.transform);
            if (copy.activeSelf) AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rt) ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                lock (sync) roots.Remove(childCopy);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (f.FieldType.IsGenericType && !IsList(f.FieldType)) continue;
                object value = f.GetValue(from);
                if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                else if (value is Array a)
                {
                    var copy = Array.CreateInstance(f.FieldType.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    value = copy;
                }
                else if (value is IList list && IsList(f.FieldType))
                {
                    var copy = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (object item in list) copy.Add(Remap(item, map));
                    value = copy;
                }
                f.SetValue(to, value);
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            if (from is Renderer r) ((Renderer)to).enabled = r.enabled;
        }

        static object Remap(object item, Dictionary<Object, Object> map) => item is Object o && map.TryGetValue(o, out Object m) ? m : item;

        /// <summary>Unity's serializer leaves public list and array fields empty, not null.</summary>
        internal static void FillEmptyLists(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
                if (IsList(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, LeftControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    /// <summary>The host sets the keys, axes, mouse buttons and position for the coming frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        static readonly HashSet<int> clicked = new HashSet<int>(), buttonsHeld = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        /// <summary>
        /// A name that is not a KeyCode member gives false here, and names such as "left shift"
        /// never match, unlike Unity, which reads its own key names and throws ArgumentException
        /// for an unknown one.
        /// </summary>
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);
        public static bool GetMouseButtonDown(int button) => clicked.Contains(button);
        public static bool GetMouseButton(int button) => buttonsHeld.Contains(button) || clicked.Contains(button);
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out float v) ? v : 0f;

        /// <summary>Down for the next frame only.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);
        public static void HoldKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void ClickMouse(int button) => clicked.Add(button);
        public static void HoldMouseButton(int button, bool down) { if (down) buttonsHeld.Add(button); else buttonsHeld.Remove(button); }
        /// <summary>For the next frame only.</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void EndFrame() { pressed.Clear(); clicked.Clear(); axes.Clear(); }
        internal static void Clear() { EndFrame(); held.Clear(); buttonsHeld.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// A seed gives System.Random's sequence, not the sequence Unity's own generator yields for
        /// the same seed.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();

        /// <summary>Leaves out the upper bound; the bounds may come in either order.</summary>
        public static int Range(int min, int max) => min == max ? min : rng.Next(Math.Min(min, max), Math.Max(min, max));

        /// <summary>
        /// The result stays below max in this stub, because NextDouble is less than one, while
        /// Unity's float Range may return either bound.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message ?? "Null");
        /// <summary>
        /// Warnings and errors reach standard error as plain lines in this stub, without the
        /// separate log types Unity gives them.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception e) => Log(e);
    }

    public static class Application
    {
        /// <summary>
        /// The URL is only printed to standard output here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Public fields only, as Unity's JsonUtility; properties are left out.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Only public fields are written and read here, even ones marked NonSerialized, and
        /// private fields marked SerializeField are left out, unlike Unity's JsonUtility, which
        /// follows its serializer's rules on both.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) return;
                        foreach (var p in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList()) info.Properties.Remove(p);
                    }
                }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json)
        {
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
