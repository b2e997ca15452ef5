// The start: does the Unity player's part and no more. It sets the save folder, loads scene 0 and runs frames, and reads
// what a player and a phone do from standard input, one command a line: click <path> [method], tap <x> <y>, type <path> <text>,
// clear <path>, drag <path> <value>, key <name>, wait <seconds>, pause <seconds>, network on|off, screen, quit.
// Only what is shown can be pressed, typed into or dragged; copies of one template under one parent are named "Name", "Name#2"...
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        // With no argument the save folder is "save" under the working directory. It is made
        // absolute before use.
        Engine.DataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        // Creating a folder that already exists does nothing, so a later run keeps the earlier
        // save.
        Directory.CreateDirectory(Engine.DataPath);
        SceneManager.LoadScene(0);
        // One frame runs before the first command so that scene 0's objects exist to be found.
        Engine.Step();
        string line;
        // Reading ends at quit or at the end of input, whichever comes first.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
        return 0;
    }

    // one command line, then a frame
    public static void Command(string line)
    {
        // Repeated spaces are dropped, so a path cannot hold a space. "type" reads its text from
        // the raw line instead.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank line prints nothing and runs no frame.
        if (words.Length == 0)
        {
            return;
        }
        // The echo comes before any reply, so each block of output starts with its command.
        Console.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "click":
                Click(words);
                break;
            case "tap":
                if (Camera.main == null)
                {
                    Console.WriteLine("no camera is on: the touch reaches nothing");
                    break;
                }
                // Tap coordinates are world units at depth 0, turned into screen pixels through
                // the main camera. The press and the release fall in separate frames, and one more
                // frame runs after the release.
                Input.SimulatePress(Camera.main.WorldToScreenPoint(new Vector3(Number(words, 1), Number(words, 2), 0f)));
                Engine.Step();
                Input.SimulateRelease();
                break;
            case "type":
                Type(words, line);
                break;
            case "clear":
                Type(words, null);
                break;
            case "drag":
                Drag(words);
                break;
            case "key":
                KeyCode key;
                if (words.Length > 1 && Enum.TryParse(words[1], true, out key))
                {
                    Input.SimulateKey(key);
                }
                else
                {
                    Console.WriteLine("keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))));
                }
                break;
            case "wait":
                Engine.Run(Number(words, 1));
                break;
            case "pause":
                Engine.Background(Number(words, 1));
                break;
            case "network":
                // Only "off" sets the variable to 1. "on", any other word, or no word removes it.
                Environment.SetEnvironmentVariable("GAME_OFFLINE", words.Length > 1 && words[1] == "off" ? "1" : null);
                break;
            case "screen":
                Screen();
                break;
            case "quit":
                Engine.Quit();
                break;
            default:
                Console.WriteLine("commands: click <path> [method] | tap <x> <y> | type <path> <text> | clear <path> | drag <path> <value> | key <name> | wait <seconds> | pause <seconds> | network on|off | screen | quit");
                break;
        }
        // Every command, unknown ones included, advances exactly one frame after its own work.
        Engine.Step();
    }

    // the object at the path of the command, if it is shown
    static GameObject Shown(string[] words)
    {
        GameObject target = words.Length > 1 ? Engine.Find(words[1]) : null;
        if (target == null || !target.activeInHierarchy)
        {
            Console.WriteLine((target == null ? "no object at " : "not shown: ") + (words.Length > 1 ? words[1] : "(no path)"));
            return null;
        }
        return target;
    }

    /// <summary>
    /// A method name after the path is sent as a message. Otherwise a tk2d item gets a simulated
    /// click, and any other object receives "OnClick".
    /// </summary>
    static void Click(string[] words)
    {
        GameObject target = Shown(words);
        if (target == null)
        {
            return;
        }
        tk2dUIItem item = target.GetComponent<tk2dUIItem>();
        if (words.Length > 2)
        {
            target.SendMessage(words[2]);
        }
        else if (item != null)
        {
            item.SimulateClick();
        }
        else
        {
            target.SendMessage("OnClick");
        }
    }

    // keys typed into the input field at that path: the rest of the line after the path, or (no line) the delete key until it is empty
    static void Type(string[] words, string line)
    {
        GameObject target = Shown(words);
        if (target == null)
        {
            return;
        }
        UnityEngine.UI.InputField field = target.GetComponent<UnityEngine.UI.InputField>();
        if (field == null)
        {
            Console.WriteLine("no input field at " + words[1]);
            return;
        }
        if (line == null)
        {
            // One backspace is typed for each character now in the field.
            field.SimulateTyping(new string('\b', field.text.Length));
            return;
        }
        // Example: "type Form/Name  Ann Lee" leaves "  Ann Lee" after the path. Dropping one
        // separator types " Ann Lee", so every later space is kept.
        string rest = line.Trim();
        rest = rest.Substring(rest.IndexOf(words[1], StringComparison.Ordinal) + words[1].Length);
        field.SimulateTyping(rest.Length > 0 ? rest.Substring(1) : rest);
    }

    // the slider at that path dragged to a value from 0 to 1
    static void Drag(string[] words)
    {
        GameObject target = Shown(words);
        if (target == null)
        {
            return;
        }
        tk2dUIScrollbar slider = target.GetComponent<tk2dUIScrollbar>();
        if (slider == null)
        {
            Console.WriteLine("no slider at " + words[1]);
            return;
        }
        // A missing or unreadable value drags to 0.
        slider.SimulateDrag(Number(words, 2));
    }

    // what is shown: texts and input fields with their text, the buttons that can be pressed
    static void Screen()
    {
        foreach (GameObject root in Engine.Roots)
        {
            // Inactive children are skipped, so only shown objects are listed.
            foreach (Component c in root.GetComponentsInChildren<Component>())
            {
                // Each component is checked on its own, so one object can print both a text line
                // and a button line.
                string text = c is tk2dTextMesh ? ((tk2dTextMesh)c).text : c is UnityEngine.UI.Text ? ((UnityEngine.UI.Text)c).text
                    : c is UnityEngine.UI.InputField ? "[" + ((UnityEngine.UI.InputField)c).text + "]" : null;
                if (text != null)
                {
                    Console.WriteLine(Engine.PathOf(c.gameObject) + ": " + text);
                }
                else if (c is tk2dUIItem && ((tk2dUIItem)c).enabled)
                {
                    Console.WriteLine(Engine.PathOf(c.gameObject) + " (button)");
                }
            }
        }
    }

    /// <summary>
    /// A missing or unreadable number counts as 0. The machine's locale is ignored: "0.5" is one
    /// half everywhere, and "1,000" is 1000.
    /// </summary>
    static float Number(string[] words, int index)
    {
        float value;
        if (words.Length <= index)
        {
            return 0f;
        }
        if (!float.TryParse(words[index], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
        {
            Console.WriteLine("not a number: " + words[index]);
            return 0f;
        }
        return value;
    }
}
