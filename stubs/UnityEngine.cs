// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform), its coroutine and attribute types, and the engine services the scripts call (Time,
// Debug, Application, Input, PlayerPrefs, Random, SceneManager, audio, sprites, the 2D collider type): a plain
// replacement so the game's scripts run without Unity. The frame loop that drives them is EngineHost
// (UnityEngineHost.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        /// <summary>
        /// Neither reading nor setting name checks for destruction here, so both work on a
        /// destroyed object, where Unity throws MissingReferenceException.
        /// </summary>
        public virtual string name { get => objectName; set => objectName = value; }

        internal void Check()
        {
            if (destroyed)
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => EngineHost.Destroy(obj);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => EngineHost.DontDestroyOnLoad(target);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Instantiate(original, parent);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in EngineHost.SceneComponents(typeof(T))) return c as T;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly Transform tr;
        internal bool active = true, isAsset, dying;
        internal EngineHost.SceneData scene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            tr = new RectTransform { go = this };
            comps.Add(tr);
            if (register) EngineHost.Register(this);
        }

        public Transform transform { get { Check(); return tr; } }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentT == null || tr.parentT.go.activeInHierarchy);

        public void SetActive(bool value) { Check(); EngineHost.SetActive(this, value); }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) { Check(); return EngineHost.AddComponent(this, componentType); }

        public Component GetComponent(Type type)
        {
            Check();
            foreach (var c in comps) if (EngineHost.Is(c, type)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            Check();
            var list = new List<T>();
            foreach (var c in comps) if (EngineHost.Is(c, typeof(T))) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            Check();
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.Count > 0 ? list[0] : default;
        }

        void Collect<T>(List<T> into, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in comps) if (EngineHost.Is(c, typeof(T))) into.Add((T)(object)c);
            foreach (var k in tr.kids) k.go.Collect(into, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            Check();
            for (var t = tr; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy)
                    foreach (var c in t.go.comps) if (EngineHost.Is(c, typeof(T))) return (T)(object)c;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { Check(); return go; } }
        public Transform transform { get { Check(); return go.tr; } }
        public override string name { get => go?.name; set => go.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => EngineHost.SetEnabled(this, value); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopAllCoroutines(this);
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> kids = new List<Transform>();
        internal bool isRect;
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = Quaternion.Normalize(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * Quaternion.Normalize(value));
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Internal in this stub, whereas Unity's Transform.lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 right => rotation * Vector3.right;

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lr * Vector3.Scale(ls, p) + lp;
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        internal static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays) { Check(); EngineHost.SetParent(this, parent, worldPositionStays); }

        public Transform GetChild(int index) => kids[index];
        public int GetSiblingIndex() => parentT != null ? EngineHost.RefIndex(parentT.kids, this) : EngineHost.RefIndex(EngineHost.RootList(go), go);

        public void SetSiblingIndex(int index)
        {
            if (parentT != null) EngineHost.Move(parentT.kids, this, index);
            else EngineHost.Move(EngineHost.RootList(go), go, index);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal virtual void CopyFrom(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; isRect = s.isRect; }
    }

    // Every object's transform is one of these; GetComponent<RectTransform>() finds it only on objects that
    // asked for one (AddComponent<RectTransform>).
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This stub has no anchors, so anchoredPosition is just the local x and y, with z kept.
        /// Unity measures it from the anchor reference point instead.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            var r = (RectTransform)s;
            sizeDelta = r.sizeDelta;
            pivot = r.pivot;
        }
    }

    // ---- coroutines ----

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int frame;
        internal bool done;
        internal Coroutine() { }
    }

    // ---- attributes, enums, exceptions ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity's HeaderAttribute keeps it in its header
        /// field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// Unity's LogType also has Assert between Error and Warning, so Warning, Log and Exception
    /// here each sit one below Unity's numeric values.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }
    /// <summary>
    /// Only two keys, with the same numeric values they have in Unity's much longer KeyCode.
    /// </summary>
    public enum KeyCode { Alpha1 = 49, Alpha2 = 50 }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    // ---- engine services ----

    // All on the clock that EngineHost.Step advances, never the wall clock.
    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float time => (float)(EngineHost.inFixed ? EngineHost.fixedTime : EngineHost.time);
        public static float deltaTime => EngineHost.inFixed ? fixedDeltaTime : EngineHost.deltaTime;
        public static float realtimeSinceStartup => (float)EngineHost.time;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(text);
            Application.RaiseLog(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Only records the URL for the host to read and opens nothing, where Unity would open it.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.LastOpenedURL = url;
        /// <summary>
        /// Only sets the flag, and the frame loop keeps running, whereas Unity ends the player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;

        /// <summary>
        /// The stack trace argument is always empty here, where Unity passes the stack of the log
        /// call.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) => logMessageReceivedThreaded?.Invoke(text, "", type);
    }

    // No key is ever down.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// Seeds System.Random, so a given seed yields a different sequence from Unity's own
        /// generator.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }

    // Kept in the file EngineHost.PlayerPrefsPath (one "key<TAB>value" line each), read on first use and written
    // on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;

        static Dictionary<string, string> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, string>();
                if (File.Exists(EngineHost.PlayerPrefsPath))
                    foreach (var line in File.ReadAllLines(EngineHost.PlayerPrefsPath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) data[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return data;
            }
        }

        internal static void Unload() => data = null;

        static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data) sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            File.WriteAllText(EngineHost.PlayerPrefsPath, sb.ToString());
        }

        public static void SetString(string key, string value)
        {
            Data[key] = value ?? "";
            Save();
        }

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    // ---- assets and plain components ----

    public class Sprite : Object { }

    public class AudioClip : Object { }

    // Plays nothing; keeps the state the scripts read.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, since no clip ever finishes here as it would in Unity.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    // Only passed around by the scripts (the collider cards are checked against).
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName ?? "";
    }

    // LoadScene takes effect at the end of the current frame, as in the engine.
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { sceneName = EngineHost.ActiveSceneName };
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(sceneName);
    }
}
