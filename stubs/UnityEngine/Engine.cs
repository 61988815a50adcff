// Stand-in for UnityEngine (Unity engine): the player loop (Engine hooks), lifecycle messages,
// coroutines, Destroy/Instantiate, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 30f;
        public static event Action FrameUpdate;
        public static List<Exception> Errors = new List<Exception>();
        public static Action<string> LogHandler = s => Console.Error.WriteLine(s);
        public static string ResourcesPath = Setting("GAME_RESOURCES", "Resources");
        public static string StreamingAssetsPath = Setting("GAME_STREAMING_ASSETS", "StreamingAssets");
        public static string PersistentDataPath = Setting("GAME_DATA", "PersistentData");

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, double due)> delayed = new List<(Object, double)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static double time;
        internal static int frameCount;

        static string Setting(string env, string dir)
        {
            string v = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(v) ? Path.Combine(AppContext.BaseDirectory, dir) : v;
        }

        public static void Step()
        {
            frameCount++;
            time += FrameTime;
            var starts = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (var b in starts)
            {
                b.lcQueued = false;
                if (b.destroyed || b.lcStarted || !b.lcOn) continue;
                b.lcStarted = true;
                if (Call(b, "Start") is IEnumerator e) StartCo(b, e, "Start");
            }
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.lcOn && b.lcStarted) Call(b, "Update");
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
                else if (Ready(co)) Advance(co);
            }
            if (FrameUpdate != null)
                foreach (Action a in FrameUpdate.GetInvocationList()) Guard(a);
            for (int i = 0; i < delayed.Count; i++)
                if (time >= delayed[i].due - 1e-6) { destroyQueue.Add(delayed[i].obj); delayed.RemoveAt(i--); }
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < n; i++) Step();
        }

        // ---- the pointer: one finger or the mouse, in world units (the stand-in's screen) ----
        static GameObject pressed;
        static bool dragged;
        internal static Vector3 pointer;
        internal static int downFrame = -1, upFrame = -1;

        /// <summary>Pointer down, up and click on go, as a tap gives them.</summary>
        public static void Click(GameObject go)
        {
            Press(go);
            Release();
        }

        /// <summary>The pointer goes down on go and stays down; Input reports it in the next frame.</summary>
        public static void Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            pressed = go;
            dragged = false;
            pointer = go.transform.position;
            downFrame = frameCount + 1;
            Send<IPointerDownHandler>(h => h.OnPointerDown);
        }

        /// <summary>The held pointer moves by delta; the scroll view it is on scrolls with it.</summary>
        public static void Drag(Vector3 delta)
        {
            if (pressed == null) return;
            pointer += delta;
            dragged = true;
            for (var t = pressed.transform; t is not null; t = t._parent)
                if (t.go.GetComponent<UI.ScrollRect>() is UI.ScrollRect s) { s.Drag(delta); return; }
        }

        /// <summary>The pointer comes up; a press that did not drag is a click.</summary>
        public static void Release()
        {
            if (pressed == null) return;
            upFrame = frameCount + 1;
            Send<IPointerUpHandler>(h => h.OnPointerUp);
            if (!dragged) Send<IPointerClickHandler>(h => h.OnPointerClick);
            pressed = null;
        }

        /// <summary>Hands the pointer event to the nearest handlers of its kind, from the pressed object up.</summary>
        static void Send<T>(Func<T, Action<PointerEventData>> handler)
        {
            if (!pressed.activeInHierarchy) return;
            var data = new PointerEventData { position = pointer };
            for (var t = pressed.transform; t is not null; t = t._parent)
            {
                var handlers = t.go.comps.FindAll(c => c is T);
                if (handlers.Count == 0) continue;
                foreach (var c in handlers)
                    if (!c.destroyed && c.go.activeInHierarchy && (c is not Behaviour b || b.enabled)) Guard(() => handler((T)(object)c)(data));
                return;
            }
        }

        public static void Reset()
        {
            foreach (var g in roots.ToArray()) DestroyNow(g);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingStart.Clear();
            delayed.Clear();
            destroyQueue.Clear();
            Resources.cache.Clear();
            time = 0;
            frameCount = 0;
            pressed = null;
            downFrame = upFrame = -1;
            Errors.Clear();
        }

        // ---- errors ----
        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Debug.Log(e.ToString());
        }
        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }

        // ---- lifecycle ----
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }
        internal static object Call(MonoBehaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, null); } catch (Exception e) { Report(e); return null; }
        }

        internal static Component CreateRaw(GameObject go, Type type)
        {
            var prev = Component.constructing;
            Component.constructing = go;
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
            finally { Component.constructing = prev; }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed || b.go is null) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.lcAwoken)
            {
                b.lcAwoken = true;
                Call(b, "Awake");
                if (b.destroyed) return;
                active = b.go.activeInHierarchy;
            }
            bool on = active && b._enabled && b.lcAwoken;
            if (on && !b.lcOn)
            {
                b.lcOn = true;
                if (!b.lcStarted && !b.lcQueued) { b.lcQueued = true; pendingStart.Add(b); }
                Call(b, "OnEnable");
            }
            else if (!on && b.lcOn)
            {
                b.lcOn = false;
                Call(b, "OnDisable");
            }
            if (!active) StopCoroutinesOf(b);
        }
        internal static void RefreshTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var ch in g.transform.children.ToArray()) RefreshTree(ch.go);
        }

        // ---- coroutines ----
        internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || owner.go is null || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; Report(e); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator sub) { co.stack.Push(sub); continue; }
                co.wait = y;
                co.frame = frameCount;
                if (y is WaitForSeconds w) co.wake = time + w.seconds;
                return;
            }
        }
        static bool Ready(Coroutine co)
        {
            if (frameCount <= co.frame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return time >= co.wake - 1e-6;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
        internal static void StopCoroutinesOf(MonoBehaviour b)
        {
            foreach (var c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true;
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            if (t > 0) delayed.Add((o, time + t)); else destroyQueue.Add(o);
        }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.lcOn) { mb.lcOn = false; Call(mb, "OnDisable"); }
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.lcAwoken && !mb.destroyed) Call(mb, "OnDestroy");
                g.transform.Detach();
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.comps) { c.destroyed = true; if (c is MonoBehaviour mb) StopCoroutinesOf(mb); }
                }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c.go is not null && c.go.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.lcOn) { mb.lcOn = false; Call(mb, "OnDisable"); }
                    if (mb.lcAwoken) Call(mb, "OnDestroy");
                    StopCoroutinesOf(mb);
                }
                c.go?.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var ch in g.transform.children) Collect(ch.go, all);
        }

        // ---- instantiate ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent is not null && parent.destroyed) parent = null;
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                var copy = original is Material m ? new Material(m) : original.ShallowCopy();
                copy.destroyed = false;
                copy._name = original._name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CopyNode(src, map, pairs);
            root._name = src._name + "(Clone)";
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            var tr = root.transform;
            tr.Attach(parent);
            if (parent is null) { tr.position = src.transform.position; tr.eulerAngles = src.transform.eulerAngles; }
            foreach (var (_, b) in pairs) if (b is MonoBehaviour mb) behaviours.Add(mb);
            if (root.activeInHierarchy) RefreshTree(root);
            return map[original];
        }
        static GameObject CopyNode(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src._name, false, false) { _activeSelf = src._activeSelf };
            map[src] = dst;
            RectTransform st = (RectTransform)src.transform, dt = (RectTransform)dst.transform;
            map[st] = dt;
            dt.lpos = st.lpos; dt.leuler = st.leuler; dt.lscale = st.lscale;
            dt.sizeDelta = st.sizeDelta; dt.pivot = st.pivot;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = CreateRaw(dst, c.GetType());
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                dst.comps.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.transform.children)
            {
                if (ch.destroyed) continue;
                var cc = CopyNode(ch.go, map, pairs);
                cc.transform._parent = dt;
                dt.children.Add(cc.transform);
            }
            return dst;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var l)) return l;
            l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = l;
        }
        static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
        {
            // Every instance field declared below Component is copied, private and non-serialized
            // ones too, and a reference that is not an Object, array or List<T> stays shared with
            // the original. Unity instead copies only serialized fields and gives nested
            // serializable objects copies of their own.
            foreach (var f in Fields(a.GetType())) f.SetValue(b, CopyValue(f.GetValue(a), map));
        }
        static object Remap(object v, Dictionary<Object, Object> map) =>
            v is Object o && map.TryGetValue(o, out var m) ? m : v;
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object _: return Remap(v, map);
                // The clone gets a new, empty event of the same type. Unity instead keeps the
                // persistent listeners set up in the Inspector.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array arr:
                    var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++) na.SetValue(Remap(arr.GetValue(i), map), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(Remap(x, map));
                    return nl;
                default: return v;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double wake;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>
        /// This is always the fixed step Engine.FrameTime, however much real time has passed. Unity
        /// instead measures each frame and scales it by Time.timeScale.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Debug
    {
        static void Out(object message) => Engine.LogHandler?.Invoke(message?.ToString() ?? "Null");
        public static void Log(object message) => Out(message);
        /// <summary>
        /// The message goes to the same handler as Log, with no error level or stack trace. Unity
        /// instead logs it as an error.
        /// </summary>
        public static void LogError(object message) => Out(message);
    }
}
