// Stands in for UnityEngine.SceneManagement (SceneManager, Scene), AsyncOperation, Application,
// Screen, QualitySettings, Time, Debug and PlayerPrefs (kept in the file Host.prefsPath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public bool isLoaded { get { return handle != 0 && handle == SceneManager.active.handle; } }
        public bool IsValid() { return handle != 0; }
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            if (isLoaded)
                foreach (GameObject go in Engine.objects)
                    if (!go.destroyed && !go.asset && !go.keep && go.transform.par == null) l.Add(go);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static Scene active;
        static int loads;
        static int pending = -1;
        static AsyncOperation op;

        internal static void Clear() { scenes.Clear(); active = default; pending = -1; op = null; }

        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneByName(string name) { return active.name == name ? active : default; }

        // As in Unity, the load happens at the start of the next frame.
        public static void LoadScene(int sceneBuildIndex) { pending = Check(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { pending = Index(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { op = new AsyncOperation { scene = Index(sceneName) }; return op; }

        static int Check(int index)
        {
            if (!scenes.ContainsKey(index)) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
            return index;
        }
        static int Index(string name)
        {
            foreach (var s in scenes) if (s.Value.name == name) return s.Key;
            throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        }

        // Called at the start of each frame: async progress climbs to 0.9 and waits for
        // allowSceneActivation; a pending load runs.
        internal static void Tick()
        {
            if (op != null)
            {
                if (op.progress < 0.9f) op.progress = op.progress < 0.45f ? 0.45f : 0.9f;
                else if (op.allowSceneActivation) { AsyncOperation done = op; op = null; Load(done.scene); done.progress = 1f; done.isDone = true; }
            }
            if (pending >= 0) { int s = pending; pending = -1; Load(s); }
        }

        static void Load(int index)
        {
            bool first = !active.IsValid();
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed && !go.asset && !go.keep && go.transform.par == null) Engine.DestroyNow(go);
            active = new Scene { handle = ++loads, name = scenes[index].name };
            Engine.deferring = true;
            try { scenes[index].build(); }
            finally { Engine.deferring = false; }
            MonoBehaviour[] queue = Engine.awakeQueue.ToArray();
            Engine.awakeQueue.Clear();
            foreach (MonoBehaviour mb in queue) Engine.Refresh(mb);
            if (first) return;
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (!mb.destroyed && !mb.go.asset && mb.go.activeInHierarchy && Engine.Call(mb, "OnLevelWasLoaded", index) is IEnumerator e)
                    mb.StartCoroutine(e);
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android }
    public enum SystemLanguage { English, French }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = -1;
        public static string persistentDataPath { get { return Host.dataPath; } }
        public static SystemLanguage systemLanguage
        {
            get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("fr") ? SystemLanguage.French : SystemLanguage.English; }
        }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { Host.quit = true; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings { public static int vSyncCount = 1; }

    public static class Time
    {
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float time { get { return (float)Engine.time; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Log(message); }
        public static void LogException(Exception exception) { Log(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
    }

    public static class PlayerPrefs
    {
        internal static string loadedFrom;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static Dictionary<string, object> Values()
        {
            string path = Host.prefsPath ?? "";
            if (loadedFrom != path)
            {
                loadedFrom = path;
                values = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (XElement e in XDocument.Load(path).Root.Elements("pref"))
                    {
                        string v = e.Value, type = (string)e.Attribute("type");
                        values[(string)e.Attribute("name")] = type == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : type == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
            }
            return values;
        }

        static void Set(string key, object value) { Values()[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) { return Values().TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values().ContainsKey(key); }
        public static void DeleteKey(string key) { Values().Remove(key); Save(); }

        public static void Save()
        {
            if (string.IsNullOrEmpty(Host.prefsPath)) return;
            var root = new XElement("prefs");
            foreach (var kv in Values())
                root.Add(new XElement("pref", new XAttribute("name", kv.Key),
                    new XAttribute("type", kv.Value is int ? "int" : kv.Value is float ? "float" : "string"),
                    Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            new XDocument(root).Save(Host.prefsPath);
        }
    }
}
