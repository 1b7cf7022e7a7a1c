/*
 * Drives the game from text commands. Main registers the scenes, queues scene 0 and runs one
 * frame. It then hands each stdin line to Run and prints whatever text the console's message has
 * gained. Run picks a command by its first word: it steps frames, sets pad state through Pad,
 * presses UI controls found by object name, lists the scene with Show, or types the line as
 * keyboard text. Every path except wait ends with one more frame, so a line's effect is in place
 * before the console is read.
 */
using System;
using System.Globalization;
using System.Linq;
using IxreLor.Console;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;

/// <summary>
/// The start: plays the engine's host. It loads scene 0, runs frames of 1/60 s and reads stdin
/// lines (see the README); other lines are typed on the keyboard and ended with Enter. It prints
/// the log and the console's new text, and ends when the game quits or stdin ends.
/// </summary>
public static class Program
{
    /// <summary>
    /// The wait command turns seconds into frames with a literal 60, so it agrees with this value
    /// only while this stays 1/60 s.
    /// </summary>
    const float FrameTime = 1 / 60f;
    /// <summary>
    /// The console text as of the last output; each loop compares against it to print only what was
    /// added.
    /// </summary>
    static string consoleText = "";

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        // LoadScene only queues the scene, so one frame is run to build it before the first
        // command.
        Engine.Frame(FrameTime);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
            // With no ConsoleManager in the scene the old text is kept, so nothing is printed.
            string text = UnityEngine.Object.FindObjectsOfType<ConsoleManager>().FirstOrDefault()?.message.text ?? consoleText;
            // If the new text extends the old, only the added part is printed: old "a" and new
            // "a\nb" print "b". Any other change prints the whole text, with leading newlines
            // trimmed.
            if (text != consoleText) Console.WriteLine(text.StartsWith(consoleText) ? text.Substring(consoleText.Length).TrimStart('\n') : text.TrimStart('\n'));
            consoleText = text;
        }
    }

    static GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);

    static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        // A known verb with the wrong number of words, or pick on an object without a Dropdown,
        // matches no branch and is typed as text like any other line.
        if (verb == "wait" && words.Length == 2)
        {
            // Seconds are rounded to whole frames, so "wait 0.5" runs 30. The loop stops early if
            // the game quits, and the command returns before the closing frame.
            for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); i > 0 && !Application.quitRequested; i--) Engine.Frame(FrameTime);
            return;
        }
        // The pad number is 1-based on the line and 0-based for Pad; any further words are parsed
        // as invariant-culture floats.
        if (verb == "pad" && words.Length >= 3) Pad(int.Parse(words[1]) - 1, words[2].ToLower(), words.Skip(3).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray());
        else if (verb == "click" && words.Length == 2)
        {
            GameObject go = Find(words[1]);
            // A Button wins over a Toggle on the same object; a toggle is flipped rather than
            // clicked.
            if (go?.GetComponent<Button>() is Button b) b.onClick.Invoke();
            else if (go?.GetComponent<Toggle>() is Toggle t) t.isOn = !t.isOn;
            else Console.WriteLine("No active button or toggle named " + words[1]);
        }
        else if (verb == "pick" && words.Length == 3 && Find(words[1])?.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(words[2]);
        else if (line == "show") Show();
        else if (line == "`")
        {
            // The backquote is sent both as a key press and as typed text, with no Enter.
            Input.keysDown.Add(KeyCode.BackQuote);
            Input.inputString = "`";
        }
        else
        {
            // The text is set for one frame and Return is added only on the next, so the text is
            // in place before the Enter press is seen.
            Input.inputString = line;
            Engine.Frame(FrameTime);
            Input.keysDown.Add(KeyCode.Return);
        }
        Engine.Frame(FrameTime);
    }

    /// <summary>pad N plug | unplug | A B X Y Start Up Down [0 releases] | left X Y | right X Y | trigger V</summary>
    static void Pad(int index, string control, float[] values)
    {
        // The pad's name is removed first so repeated commands never list it twice; every control
        // except unplug adds it back below.
        Input.joystickNames.Remove("XInput Pad " + (index + 1));
        if (control == "unplug")
        {
            GamePad.Reset(index);
            return;
        }
        GamePadState s = GamePad.GetState((PlayerIndex)index);
        s.IsConnected = true;
        Input.joystickNames.Add("XInput Pad " + (index + 1));
        // Buttons are pressed unless the first value is 0: "pad 1 a" presses A and "pad 1 a 0"
        // releases it.
        ButtonState held = values.Length > 0 && values[0] == 0 ? ButtonState.Released : ButtonState.Pressed;
        // An unknown control only marks the pad connected; left and right read two values and
        // trigger reads one.
        switch (control)
        {
            case "a": s.Buttons.A = held; break;
            case "b": s.Buttons.B = held; break;
            case "x": s.Buttons.X = held; break;
            case "y": s.Buttons.Y = held; break;
            case "start": s.Buttons.Start = held; break;
            case "up": s.DPad.Up = held; break;
            case "down": s.DPad.Down = held; break;
            case "left": s.ThumbSticks.Left.X = values[0]; s.ThumbSticks.Left.Y = values[1]; break;
            case "right": s.ThumbSticks.Right.X = values[0]; s.ThumbSticks.Right.Y = values[1]; break;
            case "trigger": s.Triggers.Right = values[0]; break;
        }
    }

    static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            // Multi-line text is printed on one line, with its newlines turned into " | ".
            string extra = go.GetComponent<Text>() is Text t && t.text != "" ? " \"" + t.text.Replace("\n", " | ") + "\"" : "";
            if (go.GetComponent<Slider>() is Slider s) extra += " value " + s.value.ToString("F1", CultureInfo.InvariantCulture);
            if (go.GetComponent<AudioSource>() is AudioSource a && a.isPlaying) extra += " playing " + a.clip?.name;
            Console.WriteLine("  " + go.name + " " + go.transform.position + extra);
        }
        // A pad is listed only while the sum of its two vibration values is above zero.
        for (int i = 0; i < 4; i++)
            if (GamePad.vibration[i, 0] + GamePad.vibration[i, 1] > 0) Console.WriteLine("  pad " + (i + 1) + " rumbles " + GamePad.vibration[i, 0] + " " + GamePad.vibration[i, 1]);
    }
}
