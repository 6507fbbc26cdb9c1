// Stands in for UnityEngine.Object (== null after Destroy, Instantiate, Destroy, DontDestroyOnLoad),
// ScriptableObject, HideFlags and the attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags;
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && this == null; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj, float t = 0f) { if (obj != null) Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj != null) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }

        // Copies the whole hierarchy of a GameObject (or of a component's object) with every component's
        // field values; references into the copied hierarchy point at the copies. Then Awake/OnEnable.
        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                    if (c is Behaviour b) ((Behaviour)pair.Value).enabledField = b.enabledField;
                }
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                if (worldStays) { t.SetParent(parent, false); t.position = src.transform.position; t.rotation = src.transform.rotation; }
                else t.SetParent(parent, false);
            }
            else if (src.transform.parent != null) { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, selfActive = src.selfActive };
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            if (st is RectTransform) t = (Transform)go.AddComponentQuiet(typeof(RectTransform), false);
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (st is RectTransform) CopyFields(st, t, map);
            map[st] = t;
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponentQuiet(c.GetType(), false);
            foreach (Transform child in st.kids)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>
        /// This walks the whole type chain below the engine base classes and copies every instance
        /// field, private and readonly ones included. Unity's Instantiate copies only serialized
        /// fields, so in the real engine private non-serialized fields, dictionaries and plain
        /// delegates come out at their initial values in the clone, rather than copied as here.
        /// </summary>
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type type = src.GetType(); type != null && !engineBases.Contains(type); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        /// <summary>
        /// Lists and dictionaries become new collections of the same type. Only their items or
        /// values are remapped; dictionary keys are kept as they are.
        /// </summary>
        internal static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object m) ? m : o;
                case Array a:
                    Array copy = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                case Delegate d:
                    Delegate result = null;
                    foreach (Delegate part in d.GetInvocationList())
                        result = Delegate.Combine(result, part.Target is Object target && map.TryGetValue(target, out object nt)
                            ? Delegate.CreateDelegate(part.GetType(), nt, part.Method) : part);
                    return result;
                case UnityEventBase e: return e.Copy(map);
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (object item in l) list.Add(Remap(item, map));
                    return list;
                case IDictionary d:
                    var dict = (IDictionary)Activator.CreateInstance(d.GetType());
                    foreach (DictionaryEntry entry in d) dict[entry.Key] = Remap(entry.Value, map);
                    return dict;
                default: return value;
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor and field initializers run. Unity also sends Awake and OnEnable to
        /// a new ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    [Flags]
    public enum HideFlags { DontSave = 52 }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
