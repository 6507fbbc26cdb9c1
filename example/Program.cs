/*
 * Runs the game from typed commands read from standard input. Setup has to come before the first
 * scene load, because it sets the prefs and data paths and gives each scene the index that
 * LoadScene uses. Most input commands set an input through Host, hold it for a given number of
 * seconds, release it and step once more so the release is seen. Find and Control locate scene
 * objects by name and prefer active ones. Show prints what is on screen, and a failing command
 * prints an error without ending the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// The start: what Unity does for the game on a device. It registers the scenes, loads scene 0 and
// steps frames as the typed commands say; simulated time moves only through commands.
public static class Program
{
    public static void Main()
    {
        // An unset GAME_DATA falls back to "savedata", resolved against the current directory.
        // GAME_OFFLINE means offline whenever it is set at all, even to an empty value, because
        // only null is tested.
        Setup(Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "savedata"), Environment.GetEnvironmentVariable("GAME_OFFLINE") != null);
        SceneManager.LoadScene(0);
        // Unity applies LoadScene on the next frame, so this step lets the scene build before the
        // first command.
        Host.Step();

        string line;
        // Host.quit is tested before the next read, so a command that quits stops the loop without
        // waiting for more input. The loop also ends at end of input or on a line "quit", with
        // surrounding spaces ignored.
        while (!Host.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == string.Empty)
                continue;
            try
            {
                Command(line.Trim());
            }
            catch (Exception e)
            {
                // Any failure is printed as "? <line>: <message>" and reading goes on. This covers
                // a missing argument, an unparsable number or key, or an unknown object. Whatever
                // the command had already done to the inputs stays in place.
                Console.WriteLine("? " + line.Trim() + ": " + e.Message);
            }
        }
    }

    // The settings and scenes of a start: the PlayerPrefs file and persistentDataPath in dataFolder,
    // the leaderboard/promo host sent to the stand-in started here, or, offline, left unreachable.
    public static void Setup(string dataFolder, bool offline = false)
    {
        // Creating a folder that already exists is not an error, so restarts reuse the same data.
        Directory.CreateDirectory(dataFolder);
        Host.prefsPath = Path.Combine(dataFolder, "playerprefs.xml");
        Host.dataPath = dataFolder;
        if (!offline)
            Host.hostMap["dreamlo.com"] = "127.0.0.1:" + ScoreServer.Start();

        // These indices are the ones LoadScene(0) above and the "wheel" command rely on.
        Host.RegisterScene("Logo", 0, LogoScene.Build);
        Host.RegisterScene("Intro", 1, IntroScene.Build);
        Host.RegisterScene("Menu", 2, MenuScene.Build);
        Host.RegisterScene("Main", 3, MainScene.Build);
        Host.RegisterScene("Wheel", 4, WheelScene.Build);
    }

    // One typed command.
    public static void Command(string line)
    {
        // The line splits into at most three parts and the last one keeps its inner spaces. "axis
        // Vertical -1 0.2" gives ["axis", "Vertical", "-1 0.2"], and "type Name hello world" types
        // "hello world".
        string[] c = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (c[0])
        {
            case "press":
                Host.PressButton(c[1]);
                Host.Step();
                break;
            case "hold":
                Host.HoldButton(c[1], true);
                Host.Wait(Number(c[2]));
                Host.HoldButton(c[1], false);
                Host.Step();
                break;
            case "axis":
                // The third part holds both the value and the seconds. "axis Horizontal 1 0.5"
                // holds 1 for 0.5 s and then sets 0.
                string[] a = c[2].Split(' ');
                Host.SetAxis(c[1], Number(a[0]));
                Host.Wait(Number(a[1]));
                Host.SetAxis(c[1], 0);
                Host.Step();
                break;
            case "key":
                // Enum.Parse is case-sensitive, so the key must be written as its KeyCode name,
                // such as Space or LeftArrow.
                KeyCode key = Enum.Parse<KeyCode>(c[1]);
                Host.SetKey(key, true);
                Host.Wait(Number(c[2]));
                Host.SetKey(key, false);
                Host.Step();
                break;
            case "click":
                // A click that fails is reported, but the frame is still stepped.
                if (!Host.Click(Find(c[1])))
                    Console.WriteLine(c[1] + " can't be clicked");
                Host.Step();
                break;
            case "type":
                InputField field = Control(c[1]).GetComponent<InputField>();
                // Without a third part the field is cleared. Setting text does not raise
                // onEndEdit, so it is invoked by hand with the new text.
                field.text = c.Length > 2 ? c[2] : string.Empty;
                field.onEndEdit.Invoke(field.text);
                Host.Step();
                break;
            case "set":
                GameObject control = Control(c[1]);
                // A Slider takes a number. Anything else is treated as a Toggle, and bool.Parse
                // accepts "true" or "false" in any case.
                if (control.GetComponent<Slider>())
                    control.GetComponent<Slider>().value = Number(c[2]);
                else
                    control.GetComponent<Toggle>().isOn = bool.Parse(c[2]);
                Host.Step();
                break;
            case "swipe":
                // Swipe steps its own frames, so no extra step follows.
                Swipe(new Vector2(Number(c[1]), Number(c[2])));
                break;
            case "tap":
                // The object's world position is used as the mouse position. The button goes down
                // for one frame and up on the next.
                Vector3 position = Find(c[1]).transform.position;
                Host.SetMouse(position, true);
                Host.Step();
                Host.SetMouse(position, false);
                Host.Step();
                break;
            case "wait":
                Host.Wait(Number(c[1]));
                break;
            case "wheel":
                // Scene 4 is loaded from whatever scene is current.
                SceneManager.LoadScene(4);
                Host.Step();
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("commands: press hold axis key click type set swipe tap wait wheel show quit");
                break;
        }
    }

    static float Number(string s)
    {
        // Invariant culture makes "0.5" parse the same on every system locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // One finger from the middle of the screen: Began, Moved over 5 frames, Ended.
    static void Swipe(Vector2 delta)
    {
        // Integer division, so a 1025-pixel-wide screen starts at x 512.
        Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
        Host.SetTouches(new Touch { phase = TouchPhase.Began, position = start });
        Host.Step();
        for (int i = 1; i <= 5; i++)
        {
            // With delta (100, 0) the Moved positions run +20, +40 … +100, so the last Moved
            // already sits where Ended reports.
            Host.SetTouches(new Touch { phase = TouchPhase.Moved, position = start + delta * i / 5 });
            Host.Step();
        }
        Host.SetTouches(new Touch { phase = TouchPhase.Ended, position = start + delta });
        Host.Step();
        // An empty touch list on one more frame means later frames see no finger.
        Host.SetTouches();
        Host.Step();
    }

    // An object of the active scene by name, an active one if there is one.
    public static GameObject Find(string name)
    {
        GameObject found = null;
        // The running result passes from root to root, so an inactive match made early is replaced
        // by the first active one found later.
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            found = Find(root.transform, name, found);
        if (found == null)
            throw new ArgumentException("no " + name + " in this scene");
        return found;
    }

    // A control a player can use now: shown and interactable.
    static GameObject Control(string name)
    {
        GameObject control = Find(name);
        Selectable s = control.GetComponent<Selectable>();
        // activeInHierarchy also fails when any parent is inactive, not only the object itself.
        if (!control.activeInHierarchy || s == null || !s.interactable)
            throw new ArgumentException(name + " can't be used now");
        return control;
    }

    static GameObject Find(Transform t, string name, GameObject found)
    {
        // An object is taken when nothing is found yet, or when the match so far is inactive and
        // this one is active. The first active match in depth-first order wins; failing that, the
        // first match does.
        if (t.name == name && (found == null || !found.activeInHierarchy && t.gameObject.activeInHierarchy))
            found = t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            found = Find(t.GetChild(i), name, found);
        return found;
    }

    // The scene, its open panels (active children of the canvas), every shown text, the controls
    // that can be used, the level or the wheel, then the shown images, playing animations, the
    // camera and the playing sounds.
    static void Show()
    {
        Scene scene = SceneManager.GetActiveScene();
        Console.WriteLine("scene " + scene.name);
        List<string> controls = new List<string>();
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            // Panels are listed only under a root named "Canvas". activeSelf ignores the canvas's
            // own state.
            if (root.name == "Canvas")
                for (int i = 0; i < root.transform.childCount; i++)
                    if (root.transform.GetChild(i).gameObject.activeSelf)
                        Console.WriteLine("panel " + root.transform.GetChild(i).name);
            Texts(root.transform, controls);
        }
        if (controls.Count > 0)
            Console.WriteLine("controls: " + string.Join(", ", controls));
        if (scene.name == "Main")
            Console.Write(MainScene.Show());
        if (scene.name == "Wheel")
            Console.WriteLine(WheelScene.Show());

        List<string> images = new List<string>(), animations = new List<string>(), sounds = new List<string>();
        List<GameObject> roots = new List<GameObject>(scene.GetRootGameObjects());
        if (MusicManager.instance != null)
            roots.Add(MusicManager.instance.gameObject); // kept from scene to scene
        foreach (GameObject root in roots)
        {
            // GetComponentsInChildren skips inactive objects, and the enabled test drops disabled
            // images. A colour is printed only when a channel is below 1, and alpha is ignored.
            // For (1, 0.5, 0), the 0.5 gives 127.5, which rounds to even as 128, so the output is
            // "#FF8000".
            foreach (Image image in root.GetComponentsInChildren<Image>())
                if (image.enabled)
                    images.Add(image.name + (image.color.r < 1 || image.color.g < 1 || image.color.b < 1 ? " #" + Hex(image.color.r) + Hex(image.color.g) + Hex(image.color.b) : ""));
            foreach (Animation animation in root.GetComponentsInChildren<Animation>())
                if (animation.isPlaying)
                    animations.Add(animation.name + " " + animation.playing);
            foreach (AudioSource source in root.GetComponentsInChildren<AudioSource>())
                if (source.isPlaying && source.clip != null)
                    sounds.Add(FormattableString.Invariant($"{source.clip.name} {source.volume:0.##}"));
        }
        if (images.Count > 0)
            Console.WriteLine("images: " + string.Join(", ", images));
        if (animations.Count > 0)
            Console.WriteLine("animations: " + string.Join(", ", animations));
        if (Camera.main != null)
        {
            Vector3 p = Camera.main.transform.position;
            Console.WriteLine(FormattableString.Invariant($"camera {p.x:0.##},{p.y:0.##},{p.z:0.##}"));
        }
        if (sounds.Count > 0)
            Console.WriteLine("sound: " + string.Join(", ", sounds));
    }

    static string Hex(float v)
    {
        // v is expected in 0 to 1, so the two hex digits run from 00 to FF.
        return ((int)Math.Round(v * 255)).ToString("X2");
    }

    static void Texts(Transform t, List<string> controls)
    {
        // An object that is inactive itself ends the walk there, so none of its children are
        // printed either.
        if (!t.gameObject.activeSelf)
            return;
        Text text = t.GetComponent<Text>();
        if (text && text.enabled && !string.IsNullOrEmpty(text.text))
            Console.WriteLine("text " + t.name + ": " + text.text.Replace("\n", " | "));
        Selectable control = t.GetComponent<Selectable>();
        if (control && control.enabled && control.interactable)
            controls.Add(t.name + (control is Toggle toggle ? "=" + toggle.isOn : control is Slider slider ? "=" + slider.value.ToString(CultureInfo.InvariantCulture)
                : control is InputField field ? "=\"" + field.text + "\"" : ""));
        for (int i = 0; i < t.childCount; i++)
            Texts(t.GetChild(i), controls);
    }
}
