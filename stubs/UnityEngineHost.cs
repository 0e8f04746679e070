// Stand-in for the Unity engine's player loop: the host (example program, tests) registers scene builders and
// prefabs and steps frames on its own clock; EngineHost calls the scripts' messages, coroutines, Invoke timers,
// UniRx timers, scene loads and what other threads post to the main thread's synchronization context in the order
// the engine does. A plain replacement so the game runs without Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class SceneData { internal string name; }

        internal sealed class Timer : IDisposable
        {
            internal double due, period;
            internal int frame;
            internal long count;
            internal Action<long> tick;
            internal bool dead;
            public void Dispose() => dead = true;
        }

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
            internal int frame;
            internal bool dead;
        }

        // The engine's synchronization context of the main thread (the one that steps the frames): what is posted to
        // it, e.g. the completion of SmtpClient.SendAsync, runs in the frame loop after the coroutines of Update.
        sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
        }

        const double Eps = 1e-5;
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> roots = new List<GameObject>(), assets = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static SceneData activeScene, keptScene = new SceneData { name = "DontDestroyOnLoad" };
        static MainThreadContext context = new MainThreadContext();
        static string pendingScene;
        static bool building;
        internal static bool inFixed;
        internal static double time, fixedTime;
        internal static float deltaTime;

        /// <summary>The last exception thrown by a script message, coroutine, Invoke or timer (logged; the frame goes on).</summary>
        public static Exception LastException;
        /// <summary>The last URL given to Application.OpenURL.</summary>
        public static string LastOpenedURL;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        public static int Frame { get; private set; }

        static string prefsPath = "playerprefs.txt";
        public static string PlayerPrefsPath { get => prefsPath; set { prefsPath = value; PlayerPrefs.Unload(); } }

        // ---------------- host API ----------------

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name, false) { isAsset = true };
            assets.Add(g);
            return g;
        }

        public static void LoadScene(string name)
        {
            if (scenes.ContainsKey(name)) Load(name);
            else NoScene(name);
        }

        public static void Step(float dt = 0.02f)
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            Frame++;
            deltaTime = dt;
            time += dt;
            RunStarts();
            // No Time.maximumDeltaTime limit applies, so one large dt runs every fixed step it
            // covers, while Unity caps that catch-up per frame.
            while (fixedTime + Time.fixedDeltaTime <= time + Eps)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixed = true;
                // Only coroutines waiting on WaitForFixedUpdate run in each fixed step; no
                // FixedUpdate message is sent, unlike Unity.
                try { Resume(true); } finally { inFixed = false; }
            }
            // Update is the only per-frame message sent, so LateUpdate, which Unity calls after
            // Update, is never called here.
            Send("Update");
            Resume(false);
            RunPosted();
            RunInvokes();
            RunTimers();
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                Load(s);
            }
        }

        /// <summary>Steps until done() or maxSeconds of clock time have passed from the call; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 0.02f)
        {
            double end = time + maxSeconds;
            while (!done() && time < end - Eps) Step(dt);
            return done();
        }

        public static void RunFor(float seconds, float dt = 0.02f)
        {
            double end = time + seconds;
            while (time < end - Eps) Step(dt);
        }

        public static void Reset()
        {
            building = inFixed = false;
            pendingScene = null;
            for (int i = 0; i < 3 && roots.Count + assets.Count > 0; i++)
            {
                foreach (var r in roots.ToArray()) DestroyNow(r);
                foreach (var a in assets.ToArray()) DestroyNow(a);
            }
            roots.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear(); timers.Clear();
            pendingDestroy.Clear(); pendingStart.Clear(); scenes.Clear();
            time = fixedTime = 0;
            deltaTime = 0;
            Frame = 0;
            activeScene = null;
            keptScene = new SceneData { name = "DontDestroyOnLoad" };
            context = new MainThreadContext();
            LastException = null;
            LastOpenedURL = null;
            QuitRequested = false;
            global::Initiate.fading = false;
            PlayerPrefs.Unload();
        }

        // ---------------- scenes ----------------

        internal static string ActiveSceneName => activeScene?.name ?? "";
        static SceneData Active() => activeScene ?? (activeScene = new SceneData { name = "" });
        static void NoScene(string name) => Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with EngineHost.RegisterScene.");

        internal static void RequestLoad(string name)
        {
            if (scenes.ContainsKey(name)) pendingScene = name;
            else NoScene(name);
        }

        // Destroys every object not kept with DontDestroyOnLoad, builds the new scene without messages (like the
        // engine reading a scene file), then gives each active object Awake and OnEnable; Start comes with the next
        // frame.
        static void Load(string name)
        {
            foreach (var r in roots.ToArray()) if (r.scene != keptScene) DestroyNow(r);
            activeScene = new SceneData { name = name };
            building = true;
            try { scenes[name](); }
            catch (Exception e) { Report(e); }
            finally { building = false; }
            var all = new List<GameObject>();
            foreach (var r in roots.ToArray()) if (r.scene == activeScene) Subtree(r, all);
            foreach (var g in all)
                if (Live(g) && g.activeInHierarchy)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Wake(mb);
        }

        internal static void Register(GameObject g)
        {
            g.scene = Active();
            roots.Add(g);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g is null || g.isAsset) return;
            if (g.tr.parentT != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SetScene(g, keptScene, false);
        }

        static void SetScene(GameObject g, SceneData scene, bool asset)
        {
            g.scene = scene;
            g.isAsset = asset;
            foreach (var k in g.tr.kids) SetScene(k.go, scene, asset);
        }

        internal static List<GameObject> RootList(GameObject g) => g.isAsset ? assets : roots;

        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var k in g.tr.kids) Subtree(k.go, into);
        }

        internal static IEnumerable<Component> SceneComponents(Type type)
        {
            var all = new List<GameObject>();
            foreach (var r in roots) Subtree(r, all);
            foreach (var g in all)
                if (g.activeInHierarchy)
                    foreach (var c in g.comps) if (Is(c, type)) yield return c;
        }

        // ---------------- lifecycle ----------------

        static bool Live(GameObject g) => !building && !g.isAsset && !g.destroyed;

        internal static bool Is(Component c, Type type) =>
            c is Transform t && !t.isRect ? type.IsAssignableFrom(typeof(Transform)) : type.IsInstanceOfType(c);

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) g.tr.isRect = true;
                return g.tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour mb && Live(g) && g.activeInHierarchy) Wake(mb);
            return c;
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active == value) return;
            bool was = g.activeInHierarchy;
            g.active = value;
            Changed(g, was);
        }

        static void Changed(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (wasActive == now || !Live(g)) return;
            if (now) Activate(g);
            else Deactivate(g);
        }

        static void Activate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Wake(mb);
            foreach (var k in g.tr.kids.ToArray())
                if (k.go.active && g.activeInHierarchy) Activate(k.go);
        }

        // Awake once, on first activation; then OnEnable if the behaviour is enabled.
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.onEnabled = true;
            if (!mb.started) pendingStart.Add(mb);
            Call(mb, "OnEnable");
        }

        // A deactivated object loses its coroutines and gets OnDisable.
        static void Deactivate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                }
            foreach (var k in g.tr.kids.ToArray())
                if (k.go.active) Deactivate(k.go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            if (!(b is MonoBehaviour mb) || b.go == null || !Live(b.go) || !mb.awoken || !b.go.activeInHierarchy) return;
            if (value && !mb.onEnabled) Enable(mb);
            else if (!value && mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(t.parentT, parent)) return;
            for (var a = parent; a != null; a = a.parentT)
                if (ReferenceEquals(a, t))
                {
                    Debug.LogError("Cannot make a transform the child of itself or of one of its children.");
                    return;
                }
            var g = t.go;
            bool was = g.activeInHierarchy;
            Vector3 wp = t.position, ws = t.lossyScale;
            Quaternion wr = t.rotation;
            if (t.parentT != null) RemoveRef(t.parentT.kids, t);
            else RemoveRef(RootList(g), g);
            t.parentT = parent;
            if (parent != null)
            {
                parent.kids.Add(t);
                SetScene(g, parent.go.scene, parent.go.isAsset);
            }
            else RootList(g).Add(g);
            if (worldPositionStays)
            {
                t.position = wp;
                t.rotation = wr;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                t.localScale = new Vector3(Transform.Div(ws.x, ps.x), Transform.Div(ws.y, ps.y), Transform.Div(ws.z, ps.z));
            }
            Changed(g, was);
        }

        // As in the engine, the object goes at the end of the frame (the next one, when called between frames);
        // until then it is still there.
        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (RefIndex(pendingDestroy, o) < 0) pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                DestroyTree(g);
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    CancelInvoke(mb, null);
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb.awoken && !c.go.isAsset) Call(mb, "OnDestroy");
                }
                RemoveRef(c.go.comps, c);
            }
            o.destroyed = true;
        }

        // OnDisable for the active part of the hierarchy, OnDestroy for every behaviour that had its Awake.
        static void DestroyTree(GameObject g)
        {
            if (g.dying) return;
            g.dying = true;
            if (Live(g) && g.activeInHierarchy) Deactivate(g);
            var all = new List<GameObject>();
            Subtree(g, all);
            foreach (var x in all)
                foreach (var c in x.comps.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !x.isAsset && !mb.destroyed) Call(mb, "OnDestroy");
            if (g.tr.parentT != null) RemoveRef(g.tr.parentT.kids, g.tr);
            else RemoveRef(RootList(g), g);
            foreach (var x in all)
            {
                x.destroyed = true;
                foreach (var c in x.comps)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                        CancelInvoke(mb, null);
                    }
                }
            }
        }

        // ---------------- Instantiate ----------------

        // Clones the hierarchy with every component. Fields are copied as the engine serializes them (public or
        // [SerializeField], of serializable types; lists and [Serializable] classes copied deep); references to objects
        // of the original hierarchy, including listeners of UnityEvents, are pointed at their copies.
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            // Assets such as a Sprite or AudioClip cannot be cloned here, though Unity's
            // Instantiate accepts any Object.
            if (src is null) throw new ArgumentException("Only GameObjects and components can be instantiated.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var g = CloneTree(src, map);
            g.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map, 0);
            var t = g.tr;
            if (parent != null)
            {
                t.parentT = parent;
                parent.kids.Add(t);
                SetScene(g, parent.go.scene, parent.go.isAsset);
            }
            else
            {
                SetScene(g, Active(), false);
                roots.Add(g);
            }
            if (Live(g) && g.activeInHierarchy) Activate(g);
            return original is GameObject ? g : (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name, false) { active = s.active };
            map[s] = g;
            map[s.tr] = g.tr;
            g.tr.CopyFrom(s.tr);
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (var k in s.tr.kids)
            {
                var kg = CloneTree(k.go, map);
                kg.tr.parentT = g.tr;
                g.tr.kids.Add(kg.tr);
            }
            return g;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (var k = type; k != null && k != typeof(Component) && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType))
                        f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Plain(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Plain(t.GetGenericArguments()[0]);
            return Plain(t);
        }

        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(Events.UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)
                || (t.Namespace ?? "").StartsWith("System"))
                return false;
            return t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Events.UnityEventBase e) return e.Clone(map);
            var t = v.GetType();
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (v is IList l && t.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in l) r.Add(CloneValue(x, map, depth));
                return r;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine" || depth >= 7) return v;
            var copy = t.IsValueType || t.GetConstructor(AnyInstance, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }

        // ---------------- messages ----------------

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var k = type; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethod(name, AnyInstance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        static object Call(MonoBehaviour mb, string name)
        {
            var m = Message(mb.GetType(), name);
            return m == null ? null : Run(m, mb, null);
        }

        static object Run(MethodInfo m, MonoBehaviour mb, object[] args)
        {
            try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Report(Exception e)
        {
            LastException = e;
            Debug.LogException(e);
        }

        // Start, before the first Update, for each behaviour enabled since the last frame (an IEnumerator Start runs
        // as a coroutine).
        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                    if (!mb.started && mb.onEnabled && !mb.destroyed && !mb.go.isAsset)
                    {
                        mb.started = true;
                        if (Call(mb, "Start") is IEnumerator routine && mb.go.activeInHierarchy) StartCoroutine(mb, routine);
                    }
            }
        }

        static void Send(string name)
        {
            var list = new List<MonoBehaviour>();
            foreach (var r in roots.ToArray()) Gather(r, name, list);
            foreach (var mb in list)
                if (mb.onEnabled && mb.started && !mb.destroyed) Call(mb, name);
        }

        static void Gather(GameObject g, string name, List<MonoBehaviour> into)
        {
            if (!g.active) return;
            foreach (var c in g.comps)
                if (c is MonoBehaviour mb && Message(mb.GetType(), name) != null) into.Add(mb);
            foreach (var k in g.tr.kids) Gather(k.go, name, into);
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            mb.Check();
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.go.isAsset || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.go.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine to its next wait; a yielded IEnumerator runs nested, and the outer one goes on when it
        // ends. A coroutine waiting on this one (yield return StartCoroutine(...)) goes on as soon as this one ends.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Finish(co);
                    Report(ex);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    Finish(co);
                    foreach (var waiting in coroutines.ToArray())
                        if (ReferenceEquals(waiting.wait, co) && !waiting.done) Advance(waiting);
                    return;
                }
                object y = e.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.frame = Frame;
                if (y is WaitForSeconds w) co.resumeAt = (inFixed ? fixedTime : time) + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // WaitForFixedUpdate resumes in the fixed step; anything else after Update of a later frame (WaitForSeconds
        // once its time has come, a yielded Coroutine once it has finished).
        static void Resume(bool fixedStep)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || fixedStep != co.wait is WaitForFixedUpdate) continue;
                if (!fixedStep && (co.frame >= Frame || co.wait is WaitForSeconds && time < co.resumeAt - Eps || co.wait is Coroutine c && !c.done)) continue;
                Advance(co);
            }
        }

        // What was posted before this point of the frame; what those callbacks post waits for the next one.
        static void RunPosted()
        {
            for (int n = context.posted.Count; n > 0 && context.posted.TryDequeue(out var p); n--)
            {
                try { p.Item1(p.Item2); }
                catch (Exception e) { Report(e); }
            }
        }

        internal static void StopCoroutine(MonoBehaviour mb, object routine)
        {
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb) && (ReferenceEquals(co, routine) || ReferenceEquals(co.routine, routine))) Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb)) Finish(co);
        }

        // ---------------- Invoke and timers ----------------

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            mb.Check();
            invokes.Add(new Invocation { owner = mb, method = method, at = time + Math.Max(0, delay), frame = Frame });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (var i in invokes)
                if (ReferenceEquals(i.owner, mb) && (method == null || i.method == method)) i.dead = true;
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead || i.frame >= Frame || time < i.at - Eps) continue;
                i.dead = true;
                if (i.owner.destroyed) continue;
                var m = Message(i.owner.GetType(), i.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Run(m, i.owner, null);
            }
            invokes.RemoveAll(i => i.dead);
        }

        // The main-thread timers of UniRx: due after the given seconds of clock time, then every period (a negative
        // period fires once).
        internal static IDisposable AddTimer(double due, double period, Action<long> tick)
        {
            var t = new Timer { due = time + Math.Max(0, due), period = period, tick = tick, frame = Frame };
            timers.Add(t);
            return t;
        }

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.dead || t.frame >= Frame || time < t.due - Eps) continue;
                if (t.period < 0) t.dead = true;
                else t.due += Math.Max(t.period, 1e-3);
                try { t.tick(t.count++); }
                catch (Exception e)
                {
                    t.dead = true;
                    Report(e);
                }
            }
            timers.RemoveAll(t => t.dead);
        }

        // ---------------- list helpers (by reference: destroyed objects compare equal to each other) ----------------

        internal static int RefIndex<T>(List<T> list, T item)
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        static void RemoveRef<T>(List<T> list, T item)
        {
            int i = RefIndex(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        internal static void Move<T>(List<T> list, T item, int index)
        {
            int i = RefIndex(list, item);
            if (i < 0) return;
            list.RemoveAt(i);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }
    }
}
