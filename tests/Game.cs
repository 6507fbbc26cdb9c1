using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The program started fresh in-process, on its own data folder, with the scenes Program registers.
public static class Game
{
    public static string folder;

    // Starts at scene 0, or at a given scene; edit prepares the save found there (a new one otherwise);
    // server replaces the leaderboard stand-in's address.
    public static void Start(int scene = 0, Action<SaveState> edit = null, string server = null)
    {
        folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Restart(scene, edit, server);
    }

    // The program started again on the same data folder.
    public static void Restart(int scene = 0, Action<SaveState> edit = null, string server = null)
    {
        Host.Reset();
        Program.Setup(folder, server);
        if (edit != null)
        {
            SaveState save = new SaveState();
            edit(save);
            PlayerPrefs.SetString("save", save.serialize());
        }
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    public static GameObject Find(string name)
    {
        return Program.Find(name);
    }

    public static void Click(string name)
    {
        Assert.True(Host.Click(Find(name)), name + " is not clickable");
        Host.Step();
    }
}
