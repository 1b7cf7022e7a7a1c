using System;
using System.Linq;
using IxreLor.Console;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the start's scenes through the stand-in's frames, as the host does.</summary>
static class Game
{
    public const float Frame = 1 / 60f;

    /// <summary>A fresh run in the named scene, past its first Start, with pads 1 to <paramref name="pads"/> plugged.</summary>
    public static void Load(string scene, int pads = 0, int players = 4)
    {
        Engine.Reset();
        PlayerPrefs.SetInt("playernum", players);
        for (int n = 1; n <= pads; n++) Pad(n).IsConnected = true;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Run(2 * Frame);
    }

    public static GamePadState Pad(int n) => GamePad.GetState((PlayerIndex)(n - 1));
    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Frame); i > 0; i--) Engine.Frame(Frame);
    }
    public static GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);
    public static T Get<T>(string name) => Find(name).GetComponent<T>();
    public static ConsoleManager Console => UnityEngine.Object.FindObjectsOfType<ConsoleManager>()[0];

    public static void Press(KeyCode key)
    {
        Input.keysDown.Add(key);
        Engine.Frame(Frame);
    }

    /// <summary>Types a line in one frame and presses Enter in the next; returns what the console added.</summary>
    public static string Type(string line)
    {
        ConsoleManager console = Console;
        string before = console.message.text;
        Input.inputString = line;
        Engine.Frame(Frame);
        Press(KeyCode.Return);
        return console.message.text.StartsWith(before) ? console.message.text.Substring(before.Length) : console.message.text;
    }
}
