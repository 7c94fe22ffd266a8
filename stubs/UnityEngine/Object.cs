// Stand-in for the Unity engine (UnityEngine): the object model (Object, GameObject, Component, Transform, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) EngineHost.destroyQueue.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original is Component c ? c.gameObject : original as GameObject;
            // Here a material, ScriptableObject or other non-GameObject original comes back as the
            // very same instance. Unity's Instantiate returns a new copy of it.
            if (src == null) return original; // assets (materials, sprites) are shared placeholders
            var map = new Dictionary<Object, Object>();
            var root = Clone.Tree(src, map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            root.Refresh();
            return (T)map[original];
        }

        /// <summary>
        /// Only components of active game objects are searched, so
        /// FindObjectsOfType&lt;GameObject&gt;() gives an empty array here. Unity returns the
        /// active game objects themselves.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeNow;
        bool _activeSelf = true;
        public int layer;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            Refresh();
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool building)
        {
            this.name = name;
            AddInternal(new Transform());
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { var p = transform.parent; return _activeSelf && !destroyed && (p == null || p.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Refresh();
        }

        internal void SetActiveSelf(bool value) { _activeSelf = value; }

        internal void AddInternal(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
        }

        // Sends Awake/OnEnable/OnDisable where the active state in the hierarchy changed.
        internal void Refresh()
        {
            if (Clone.building > 0) return;
            bool now = activeInHierarchy;
            if (now != activeNow)
            {
                activeNow = now;
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour mb) { if (now) mb.Activate(); else mb.Deactivate(); }
                    else if (now) c.OnEngineActivate();
            }
            foreach (var ch in transform.children.ToArray()) ch.gameObject.Refresh();
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AddInternal(c);
            if (activeNow && c is MonoBehaviour mb) mb.Activate();
            else if (activeNow) c.OnEngineActivate();
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (var ch in transform.children) ch.gameObject.Collect(list, includeInactive);
        }

        // Calls the method on every MonoBehaviour of this object (private too), as Unity does.
        public void SendMessage(string methodName, object value = null) { EngineHost.SendMessage(this, methodName, value); }

        public static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var g in EngineHost.objects.ToArray())
            {
                if (g.destroyed || g.name != parts[0] || (rooted && g.transform.parent != null)) continue;
                var t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

        // Engine components that start on activation (particles, video) override this.
        internal virtual void OnEngineActivate() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            gameObject.Refresh();
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = _parent == null ? p : _parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeNow && mb.awoken)
                {
                    if (value) mb.Activate(); else mb.Deactivate();
                }
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        internal void Activate()
        {
            if (!awoken) { awoken = true; EngineHost.Call(this, "Awake"); }
            if (enabled && !onEnabled && gameObject.activeNow && !destroyed) { onEnabled = true; EngineHost.Call(this, "OnEnable"); }
        }

        internal void Deactivate()
        {
            if (onEnabled) { onEnabled = false; EngineHost.Call(this, "OnDisable"); }
            if (!gameObject.activeNow) StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeNow) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Run(false);
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in EngineHost.coroutines) if (c.owner == this) c.done = true; }

        public void Invoke(string methodName, float time) { EngineHost.invokes.Add((this, methodName, Time.time + time)); }
        public void CancelInvoke() { EngineHost.invokes.RemoveAll(i => i.owner == this); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here. Unity also sends Awake and OnEnable to the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    // Clones a GameObject tree the way Instantiate does: serialized fields copied, references inside the tree remapped.
    static class Clone
    {
        internal static int building;

        internal static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            building++;
            try
            {
                var root = Copy(src, map, pairs);
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                return root;
            }
            finally { building--; }
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
            if (!src.activeSelf) g.SetActiveSelf(false);
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.AddInternal(n);
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st.children)
            {
                var cg = Copy(ch.gameObject, map, pairs);
                cg.transform.SetParent(t, false);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engine && !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (engine) f.SetValue(to, Map(f.GetValue(from), map));
                    else if (TryValue(f.GetValue(from), f.FieldType, map, 0, out var v)) f.SetValue(to, v);
                }
            }
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            return v is Object o && map.TryGetValue(o, out var m) ? m : v;
        }

        // Gives the copy of a serialized value; false for types Unity does not serialize (they keep the clone's own value).
        static bool TryValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field stays null in the copy. Unity's serializer gives a null serializable
            // class, array or List field an empty instance.
            if (v == null || type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (v is Object) { result = Map(v, map); return true; }
            if (depth > 7 || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsValueType) return type.Namespace == "UnityEngine" || type.IsDefined(typeof(SerializableAttribute), false);
            if (type.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!TryValue(a.GetValue(i), type.GetElementType(), map, depth + 1, out var e)) return false;
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    if (!TryValue(item, type.GetGenericArguments()[0], map, depth + 1, out var e)) return false;
                    list.Add(e);
                }
                result = list;
                return true;
            }
            // The copy keeps the value's runtime type. Unity serializes a plain serializable class
            // by the field's declared type, so a subclass instance there comes back as the base
            // type.
            var actual = v.GetType();
            if (!actual.IsDefined(typeof(SerializableAttribute), false) || actual.GetConstructor(Type.EmptyTypes) == null) return false;
            var obj = Activator.CreateInstance(actual);
            foreach (var f in actual.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                if (TryValue(f.GetValue(v), f.FieldType, map, depth + 1, out var fv)) f.SetValue(obj, fv);
            }
            result = obj;
            return true;
        }
    }
}
