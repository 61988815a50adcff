using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the player loop in real time and takes typed commands on standard input, one a line:
/// click PATH, type PATH TEXT (an input field's text, or a dropdown's option number), wait SECONDS,
/// show, quit. PATH is an object path under the UI root.
/// </summary>
public static class Program
{
    static GameObject root;

    public static int Main(string[] args)
    {
        root = Boot.Start();
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var clock = Stopwatch.StartNew();
        double frameEnd = 0;
        float waitLeft = 0;
        while (true)
        {
            if (waitLeft <= 0 && lines.TryTake(out string command))
            {
                if (!Run(command.Trim(), ref waitLeft))
                    return 0;
                continue;
            }
            if (waitLeft <= 0 && lines.IsCompleted)
                return 0;
            Engine.Step();
            waitLeft -= Engine.FrameTime;
            frameEnd += Engine.FrameTime;
            int sleep = (int)(frameEnd * 1000 - clock.ElapsedMilliseconds);
            if (sleep > 0)
                Thread.Sleep(sleep);
        }
    }

    /// <summary>Runs one command; false ends the program.</summary>
    static bool Run(string command, ref float waitLeft)
    {
        if (command.Length == 0 || command.StartsWith("#"))
            return true;
        string[] parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "quit":
                return false;
            case "show":
                Show();
                break;
            case "wait":
                if (parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    waitLeft = seconds;
                else
                    Console.WriteLine("usage: wait SECONDS");
                break;
            case "click":
                if (parts.Length < 2)
                    Console.WriteLine("usage: click PATH");
                else if (Find(command.Substring(6).Trim()) is GameObject target)
                    Engine.Click(target);
                break;
            case "type":
                if (parts.Length < 2)
                    Console.WriteLine("usage: type PATH TEXT");
                else if (Find(parts[1]) is GameObject field)
                {
                    var input = field.GetComponent<InputField>();
                    var dropdown = field.GetComponent<Dropdown>();
                    if (input != null)
                        input.text = parts.Length > 2 ? parts[2] : "";
                    else if (dropdown != null && parts.Length > 2 && int.TryParse(parts[2], out int option))
                        dropdown.value = option;
                    else
                        Console.WriteLine("not an input field or dropdown (option number): " + parts[1]);
                }
                break;
            default:
                Console.WriteLine("commands: click PATH | type PATH TEXT | wait SECONDS | show | quit");
                break;
        }
        return true;
    }

    static GameObject Find(string path)
    {
        Transform t = root.transform.Find(path);
        if (t == null || !t.gameObject.activeInHierarchy)
        {
            Console.WriteLine("no active object " + path);
            return null;
        }
        return t.gameObject;
    }

    /// <summary>Prints the active screens as a tree with texts and toggle states.</summary>
    public static string Describe(Transform t)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < t.childCount; i++)
            Describe(t.GetChild(i), 0, sb);
        return sb.ToString();
    }

    static void Describe(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf)
            return;
        sb.Append(' ', depth * 2).Append(t.name);
        var text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text))
            sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null)
            sb.Append(toggle.isOn ? " [on]" : " [off]");
        var input = t.GetComponent<InputField>();
        if (input != null)
            sb.Append(" <").Append(input.text).Append('>');
        var dropdown = t.GetComponent<Dropdown>();
        if (dropdown != null)
            sb.Append(" <").Append(dropdown.value).Append('>');
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            Describe(t.GetChild(i), depth + 1, sb);
    }

    static void Show()
    {
        Console.Write(Describe(root.transform));
        Console.Out.Flush();
    }
}
