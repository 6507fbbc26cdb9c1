using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The program started fresh in-process, on its own data folder, with the scenes Program registers,
// and driven by its own typed commands.
public static class Game
{
    public static string folder;

    // Starts at scene 0, or at a given scene; edit prepares the save found there (a new one otherwise);
    // offline leaves the leaderboard host unreachable.
    public static void Start(int scene = 0, Action<SaveState> edit = null, bool offline = false)
    {
        folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Restart(scene, edit, offline);
    }

    // The program started again on the same data folder.
    public static void Restart(int scene = 0, Action<SaveState> edit = null, bool offline = false)
    {
        Host.Reset();
        Program.Setup(folder, offline);
        if (edit != null)
        {
            SaveState save = new SaveState();
            edit(save);
            PlayerPrefs.SetString("save", save.serialize());
        }
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    // Typed commands, one a line, as the program takes them; what they print. A click must land.
    public static string Do(string commands)
    {
        string log = Output(() =>
        {
            foreach (string line in commands.Split('\n'))
                Program.Command(line);
        });
        Assert.DoesNotContain("can't be clicked", log);
        return log;
    }

    // One key at a time, each given the time a move, a jump or a 4-row fall takes: R/L one step of
    // the Horizontal axis, J Jump, S Switch, s SwitchInverse, T Transform, V ValidTransformation,
    // C Cancel, B CancelTetra, M Mirror, < RotationLeft, > RotationRight, H Explications (the first
    // key of a level closes its hint), W a longer wait (ice).
    public static void Play(string keys)
    {
        foreach (char k in keys)
            Do(k == 'W' ? "wait 2" : (k == 'R' || k == 'L' ? "axis Horizontal " + (k == 'R' ? "1" : "-1") + " 0.02" : "press " + k switch { 'J' => "Jump", 'S' => "Switch",
                's' => "SwitchInverse", 'T' => "Transform", 'V' => "ValidTransformation", 'C' => "Cancel", 'B' => "CancelTetra", 'M' => "Mirror",
                '<' => "RotationLeft", '>' => "RotationRight", _ => "Explications" }) + "\nwait 1.6");
    }

    public static string Output(Action run)
    {
        StringWriter w = new StringWriter();
        TextWriter before = Console.Out;
        Console.SetOut(w);
        try { run(); }
        finally { Console.SetOut(before); }
        return w.ToString();
    }

    public static GameObject Find(string name)
    {
        return Program.Find(name);
    }

    public static bool Shown(string name)
    {
        return Find(name).activeInHierarchy;
    }

    public static string Text(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    public static AudioSource Playing()
    {
        return Array.Find(MusicManager.instance.audioSources, a => a.isPlaying);
    }
}
