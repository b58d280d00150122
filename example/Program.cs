/*
 * Runs the game without a screen: Main builds a scene, starts a thread that queues each line of
 * standard input, then loops forever, taking at most one queued command per pass and calling
 * Engine.Run(0) after it. Do splits a command into words and acts on controls found by Find,
 * advancing game time with Engine.Run for key and wait. Show lists the visible texts and controls,
 * indented by depth. When input ends, a "quit" is queued, and that ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using SoftMasking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Does the engine's part: builds the scene, runs the frame loop in real time and passes on the
/// player's commands, one a line from standard input. With "test-scene" it builds the
/// conversation test scene instead.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        SurveyServer server = null;
        // The test scene runs without the survey server.
        if (args.Contains("test-scene"))
            TestScene.Build();
        else
        {
            // A server that fails to start is reported, and the game runs on with server left
            // null.
            try { server = new SurveyServer(API.BaseUrl); }
            catch (Exception e) { Console.WriteLine("Survey server not started at " + API.BaseUrl + ": " + e.Message); }
            GameScene.Build();
        }
        var commands = new BlockingCollection<string>();
        // A background thread does not keep the process alive, and at end of input it queues
        // "quit" so the loop stops.
        new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();
        while (true)
        {
            string command;
            // TryTake does not wait, so frames keep running with no input; only quit makes Do
            // return false.
            if (commands.TryTake(out command) && !Do(command)) break;
            Engine.Run(0);
        }
        if (server != null) server.Dispose();
        return 0;
    }

    /// <summary>Carries out one command; false once the game quits.</summary>
    public static bool Do(string line)
    {
        Console.WriteLine("> " + line);
        // At most three words: "type Name Anna Berg" gives arg "Name" and rest "Anna Berg", so the
        // last argument keeps its spaces.
        var words = line.Trim().Split(new[] { ' ' }, 3);
        var arg = words.Length > 1 ? words[1] : "";
        var rest = words.Length > 2 ? words[2] : "";
        switch (words[0])
        {
            case "tap":
                var target = Find(arg);
                if (target == null) Console.WriteLine("Nothing to tap named " + arg);
                else if (target.GetComponent<Button>() is Button b) { if (b.interactable) b.onClick.Invoke(); }
                else if (target.GetComponent<Toggle>() is Toggle t) t.isOn = !t.isOn;
                else if (target.GetComponent<Switch>() is Switch s) s.isOn = !s.isOn;
                break;
            // type, slide and choose use Find's result directly, so arg must name an active
            // control of the right kind.
            case "type": Find(arg).GetComponent<InputField>().text = rest; break;
            // The invariant culture reads "2.5" the same way whatever the machine's locale is.
            case "slide": Find(arg).GetComponent<Slider>().value = float.Parse(rest, CultureInfo.InvariantCulture); break;
            case "choose":
                var chosen = Find(arg);
                // A ScrollSnap turns to the page; anything else is taken as a Dropdown and gets
                // the index as its value.
                if (chosen.GetComponent<ScrollSnap>() is ScrollSnap snap) snap.ChangePage(int.Parse(rest));
                else chosen.GetComponent<Dropdown>().value = int.Parse(rest);
                break;
            case "key":
                // "key Space 0.5" holds Space down for 0.5 of game time, then releases it; with no
                // time given it is held for one Run(0).
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg);
                Input.SetKey(key, true);
                Engine.Run(rest == "" ? 0 : float.Parse(rest, CultureInfo.InvariantCulture));
                Input.SetKey(key, false);
                break;
            case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "show": Console.Write(Show()); break;
            case "pause": Engine.SendMessage("OnApplicationPause", true); break;
            case "resume": Engine.SendMessage("OnApplicationPause", false); break;
            // The game is told it quits before the loop ends.
            case "quit": Engine.SendMessage("OnApplicationQuit"); return false;
            case "": break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return true;
    }

    /// <summary>The active object of that name that can be tapped or filled in.</summary>
    static GameObject Find(string name)
    {
        // Among active controls with the same name, the last one that Engine.Objects returns is
        // taken.
        return Engine.Objects().LastOrDefault(g => g.name == name && g.activeInHierarchy &&
            (g.GetComponent<Button>() || g.GetComponent<Toggle>() || g.GetComponent<Switch>() || g.GetComponent<InputField>() || g.GetComponent<Slider>() || g.GetComponent<Dropdown>() || g.GetComponent<ScrollSnap>()));
    }

    /// <summary>The texts and controls of the active objects, in hierarchy order, leaving out what sits under a CanvasGroup of alpha 0.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        foreach (var g in Engine.Objects().Where(g => g.activeInHierarchy))
        {
            if (Hidden(g)) continue;
            string shown = null;
            // A button shows its "Label" child's text; TrimEnd drops the trailing space when that
            // text is empty, giving "[Answer1]".
            if (g.GetComponent<Button>()) shown = ("[" + g.name + "] " + g.transform.Cast<Transform>().Where(c => c.name == "Label").Select(c => c.GetComponent<Text>().text).FirstOrDefault()).TrimEnd();
            else if (g.GetComponent<Toggle>() is Toggle t) shown = "[" + g.name + ": " + (t.isOn ? "on" : "off") + "]";
            else if (g.GetComponent<Switch>() is Switch s) shown = "[" + g.name + ": " + (s.isOn ? "on" : "off") + "]";
            else if (g.GetComponent<Slider>() is Slider sl) shown = g.name + ": " + sl.value;
            else if (g.GetComponent<Dropdown>() is Dropdown d) shown = g.name + ": " + d.options[d.value].text;
            else if (g.GetComponent<ScrollSnap>() is ScrollSnap snap) shown = g.name + ": " + g.transform.GetChild(snap.CurrentPage()).name;
            else if (g.GetComponent<InputField>() is InputField i) shown = g.name + ": [" + i.text + "]";
            else if (g.GetComponent<Text>() is Text x && x.text != "" && g.name != "Label") shown = g.name + ": " + x.text;
            else if (g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI m && !string.IsNullOrEmpty(m.text)) shown = g.name + ": " + m.text;
            // Two spaces for each ancestor, so a scene root is not indented.
            if (shown != null) screen.AppendLine(new string(' ', 2 * Depth(g)) + shown);
        }
        return screen.ToString();
    }

    static bool Hidden(GameObject g)
    {
        // The object itself and every ancestor are checked.
        for (var t = g.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup c && c.alpha == 0) return true;
        return false;
    }

    static int Depth(GameObject g)
    {
        int depth = 0;
        // Counts the parents above the object; a root object gets 0.
        for (var t = g.transform.parent; t != null; t = t.parent) depth++;
        return depth;
    }
}
