// The start: does the Unity player's part and no more. It sets the save folder, loads scene 0 and runs frames,
// and reads touches from standard input, one command a line: click <path> [method], tap <x> <y>, type <path> <text>, wait <seconds>, screen, quit.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Engine.DataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Directory.CreateDirectory(Engine.DataPath);
        SceneManager.LoadScene(0);
        Engine.Step();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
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
                    Input.SimulatePress(Camera.main.WorldToScreenPoint(new Vector3(Number(words, 1), Number(words, 2), 0f)));
                    Engine.Step();
                    Input.SimulateRelease();
                    break;
                case "type":
                    Type(words, line);
                    break;
                case "wait":
                    Engine.Run(Number(words, 1));
                    break;
                case "screen":
                    foreach (GameObject root in Engine.Roots)
                    {
                        foreach (tk2dTextMesh text in root.GetComponentsInChildren<tk2dTextMesh>())
                        {
                            Console.WriteLine(Engine.PathOf(text.gameObject) + ": " + text.text);
                        }
                    }
                    break;
                case "quit":
                    Engine.Quit();
                    break;
                default:
                    Console.WriteLine("commands: click <path> [method] | tap <x> <y> | type <path> <text> | wait <seconds> | screen | quit");
                    break;
            }
            Engine.Step();
        }
        return 0;
    }

    static void Click(string[] words)
    {
        GameObject target = words.Length > 1 ? Engine.Find(words[1]) : null;
        if (target == null)
        {
            Console.WriteLine("no object at " + (words.Length > 1 ? words[1] : "(no path)"));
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

    // keys typed into the input field at that path: the rest of the line after the path
    static void Type(string[] words, string line)
    {
        GameObject target = words.Length > 1 ? Engine.Find(words[1]) : null;
        UnityEngine.UI.InputField field = target != null ? target.GetComponent<UnityEngine.UI.InputField>() : null;
        if (field == null)
        {
            Console.WriteLine("no input field at " + (words.Length > 1 ? words[1] : "(no path)"));
            return;
        }
        string rest = line.Trim();
        rest = rest.Substring(rest.IndexOf(words[1], StringComparison.Ordinal) + words[1].Length);
        field.SimulateTyping(rest.Length > 0 ? rest.Substring(1) : rest);
    }

    static float Number(string[] words, int index)
    {
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0f;
    }
}
