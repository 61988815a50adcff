// Stand-in for UnityEngine (Unity engine): Object, GameObject, components, Transform/RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.go is not null ? c.go._name : _name;
            set { if (this is Component c && c.go is not null) c.go._name = value; else _name = value; }
        }
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => base.GetHashCode();
        public override bool Equals(object other) => other is null ? destroyed : other is Object o && this == o;

        // Unity's "destroyed equals null".
        static bool Gone(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0);
        public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly bool isAsset;
        readonly RectTransform tr;
        internal bool _activeSelf = true;

        public GameObject() : this("New Game Object", false, true) { }
        public GameObject(string name) : this(name, false, true) { }
        internal GameObject(string name, bool asset, bool register)
        {
            _name = name;
            isAsset = asset;
            // Every object here gets a RectTransform, where Unity gives plain objects a Transform.
            tr = (RectTransform)Engine.CreateRaw(this, typeof(RectTransform));
            comps.Add(tr);
            if (register && !asset) Engine.roots.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && !isAsset && _activeSelf && (tr._parent is null || tr._parent.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (destroyed || _activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent: not a component type: " + type);
            // Asking for Transform or RectTransform returns the existing transform instead of
            // adding one.
            if (type.IsAssignableFrom(typeof(RectTransform))) return tr;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = Engine.CreateRaw(this, type);
            comps.Add(c);
            if (c is MonoBehaviour mb && !isAsset)
            {
                Engine.behaviours.Add(mb);
                Engine.Refresh(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(tr, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, List<T> l, bool inactive)
        {
            if (!inactive && !t.go.activeInHierarchy) return;
            foreach (var c in t.go.comps) if (c is T x && !c.destroyed) l.Add(x);
            foreach (var ch in t.children) Collect(ch, l, inactive);
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        internal GameObject go;
        public Component() { go = constructing; }

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Engine.Refresh(mb);
            }
        }
        public bool isActiveAndEnabled => _enabled && go is not null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool lcAwoken, lcOn, lcStarted, lcQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            for (var t = GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return Engine.StartCo(this, (IEnumerator)m.Invoke(this, null), methodName);
            }
            Debug.LogError($"Coroutine '{methodName}' couldn't be started: no such method on {GetType().Name}");
            return null;
        }
        public void StopAllCoroutines() => Engine.StopCoroutinesOf(this);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos, leuler, lscale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.destroyed) p = null;
            if (destroyed || ReferenceEquals(p, _parent)) return;
            if (p is not null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            Vector3 wpos = position, weuler = eulerAngles;
            bool was = go.activeInHierarchy;
            Detach();
            Attach(p);
            if (worldPositionStays) { position = wpos; eulerAngles = weuler; }
            if (was != go.activeInHierarchy) Engine.RefreshTree(go);
        }
        internal void Detach()
        {
            if (_parent is not null) _parent.children.Remove(this);
            else Engine.roots.Remove(go);
            _parent = null;
        }
        internal void Attach(Transform p)
        {
            _parent = p;
            if (p is not null) p.children.Add(this);
            else if (!go.isAsset) Engine.roots.Add(go);
        }
        List<Transform> Siblings() => _parent?.children;

        // World position: the parent's, plus the local position in the parent's world scale.
        public Vector3 position
        {
            // Parent rotation is ignored: the position is only the parent's position plus its
            // scale times the local position.
            get => _parent is null ? lpos : _parent.position + Scale(_parent.lossyScale, lpos);
            set
            {
                if (_parent is null) { lpos = value; return; }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                lpos = new Vector3(s.x != 0 ? d.x / s.x : lpos.x, s.y != 0 ? d.y / s.y : lpos.y, s.z != 0 ? d.z / s.z : lpos.z);
            }
        }
        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        internal Vector3 lossyScale => _parent is null ? lscale : Scale(_parent.lossyScale, lscale);
        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public Vector3 eulerAngles
        {
            // Angles are summed per axis rather than composed as rotations.
            get => _parent is null ? leuler : _parent.eulerAngles + leuler;
            set => leuler = _parent is null ? value : value - _parent.eulerAngles;
        }
        public Vector3 localEulerAngles { get => leuler; set => leuler = value; }

        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException($"Transform child out of bounds: {index} of {children.Count} under '{name}'");
            return children[index];
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.go._name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t is not null; t = t._parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public int GetSiblingIndex() => _parent is not null ? _parent.children.IndexOf(this) : Math.Max(0, Engine.roots.IndexOf(go));
        public void SetSiblingIndex(int index)
        {
            if (_parent is null) { if (Engine.roots.Remove(go)) Engine.roots.Insert(Math.Clamp(index, 0, Engine.roots.Count), go); return; }
            var l = _parent.children;
            l.Remove(this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => new Vector2(lpos.x, lpos.y);
            set => lpos = new Vector3(value.x, value.y, lpos.z);
        }
        /// <summary>
        /// Depends only on sizeDelta and pivot; anchors are not modelled, so sizeDelta is the full
        /// size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
