/*
 * Drives the UI in real time from text commands. Main builds the root through Boot.Start, a
 * background thread copies standard input into a blocking collection, and the main thread calls
 * Engine.Step once per iteration and sleeps to keep pace. A line is taken only when no wait is
 * pending and the gesture queue is empty, so a press or drag ends before the next command runs.
 * Find and Lookup turn a path into an active object under root, and Describe renders the tree for
 * show.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the player loop in real time and takes typed commands on standard input, one a line:
/// click PATH, press PATH SECONDS, drag PATH DX DY, type PATH TEXT (an input field's text, or a
/// dropdown's option number), wait SECONDS, show, quit. PATH is an object path under the UI root;
/// a part NAME[N] is the N-th child of that name.
/// </summary>
public static class Program
{
    static GameObject root;
    /// <summary>A press or drag in progress: one step before each frame; commands wait for it.</summary>
    static readonly Queue<Action> gesture = new Queue<Action>();

    public static int Main(string[] args)
    {
        root = Boot.Start();
        var lines = new BlockingCollection<string>();
        // ReadLine blocks, so input is read off the main thread. IsBackground lets the process
        // exit while this thread still waits, and CompleteAdding at end of input is what lets the
        // loop see IsCompleted.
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
            // Commands run back to back with no frame between them, so clicks and types on
            // consecutive lines act in the same frame gap.
            if (waitLeft <= 0 && gesture.Count == 0 && lines.TryTake(out string command))
            {
                if (!Run(command.Trim(), ref waitLeft))
                    return 0;
                continue;
            }
            // This is true only once input has ended and every line is taken, so the last wait and
            // gesture play out before the exit.
            if (waitLeft <= 0 && gesture.Count == 0 && lines.IsCompleted)
                return 0;
            if (gesture.Count > 0)
                gesture.Dequeue()();
            Engine.Step();
            waitLeft -= Engine.FrameTime;
            frameEnd += Engine.FrameTime;
            // frameEnd is the ideal real time at the end of this frame. The loop sleeps the
            // difference and skips sleeping when behind, to catch up. At a frame time of 0.02 s,
            // after three frames with 45 ms elapsed it sleeps 15 ms.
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
        // The split makes at most three parts, so the third keeps the rest of the line, spaces
        // included, for type TEXT.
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
                // click takes everything after the verb as the path, so that path may contain
                // spaces.
                if (parts.Length < 2)
                    Console.WriteLine("usage: click PATH");
                else if (Find(command.Substring(6).Trim()) is GameObject target)
                    Engine.Click(target);
                break;
            case "press":
                if (parts.Length < 3 || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float held))
                    Console.WriteLine("usage: press PATH SECONDS");
                else if (Find(parts[1]) is GameObject pressed)
                {
                    gesture.Enqueue(() => Engine.Press(pressed));
                    // Release runs max(1, round(held / FrameTime)) frames after Press. Holding 0.5
                    // s at a frame time of 0.02 s gives 25 frames, 24 of them empty steps.
                    for (int i = 1; i < Math.Max(1, (int)Math.Round(held / Engine.FrameTime)); i++)
                        gesture.Enqueue(() => { });
                    gesture.Enqueue(Engine.Release);
                }
                break;
            case "drag":
                string[] drag = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (drag.Length < 4 || !float.TryParse(drag[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                    || !float.TryParse(drag[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                    Console.WriteLine("usage: drag PATH DX DY");
                else if (Find(drag[1]) is GameObject dragged)
                {
                    // Down, then the move spread over DragFrames frames, then up.
                    gesture.Enqueue(() => Engine.Press(dragged));
                    // DX and DY are totals split evenly, so drag 90 0 moves 10 per step over nine
                    // steps.
                    for (int i = 0; i < DragFrames; i++)
                        gesture.Enqueue(() => Engine.Drag(new Vector3(dx / DragFrames, dy / DragFrames, 0)));
                    gesture.Enqueue(Engine.Release);
                }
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
                Console.WriteLine("commands: click PATH | press PATH SECONDS | drag PATH DX DY | type PATH TEXT | wait SECONDS | show | quit");
                break;
        }
        return true;
    }

    const int DragFrames = 9;

    /// <summary>
    /// A missing or inactive object is reported and gives null, so the command then does nothing.
    /// </summary>
    static GameObject Find(string path)
    {
        Transform t = Lookup(root.transform, path);
        if (t == null || !t.gameObject.activeInHierarchy)
        {
            Console.WriteLine("no active object " + path);
            return null;
        }
        return t.gameObject;
    }

    /// <summary>The object at PATH under from, where a part NAME[N] is the N-th child named NAME (from 1).</summary>
    public static Transform Lookup(Transform from, string path)
    {
        foreach (string part in path.Split('/'))
        {
            string name = part;
            // open > 0 keeps a name that starts with '[' literal. A failed TryParse sets n to 0,
            // so the else restores 1 and the whole part becomes the name.
            int n = 1, open = part.LastIndexOf('[');
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out n))
                name = part.Substring(0, open);
            else
                n = 1;
            Transform next = null;
            // The matching child that counts n down to 0 is taken, so Button[2] picks the second
            // child named Button. An N of 0 or less never reaches 0, so the path fails.
            for (int i = 0; i < from.childCount && next == null; i++)
                if (from.GetChild(i).name == name && --n == 0)
                    next = from.GetChild(i);
            if ((from = next) == null)
                return null;
        }
        return from;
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
        // activeSelf false skips the object and its whole subtree.
        if (!t.gameObject.activeSelf)
            return;
        sb.Append(' ', depth * 2).Append(t.name);
        var text = t.GetComponent<Text>();
        // Newlines are escaped so each object stays on one output line.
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
