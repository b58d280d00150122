// Stand-in for the Unity engine (UnityEngine): the object hierarchy, the script lifecycle,
// coroutines, time, input, saved preferences, resources and plain value types. Nothing is drawn;
// the host (the example program or a test) builds the scene and drives the frame loop through
// Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute {
        public Type[] Types;
        public RequireComponent(params Type[] types) { Types = types; }
    }

    public class Object {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        public static void Destroy(Object o) { Engine.Destroy(o); }
        /// <summary>
        /// Empty here, so Engine.Clear removes such an object with all the others, whereas Unity
        /// keeps it alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        /// <summary>
        /// The position and rotation are ignored: the copy keeps the original's local position and
        /// becomes a root, while Unity places it at the given position.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Engine.Copy(original, null); }
        /// <summary>
        /// worldPositionStays is ignored and the copied local position is kept under the new
        /// parent, which Unity does only when that flag is false.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return Engine.Copy(original, parent); }

        /// <summary>The live components of type T on objects active in the hierarchy.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            activeSelf = true;
            transform = new RectTransform { go = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public void SetActive(bool value) {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            Engine.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the components that [RequireComponent] names first; Awake and OnEnable run at once on an active object.</summary>
        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.Types)
                    if (GetComponent(t) == null) AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            Engine.FillSerializedFields(c);
            components.Add(c);
            if (activeInHierarchy) Engine.Activate(this, false);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(c => (c as Object)); }
        public T[] GetComponents<T>() { return components.OfType<T>().Where(c => (c as Object)).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> found) {
            if (!includeInactive && !g.activeInHierarchy) return;
            found.AddRange(g.GetComponents<T>());
            foreach (var child in g.transform.children.ToList()) Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here: changing it at run time calls no OnEnable or OnDisable, unlike
        /// Unity's enabled property; it is only read when messages go out.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int readyFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, onEnabled, started;

        /// <summary>Runs the routine at once up to its first yield, as Unity does; an inactive object can't start one.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.routines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopAllCoroutines() { Engine.StopRoutines(this); }
    }

    public class Transform : Component, IEnumerable {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// The world position here is just the local position, with parents ignored, whereas
        /// Unity's position is in world space.
        /// </summary>
        public Vector3 position { get { return localPosition; } set { localPosition = value; } }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        /// <summary>
        /// worldPositionStays is ignored and local values stay as they are; Unity, with that flag
        /// true, changes the local values so the world placement holds.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this); else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this); else Engine.roots.Add(gameObject);
            Engine.ActivityChanged(gameObject, was);
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        List<Transform> Siblings { get { return parentTransform != null ? parentTransform.children : Engine.roots.Select(g => g.transform).ToList(); } }
        public int GetSiblingIndex() { return Siblings.IndexOf(this); }
        public void SetSiblingIndex(int index) {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(index, this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform {
        public enum Edge { Left, Right, Top, Bottom }
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin, anchorMax = Vector2.one;
        /// <summary>
        /// Here this is the local position itself; in Unity it is measured from the anchors'
        /// reference point, so the two agree only in some anchor layouts.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = value; } }
        /// <summary>
        /// Always starts at (0, 0) with the size of sizeDelta; Unity's rect starts at minus pivot
        /// times size, such as (-50, -50) for a centred 100 by 100 rect, and stretched anchors add
        /// to its size.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
        /// <summary>
        /// The anchors are left alone, while Unity moves both anchors of that axis to the edge; the
        /// position is that of a centred pivot: Top, inset 10, size 40 gives y = -10 - 20 = -30.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) {
            if (edge == Edge.Top || edge == Edge.Bottom) {
                sizeDelta = new Vector2(sizeDelta.x, size);
                anchoredPosition = new Vector2(anchoredPosition.x, edge == Edge.Top ? -inset - size / 2 : inset + size / 2);
            } else {
                sizeDelta = new Vector2(size, sizeDelta.y);
                anchoredPosition = new Vector2(edge == Edge.Left ? inset + size / 2 : -inset - size / 2, anchoredPosition.y);
            }
        }
    }

    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitUntil { internal Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }
    public class AsyncOperation { public volatile bool isDone; }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e, LogType.Exception); }
        static void Write(object message, LogType type) {
            var text = (type == LogType.Log ? "" : type + ": ") + message;
            Console.Out.WriteLine(text);
            Console.Out.Flush();
            Application.RaiseLog(message + "", type);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        public static int targetFrameRate = -1;
        public static string productName = "Game";
        public static string companyName = "Company";
        /// <summary>
        /// A fixed value that the host may set, while Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stack trace passed on is always empty, while Unity passes one; for LogException the
        /// text is the exception's ToString.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) { if (logMessageReceived != null) logMessageReceived(text, "", type); }

        /// <summary>A folder in the user's data folder, under HOME, as the engine keeps it on Linux.</summary>
        public static string persistentDataPath {
            get {
                var path = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class SystemInfo {
        /// <summary>
        /// The machine's name here, not the hashed device identifier that Unity returns.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, F = 102, KeypadMinus = 269, KeypadPlus = 270 }

    /// <summary>Keys are set by the host; a key set down counts as pressed in the next frame.</summary>
    public static class Input {
        public static bool multiTouchEnabled = true;
        static Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        /// <summary>
        /// Down stores the next frame's number: SetKey during frame 5 stores 6, so GetKeyDown is
        /// true in frame 6 only, while GetKey is true at once; Unity reads both from each frame's
        /// input state.
        /// </summary>
        public static void SetKey(KeyCode key, bool down) {
            if (down) held[key] = Time.frameCount + 1; else held.Remove(key);
        }
        public static bool GetKey(KeyCode key) { return held.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { int frame; return held.TryGetValue(key, out frame) && frame == Time.frameCount; }
    }

    /// <summary>Kept in a JSON file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs {
        static string loadedFrom;
        static Dictionary<string, object> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }
        static Dictionary<string, object> Values {
            get {
                if (loadedFrom != File) {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
                }
                return values;
            }
        }
        /// <summary>
        /// Values come back from JSON as long or double and are converted, so GetInt on a key set
        /// by SetFloat rounds it, where Unity returns the default for a key of the other type.
        /// </summary>
        static T Get<T>(string key, T fallback) { object v; return Values.TryGetValue(key, out v) ? (T)Convert.ChangeType(v, typeof(T)) : fallback; }
        /// <summary>
        /// Each Set writes the whole file, while Unity keeps changes in memory until Save or
        /// quitting.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values)); }
    }

    public class TextAsset : Object {
        public string text { get; internal set; }
    }

    /// <summary>Reads the files shipped in the Resources folder beside the program.</summary>
    public static class Resources {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        static TextAsset Read(string file) { return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) }; }
        /// <summary>
        /// Every file is read as a TextAsset, whatever its extension, so a request for any other
        /// asset type gives null; of several files with that name, the first listed is taken.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path));
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : Read(file) as T;
        }
        public static T[] LoadAll<T>(string path) where T : Object {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(f => Read(f) as T).ToArray();
        }
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    /// <summary>
    /// With no fields, identity here is the default value, while Unity's identity is (0, 0, 0, 1);
    /// no rotation is kept anywhere.
    /// </summary>
    public struct Quaternion { public static Quaternion identity { get { return new Quaternion(); } } }
    public struct Rect {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }
    public class Sprite : Object { }

    public static class Mathf {
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Clamp(float v, float min, float max) { return Math.Min(Math.Max(v, min), max); }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static float Lerp(float a, float b, float t) { return LerpUnclamped(a, b, Clamp01(t)); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
    }

    public static class Random {
        static System.Random random = new System.Random();
        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public struct Keyframe {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Straight lines between its keys, flat before the first and after the last.</summary>
    public class AnimationCurve {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        /// <summary>
        /// Unity's curves follow the keys' tangents instead: with keys (0, 0) and (1, 1) built
        /// without tangents, Evaluate(0.25) gives 0.25 here but 0.15625 in Unity, whose zero
        /// tangents ease in and out.
        /// </summary>
        public float Evaluate(float time) {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.LerpUnclamped(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public class CanvasGroup : Component {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public static class Canvas {
        /// <summary>
        /// Empty here, as no layout is computed; Unity rebuilds the layout of every canvas at this
        /// call.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60;
        public float aspect = 16f / 9f;
    }

    public class Shader : Object {
        static List<Shader> loaded = new List<Shader>();
        /// <summary>A shader that exists in this run, so Find finds it.</summary>
        public Shader(string name) { this.name = name; loaded.Add(this); }
        public static Shader Find(string name) { return loaded.FirstOrDefault(s => s.name == name); }
    }

    public class Material : Object {
        Dictionary<string, float> properties = new Dictionary<string, float>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public float GetFloat(string property) { float v; return properties.TryGetValue(property, out v) ? v : 0; }
        public void CopyPropertiesFromMaterial(Material material) { properties = new Dictionary<string, float>(material.properties); }
    }

    public class AudioClip : Object {
        public float length { get; private set; }
        /// <summary>A blank clip of the given length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only logs; isPlaying stays true until Stop, while in Unity a clip that doesn't loop ends
        /// by itself and isPlaying turns false.
        /// </summary>
        public void Play() {
            isPlaying = true;
            Debug.Log("AudioSource " + name + " plays " + (clip ? clip.name : "nothing") + " at volume " + volume + ", pitch " + pitch);
        }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>The host's side of the engine: it runs frames, sends the application's messages and clears the scene.</summary>
    public static class Engine {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static List<Object> destroyQueue = new List<Object>();
        static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double lastFrame;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> AllObjects() {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0) {
                var g = stack.Pop();
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i].gameObject);
            }
        }

        static List<MonoBehaviour> ActiveScripts() {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Every live object, parents before children, in sibling order.</summary>
        public static List<GameObject> Objects() { return AllObjects().ToList(); }

        static MethodInfo Method(Type type, string name) {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a script's message; an exception is logged and the game goes on.</summary>
        internal static void Call(MonoBehaviour b, string message, params object[] args) {
            var m = Method(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Awake, then OnEnable, for each script of an object that is now active, then its children.</summary>
        internal static void Activate(GameObject g, bool children = true) {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) {
                if (!g.activeInHierarchy) return;
                if (!b) continue;
                if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                if (b.enabled && !b.onEnabled && b && g.activeInHierarchy) { b.onEnabled = true; Call(b, "OnEnable"); }
            }
            if (children)
                foreach (var child in g.transform.children.ToList())
                    if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        static void Deactivate(GameObject g) {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) {
                StopRoutines(b);
                if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
            }
            foreach (var child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ActivityChanged(GameObject g, bool wasActive) {
            if (g.activeInHierarchy == wasActive) return;
            if (wasActive) Deactivate(g); else Activate(g);
        }

        internal static void StopRoutines(MonoBehaviour b) {
            foreach (var c in routines) if (c.owner == (object)b) c.done = true;
        }

        /// <summary>Runs a coroutine until it yields something to wait for; a yielded IEnumerator runs nested.</summary>
        internal static void Step(Coroutine c) {
            while (!c.done) {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = top.Current;
                c.readyFrame = Time.frameCount + 1;
                if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c) {
            if (Time.frameCount < c.readyFrame) return false;
            if (c.wait is WaitForSeconds) return Time.time >= c.resumeAt;
            if (c.wait is WaitUntil u) return u.predicate();
            if (c.wait is AsyncOperation o) return o.isDone;
            if (c.wait is Coroutine other) return other.done;
            return true;
        }

        /// <summary>One frame: the clock, Start for new scripts, Update, the coroutines, then the objects destroyed in it.</summary>
        public static void Frame() {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)Math.Min(now - lastFrame, 0.333);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            var live = ActiveScripts();
            foreach (var b in live)
                if (b && b.awoken && b.enabled && !b.started && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
            foreach (var b in live)
                if (b && b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
            foreach (var c in routines.ToList())
                if (!c.done && Ready(c)) Step(c);
            routines.RemoveAll(c => c.done);
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>Runs frames paced by Application.targetFrameRate for the given seconds.</summary>
        public static void Run(float seconds) {
            var end = clock.Elapsed.TotalSeconds + seconds;
            do {
                Frame();
                var frame = Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate : 1.0 / 60;
                var sleep = lastFrame + frame - clock.Elapsed.TotalSeconds;
                if (sleep > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(sleep));
            } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Sends a message, such as OnApplicationPause or OnApplicationQuit, to every active script.</summary>
        public static void SendMessage(string message, params object[] args) {
            foreach (var b in ActiveScripts())
                if (b.enabled) Call(b, message, args);
        }

        /// <summary>Removes every object at once, as loading an empty scene would.</summary>
        public static void Clear() {
            foreach (var g in roots.ToList()) DestroyNow(g);
            routines.Clear();
            destroyQueue.Clear();
        }

        internal static void Destroy(Object o) { if (o) destroyQueue.Add(o); }

        /// <summary>
        /// No OnDestroy is called for a component, an object or its children, while Unity calls it
        /// on each script it destroys; only OnDisable runs, and only for scripts that were enabled
        /// and active.
        /// </summary>
        static void DestroyNow(Object o) {
            if (!o) return;
            var g = o as GameObject;
            if (g == null) {
                var c = (Component)o;
                if (c is MonoBehaviour b) { StopRoutines(b); if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); } }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            if (g.activeInHierarchy) Deactivate(g);
            if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
            foreach (var x in new[] { g }.Concat(g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))) {
                x.destroyed = true;
                foreach (var c in x.components) c.destroyed = true;
            }
        }

        static bool Serialized(FieldInfo f) {
            return !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static IEnumerable<FieldInfo> Fields(Type type) {
            for (var t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    yield return f;
        }

        /// <summary>As the editor leaves them: serialized arrays, lists, strings and curves of a script are never null.</summary>
        internal static void FillSerializedFields(Component c) {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (var f in Fields(c.GetType()).Where(f => Serialized(f) && f.GetValue(c) == null)) {
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType == typeof(AnimationCurve) || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>
        /// Copies the whole hierarchy of an object with its components. Serialized fields are copied, and references
        /// to objects inside the original point into the copy; other fields keep their initial values.
        /// </summary>
        internal static T Copy<T>(T original, Transform parent) where T : Object {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>();
            var copy = CopyObjects(source, map);
            foreach (var pair in map.ToList()) {
                if (!(pair.Key is Component from)) continue;
                foreach (var f in Fields(from.GetType())) {
                    bool engineType = f.DeclaringType.Assembly == typeof(Engine).Assembly;
                    // Engine-defined UnityEvent fields are skipped, so a copied Button has none of
                    // the original's listeners, not even those added with AddPersistentListener,
                    // which Unity copies as serialized calls.
                    if (engineType ? typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) || f.DeclaringType == typeof(Transform) && f.FieldType != typeof(Vector3) : !Serialized(f)) continue;
                    f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
                }
            }
            copy.transform.SetParent(parent);
            foreach (var pair in map.Where(p => p.Key is GameObject)) ((GameObject)pair.Value).activeSelf = ((GameObject)pair.Key).activeSelf;
            if (copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? (T)(object)copy : (T)map[original];
        }

        static GameObject CopyObjects(GameObject source, Dictionary<object, object> map) {
            var g = new GameObject(source.name) { activeSelf = false };
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components.Where(c => !(c is Transform))) {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.go = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children) CopyObjects(child.gameObject, map).transform.SetParent(g.transform);
            return g;
        }

        static object CopyValue(object value, Dictionary<object, object> map) {
            if (value == null) return null;
            object mapped;
            if (value is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
            if (value is Array a) {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                var n = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) n.Add(CopyValue(item, map));
                return n;
            }
            return value;
        }
    }
}
