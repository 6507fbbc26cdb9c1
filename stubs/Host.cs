// The host side of the engine stand-in: the settings, scene registry, frame loop and input that a
// program or a test drives (Host), and the engine's own bookkeeping (Engine) behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static string prefsPath;
        public static string dataPath;
        public static Dictionary<string, string> hostMap = new Dictionary<string, string>();
        public static bool quit;

        public static void RegisterScene(string name, int buildIndex, Action build) { SceneManager.scenes[buildIndex] = (name, build); }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static void Wait(float seconds) { Step((int)Math.Ceiling(seconds * 60 - 1e-4)); }

        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.transform.par == null) Engine.DestroyNow(go);
            Engine.Clear();
            SceneManager.Clear();
            Input.Clear();
            PlayerPrefs.loadedFrom = null;
            hostMap.Clear();
            quit = false;
        }

        public static GameObject Prefab(string name) { return new GameObject(name) { asset = true }; }
        public static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name) { asset = parent.asset };
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static void PressButton(string name) { Input.pressed.Add(name); }
        public static void HoldButton(string name, bool held) { if (held) Input.held.Add(name); else Input.held.Remove(name); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetKey(KeyCode key, bool held) { if (held) Input.held.Add("key:" + key); else Input.held.Remove("key:" + key); }
        public static void SetMouse(Vector3 screenPosition, bool held)
        {
            Input.mousePosition = screenPosition;
            if (held) Input.held.Add("mouse0"); else Input.held.Remove("mouse0");
        }
        public static void SetTouches(params Touch[] touches) { Input.nextTouches = touches; }

        // What a player's click does: only on active, interactable controls.
        public static bool Click(GameObject control)
        {
            if (control == null || !control.activeInHierarchy) return false;
            Selectable s = control.GetComponent<Selectable>();
            if (s == null || !s.isActiveAndEnabled || !s.IsInteractable()) return false;
            try
            {
                if (s is Button b) b.onClick.Invoke();
                else if (s is Toggle t) t.isOn = !t.isOn;
                else return false;
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    internal static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string method; public double at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
        internal static readonly List<Action> later = new List<Action>();
        internal static int frame;
        internal static double time;
        internal static bool deferring, inFrame;
        /// <summary>
        /// Every frame lasts exactly 1/60 s, and the time is frame/60; in Unity deltaTime follows
        /// the real length of each frame.
        /// </summary>
        internal const float deltaTime = 1f / 60f;

        internal static void Clear()
        {
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); coroutines.Clear();
            invokes.Clear(); destroys.Clear(); pendingStart.Clear(); awakeQueue.Clear(); later.Clear();
            Physics2D.touching.Clear();
            frame = 0; time = 0; deferring = false;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider2D col) colliders.Add(col);
            else if (c is Rigidbody rb) bodies.Add(rb);
        }

        // Brings a behaviour's messages in line with its state: Awake on first activation (deferred
        // while a scene builder runs), OnEnable/OnDisable, and a pending Start.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go.asset) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                if (deferring) { if (!awakeQueue.Contains(mb)) awakeQueue.Add(mb); return; }
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            bool should = active && mb.enabledField && mb.awoken;
            if (should && !mb.live)
            {
                mb.live = true;
                Call(mb, "OnEnable");
                if (!mb.started) pendingStart.Add(mb);
            }
            else if (!should && mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void Activate(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            Gather(go, list);
            foreach (MonoBehaviour mb in list) Refresh(mb);
            foreach (Coroutine co in coroutines)
                if (!co.done && !co.owner.go.activeInHierarchy) co.done = true;
        }

        static void Gather(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform t in go.transform.kids) Gather(t.gameObject, list);
        }

        internal static void DestroyLater(Object obj, float t) { destroys.Add((obj, time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var list = new List<MonoBehaviour>();
                Gather(go, list);
                foreach (MonoBehaviour mb in list) Gone(mb);
                MarkTree(go);
                if (go.transform.par != null) go.transform.par.kids.Remove(go.transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Gone(mb);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Gone(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        static void MarkTree(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform t in go.transform.kids) MarkTree(t.gameObject);
        }

        // One frame, in Unity's order.
        internal static void Frame()
        {
            frame++;
            time = frame / 60.0;
            inFrame = true;
            try
            {
                SceneManager.Tick();
                Input.BeginFrame();
                while (pendingStart.Count > 0)
                {
                    MonoBehaviour mb = pendingStart[0];
                    pendingStart.RemoveAt(0);
                    if (mb.destroyed || mb.started || !mb.live) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
                // Physics advances exactly once per frame, and no FixedUpdate message is sent;
                // Unity steps physics on its own fixed timestep, zero or more times a frame, and
                // calls FixedUpdate on each step.
                foreach (Rigidbody rb in bodies.ToArray()) if (!rb.destroyed && rb.go.activeInHierarchy && !rb.go.asset) rb.Turn();
                Physics2D.Step();
                Physics2D.MouseOver();
                // Only Update is sent; LateUpdate, which Unity sends after all Updates, is never
                // called here.
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.live && mb.started && !mb.destroyed) Call(mb, "Update");
                foreach (Coroutine co in coroutines.ToArray())
                    if (!co.done && Ready(co)) Advance(co);
                foreach (Timer t in invokes.Where(t => t.at <= time + 1e-9).OrderBy(t => t.at).ToList())
                {
                    if (!invokes.Remove(t) || t.owner.destroyed) continue;
                    MethodInfo m = FindMethod(t.owner.GetType(), t.method, 0);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                    else Call(t.owner, m, new object[0]);
                }
                foreach (Action a in later.ToArray()) { later.Remove(a); a(); }
                foreach (var d in destroys.FindAll(d => d.at <= time + 1e-9)) { destroys.Remove(d); DestroyNow(d.obj); }
                foreach (Coroutine co in coroutines.ToArray())
                    if (!co.done && co.wait is WaitForEndOfFrame) Advance(co);
                objects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(o => o.destroyed);
                colliders.RemoveAll(o => o.destroyed);
                bodies.RemoveAll(o => o.destroyed);
                coroutines.RemoveAll(c => c.done);
            }
            finally { inFrame = false; }
        }

        static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed) { co.done = true; return false; }
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return frame > co.waitFrame && time >= co.waitUntil - 1e-9;
                case Coroutine c: return c.done && frame > co.waitFrame;
                // A yielded WWW is finished on the spot and resumes its coroutine on the next
                // frame; a real request takes as long as the network does.
                case WWW w: w.Finish(); return frame > co.waitFrame;
                case AsyncOperation a: return a.isDone;
                default: return frame > co.waitFrame;
            }
        }

        // Runs a coroutine to its next yield and records what it waits for.
        internal static void Advance(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed) { co.done = true; return; }
            object current;
            try
            {
                if (!co.routine.MoveNext()) { Finish(co); return; }
                current = co.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); Finish(co); return; }
            co.waitFrame = frame;
            co.wait = current;
            if (current is WaitForSeconds w) co.waitUntil = time + w.seconds;
            else if (current is IEnumerator e) co.wait = co.owner.StartCoroutine(e);
            if (co.wait is Coroutine child && !child.done) child.parent = co;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            Coroutine p = co.parent;
            if (p != null && !p.done && p.wait == co && !p.owner.destroyed) Advance(p);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
            return methods[(type, name, args)] = found;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            return m == null ? null : Call(mb, m, args);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }
}
