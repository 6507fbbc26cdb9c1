// Stands in for UnityEngine.GameObject, Component and Behaviour: components, tags, SetActive,
// GetComponent(s)(InChildren) with Unity's search rules.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool asset;     // a prefab made by the host: no Awake/Update, not found by tag
        internal bool keep;      // DontDestroyOnLoad (roots)
        /// <summary>
        /// Any string can be assigned here, and FindGameObjectWithTag gives null for a tag that
        /// nothing carries; Unity throws for a tag not defined in its tag manager, both when
        /// setting it and when searching for it.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.go = this;
            this.components.Add(t);
            transform = t;
            Engine.objects.Add(this);
            foreach (Type c in components) AddComponent(c);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (transform.par == null || transform.par.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentQuiet(type);
            if (c is MonoBehaviour mb) Engine.Refresh(mb);
            return c;
        }

        // Adds without Awake (Instantiate awakes the whole copy once it is built).
        internal Component AddComponentQuiet(Type type, bool required = true)
        {
            // Only the first type of each RequireComponent is added here; Unity also adds the
            // second and third types that the attribute can name.
            if (required)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (GetComponent(r.m_Type0) == null) AddComponentQuiet(r.m_Type0);
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt) return rt;
                var n = new RectTransform { go = this };
                transform.MoveTo(n);
                components[0] = n;
                transform = n;
                return n;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> l)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) l.Add(t);
            foreach (Transform child in go.transform.kids) Collect(child.gameObject, includeInactive, l);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && !go.asset && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set { if (enabledField == value) return; enabledField = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
        }
        public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }
    }
}
