// Stand-in for the Unity engine's object model: Object (fake null), Component, Behaviour, GameObject, Instantiate/Destroy, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_name = "";
        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
        // Values other than GameObjects/components (Material, Mesh, TextAsset...) are copied member by member.
        internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

        public static void Destroy(Object obj) { if (obj) World.pendingDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is GameObject g ? g : (target as Component)?.gameObject;
            // This stub marks the root of whatever hierarchy the target sits in, unlike Unity,
            // which applies DontDestroyOnLoad only to root objects and logs a warning for a child.
            if (go) go.transform.root.gameObject.dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var r = new List<Object>();
            foreach (var go in World.objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
            }
            return r.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go?.transform; } }
        public override string name { get { return m_go != null ? m_go.name : base.name; } set { if (m_go != null) m_go.name = value; } }
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_go != null && m_go.activeInHierarchy && !m_go.isAsset) { if (value) World.Enable(this); else World.Disable(this); }
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_go != null && m_go.activeInHierarchy; } }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_active = true, dontDestroy, isAsset;
        /// <summary>
        /// The layer is a plain field with no range check, unlike Unity, which accepts only layers
        /// 0 to 31 and logs an error for any other value.
        /// </summary>
        public int layer;
        string m_tag = "Untagged";
        /// <summary>
        /// Any string is accepted as a tag here, and null or empty becomes "Untagged", unlike
        /// Unity, which throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }
        internal GameObject(string name, bool asset, Type[] comps)
        {
            this.name = name;
            isAsset = asset;
            m_transform = new Transform();
            Attach(m_transform);
            if (!asset) World.objects.Add(this);
            foreach (var t in comps ?? Type.EmptyTypes) AddComponent(t);
        }
        internal void Attach(Component c) { c.m_go = this; components.Add(c); if (c is MonoBehaviour mb && !isAsset) World.behaviours.Add(mb); }

        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            World.ChangeActive(this, () => m_active = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform))
            {
                if (m_transform is RectTransform) return m_transform;
                var rt = new RectTransform();
                m_transform.ReplaceWith(rt);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!isAsset && activeInHierarchy) World.Activate(c);
            return c;
        }
        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            foreach (var go in World.Tree(this))
                if (includeInactive || go.activeInHierarchy) r.AddRange(go.GetComponents<T>());
            return r.ToArray();
        }
        public T GetComponentInParent<T>() { var a = GetComponentsInParent<T>(); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (var t = m_transform; t != null; t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents<T>());
            return r.ToArray();
        }

        // Find: active objects only; "a/b" matches b whose parent is a ("/a/b": a is a root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (var go in World.objects)
            {
                if (go.destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.m_transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.m_parent; ok = t != null && t.name == parts[i]; }
                if (ok && rooted && t.m_parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws; FindWithTag then gives null here.
            return World.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    // Serializing attributes (no effect beyond marking fields; Instantiate copies [SerializeField] fields).
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    // Clones a GameObject hierarchy the way Unity's Instantiate does: new components, serialized field values copied,
    // references into the cloned hierarchy remapped to the clones.
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool stays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // CloneAsset is a shallow member copy, so arrays, lists and other reference fields
            // stay shared between the original and the clone, unlike Unity, whose Instantiate
            // copies the serialized data of such an object.
            if (src == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Build(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            if (parent != null) root.transform.SetParentNoEvents(parent, stays);
            World.ActivateTree(root);
            return (Object)map[original];
        }
        static GameObject Build(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false, null) { layer = src.layer, tag = src.tag, m_active = src.m_active };
            map[src] = go;
            var st = src.transform;
            if (st is RectTransform srt) { var rt = new RectTransform(); go.m_transform.ReplaceWith(rt); rt.CopyRect(srt); }
            var t = go.m_transform;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (n is Behaviour nb) nb.m_enabled = ((Behaviour)c).m_enabled;
                go.Attach(n);
                map[c] = n;
            }
            foreach (var ch in st.children)
            {
                var cg = Build(ch.gameObject, map);
                cg.transform.m_parent = t; t.children.Add(cg.transform);
            }
            return go;
        }
        static readonly Assembly engine = typeof(Object).Assembly;
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var ty = from.GetType(); ty != null && ty != typeof(MonoBehaviour) && ty != typeof(Behaviour) && ty != typeof(Component) && ty != typeof(object); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !Serializable(f.FieldType)) continue;
                    if (ty.Assembly != engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
        }
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(IntPtr)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable || t.Assembly == engine;
        }
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(Copy(e, map));
                return n;
            }
            if (v.GetType().IsValueType && v.GetType().Assembly == engine) return v;
            var o = v.GetType().GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(v.GetType())
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
            CopyFields(v, o, map);
            return o;
        }
    }
}
