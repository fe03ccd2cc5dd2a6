// Stand-in for the Unity engine: Object, GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour,
// ScriptableObject, their lifecycle (Awake/OnEnable/Start/OnDisable/OnDestroy), Destroy and Instantiate's hierarchy copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Objects compare equal to null once destroyed, and a
    /// GameObject keeps its transform as its first component. Lifecycle holds lists of objects,
    /// behaviours, coroutines, invokes and timed destroys, which StartAndUpdate, RunCoroutines,
    /// RunInvokes and RunDestroys process. Activation changes walk down the hierarchy calling
    /// Awake, OnEnable and OnDisable. Destroy sends OnDisable and then OnDestroy before marking
    /// objects dead. Instantiate builds blank copies of a hierarchy, copies serialized fields with
    /// references remapped into the copy, then registers and activates it.
    /// </summary>
    public class Object
    {
        static int s_nextId;
        internal bool m_destroyed;
        internal string m_name = "";
        readonly int m_id = ++s_nextId;

        public virtual string name { get => m_name; set => m_name = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && m_destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!Dead(obj)) Lifecycle.s_pendingDestroy.Add((obj, Time.time + t)); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // Marks the root of whatever hierarchy the target is in. Unity only applies this to
            // root objects and logs a warning for a child.
            if (go != null) go.transform.root.gameObject.m_keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_asset, m_keep;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            m_name = name;
            m_asset = asset;
            // Every GameObject here gets a RectTransform, unlike Unity, where a plain GameObject
            // has a Transform.
            var tr = new RectTransform();
            tr.m_go = this;
            m_components.Add(tr);
            if (!asset) Lifecycle.s_objects.Add(this);
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_asset && !m_destroyed && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) Lifecycle.HierarchyActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Only the attribute's first type is honoured. Unity's RequireComponent can name up to
            // three types and adds each one that is missing.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null && !r.m_Type0.IsAbstract) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_components.Add(c);
            Lifecycle.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy && !g.m_asset) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform c in g.transform.m_children) Collect(c.gameObject, inactive, list);
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go.transform;
        public override string name { get => m_go.name; set => m_go.name = value; }
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && mb.m_awoken && gameObject.activeInHierarchy) Lifecycle.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Lifecycle.s_coroutines.Add(co);
            co.Step();
            return co;
        }

        public void Invoke(string methodName, float time) => Lifecycle.s_invokes.Add(new Lifecycle.Invocation { owner = this, method = methodName, due = Time.time + time });
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_name = "";
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
            return so;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles => m_localRotation.eulerAngles;
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 forward { set => rotation = Quaternion.LookRotation(value, Vector3.up); }
        public Vector3 up { set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public void Translate(Vector3 t) => position += rotation * t;

        public Transform parent => m_parent;
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent && !ReferenceEquals(p, null)) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            if (was != gameObject.activeInHierarchy) Lifecycle.HierarchyActiveChanged(gameObject, !was);
        }
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Stored straight as localPosition x and y. In Unity, anchoredPosition is measured from
        /// the anchors' reference point, so the two agree only when the anchors sit at the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        // The size of the rectangle: sizeDelta plus the anchors' span of the parent's rectangle.
        public Rect rect
        {
            get
            {
                Vector2 ps = m_parent is RectTransform p ? p.rect.size : Vector2.zero;
                Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ps);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    // The engine's bookkeeping of live objects, behaviours, coroutines, invokes and pending destroys.
    internal static class Lifecycle
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float time)> s_pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // A method by name and without parameters, declared on the type or any base (private, protected or overridden).
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return s_methods[(type, name)] = m;
        }

        internal static object Call(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.m_asset)
            {
                s_behaviours.Add(mb);
                if (c.gameObject.activeInHierarchy) Activate(mb);
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
            if (mb.m_enabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.m_asset) return;
            foreach (Component c in go.m_components.ToList())
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    if (active) Activate(mb);
                    else if (mb.m_awoken)
                    {
                        if (mb.m_enabled) Call(mb, "OnDisable");
                        foreach (Coroutine co in s_coroutines) if (co.m_owner == mb) co.m_done = true;
                    }
                }
            foreach (Transform t in go.transform.m_children.ToList()) if (t.gameObject.m_activeSelf) HierarchyActiveChanged(t.gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                void Walk(GameObject g) { all.Add(g); foreach (Transform t in g.transform.m_children) Walk(t.gameObject); }
                Walk(go);
                var active = all.Where(g => g.activeInHierarchy).ToList();
                foreach (GameObject g in active)
                    foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList())
                        if (mb.m_awoken && mb.m_enabled && !mb.m_destroyed) Call(mb, "OnDisable");
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList())
                        if (mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
                go.transform.m_parent?.m_children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components) Forget(c);
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb && mb.m_awoken)
                {
                    if (mb.m_enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.gameObject.m_components.Remove(c);
                Forget(c);
            }
            else
            {
                if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
                obj.m_destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Remove(mb);
                s_invokes.RemoveAll(i => i.owner == mb);
                foreach (Coroutine co in s_coroutines) if (co.m_owner == mb) co.m_done = true;
            }
        }

        static bool Live(MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.gameObject.activeInHierarchy;

        internal static void StartAndUpdate()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
                if (!mb.m_started && mb.m_awoken && Live(mb))
                {
                    mb.m_started = true;
                    if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            // Only Update runs after Start. Unity also calls FixedUpdate and LateUpdate on live
            // behaviours.
            foreach (MonoBehaviour mb in s_behaviours.ToList()) if (mb.m_started && Live(mb)) Call(mb, "Update");
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToList()) co.Resume(endOfFrame);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void RunInvokes()
        {
            foreach (Invocation inv in s_invokes.ToList())
            {
                if (inv.due > Time.time || !s_invokes.Contains(inv)) continue;
                s_invokes.Remove(inv);
                if (inv.owner.m_destroyed) continue;
                if (FindMethod(inv.owner.GetType(), inv.method) == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, inv.method);
            }
        }

        internal static void RunDestroys()
        {
            foreach (var d in s_pendingDestroy.ToList())
                if (d.time <= Time.time) { s_pendingDestroy.Remove(d); DestroyNow(d.obj); }
        }

        internal static void Reset()
        {
            // OnDestroy handlers may create objects (singletons): those go too.
            for (int i = 0; i < 10 && s_objects.Count > 0; i++)
                foreach (GameObject g in s_objects.Where(g => g.transform.m_parent == null).ToList()) DestroyNow(g);
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_pendingDestroy.Clear();
        }
    }

    // Instantiate: copies the GameObject hierarchy; references to objects inside the copy point at the copies.
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // A ScriptableObject original fails this cast with an InvalidCastException. Unity
            // clones it.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = Build(src, map);
            root.m_name = src.name + "(Clone)";
            foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
            Transform tr = root.transform;
            if (parent != null) tr.SetParent(parent, false);
            foreach (GameObject g in map.Keys.OfType<GameObject>().Select(g => (GameObject)map[g]).ToList()) g.m_asset = false;
            Activate(root);
            return map[original];
        }

        // Copies the objects and their components (blank, without lifecycle), children under the copy.
        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { m_activeSelf = src.m_activeSelf, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_children)
            {
                GameObject cg = Build(child.gameObject, map);
                cg.transform.m_parent = go.transform;
                go.transform.m_children.Add(cg.transform);
            }
            return go;
        }

        static void Activate(GameObject root)
        {
            var all = new List<GameObject>();
            void Walk(GameObject g) { all.Add(g); foreach (Transform t in g.transform.m_children) Walk(t.gameObject); }
            Walk(root);
            foreach (GameObject g in all)
            {
                Lifecycle.s_objects.Add(g);
                foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>()) Lifecycle.s_behaviours.Add(mb);
            }
            if (root.activeInHierarchy) Lifecycle.HierarchyActiveChanged(root, true);
        }

        // A type whose values Unity serializes: no delegates, dictionaries or other collections but List.
        internal static bool UnityType(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == s_engine ||
            (t.IsArray ? UnityType(t.GetElementType()) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? UnityType(t.GetGenericArguments()[0]) :
            t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));

        static bool Serialized(FieldInfo f, bool engine) => !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly &&
            (engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && UnityType(f.FieldType));

        // Fields are copied as Unity serializes them: for game types the public and [SerializeField] ones; for engine types all their state.
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            // The walk stops before Behaviour, so m_enabled is never copied and a clone of a
            // disabled behaviour starts enabled. Unity keeps the enabled state.
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f, engine))
                    {
                        if (t == typeof(Transform) && (f.Name == "m_parent" || f.Name == "m_children")) continue;
                        f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                    }
            }
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the copy. Unity's
            // serializer gives such a field a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            // Past depth 10 the original reference is shared with the copy. Unity's serializer
            // stops at that depth limit instead of sharing.
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType) return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly || t.Assembly == s_engine)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (FieldInfo f in k.GetFields(Fields)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
