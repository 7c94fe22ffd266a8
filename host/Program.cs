// The host: Unity's part, no game logic. Runs the frame loop with simulated time and turns typed
// commands into the input Unity and NGUI's camera would send: tap, wait, key, stick, show, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Host
{
    public const float Frame = 1f / 30f;

    // A fresh run of the game: the engine and the game's statics back to their start, then the
    // scene built and its first frame (the Starts) run.
    public static void Start()
    {
        EngineHost.Reset();
        ResetStatics();
        Scene.Build();
        Step();
    }

    // The game's static fields as they were at the first start (lists and dictionaries with
    // their items), put back at each later start, as a new process would have them.
    static List<(FieldInfo field, object value, object[] items)> statics;

    static void ResetStatics()
    {
        if (statics == null)
        {
            statics = new List<(FieldInfo, object, object[])>();
            foreach (var t in typeof(GameCore.Common.StateMachine).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    var v = f.GetValue(null);
                    object[] items = v is IDictionary d ? d.Keys.Cast<object>().Select(k => (object)new DictionaryEntry(k, d[k])).ToArray()
                        : v is IList l && !(v is Array) ? l.Cast<object>().ToArray() : null;
                    statics.Add((f, v, items));
                }
            }
            return;
        }
        foreach (var (f, v, items) in statics)
        {
            if (!f.IsInitOnly) f.SetValue(null, v);
            if (v is IDictionary d)
            {
                d.Clear();
                foreach (DictionaryEntry e in items) d[e.Key] = e.Value;
            }
            else if (items != null)
            {
                var l = (IList)v;
                l.Clear();
                foreach (var e in items) l.Add(e);
            }
        }
    }

    public static void Step()
    {
        // A moment of real time, so that the web requests of the game come in as they would.
        Thread.Sleep(2);
        EngineHost.Step(Frame);
    }

    public static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Frame); i > 0 && !Application.isQuitting; i--) Step();
    }

    // A touch on the object, as NGUI's camera sends it: OnPress(true), a frame with the finger
    // down, then OnPress(false) and OnClick, and a frame.
    public static bool Tap(string path)
    {
        var g = GameObject.Find(path.StartsWith("/") ? path : "/" + path);
        if (g == null) return false;
        UICamera.currentTouchID = -1;
        Input.SetMouseButton(0, true);
        g.transform.SendMessage("OnPress", true);
        Step();
        Input.SetMouseButton(0, false);
        g.transform.SendMessage("OnPress", false);
        g.transform.SendMessage("OnClick");
        Step();
        return true;
    }

    // A key pressed for one frame.
    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Step();
        Input.ReleaseKey(key);
    }

    public static void Stick(float x, float y) { UIJoyStick.heldPosition = new Vector2(x, y); }

    // The active objects under /UI Root that show a text or take a tap, as an indented tree.
    public static string Show()
    {
        var sb = new StringBuilder();
        var root = GameObject.Find("/UI Root");
        if (root != null) Print(root.transform, 0, sb);
        return sb.ToString();
    }

    static bool Print(Transform t, int depth, StringBuilder sb)
    {
        var g = t.gameObject;
        if (!g.activeInHierarchy) return false;
        var label = g.GetComponent<UILabel>();
        string text = label != null && label.text.Trim() != "" ? ": " + label.text.Replace("\n", " / ") : "";
        bool button = g.GetComponent<UIButton>() != null || Scene.Get(g, "GalvaroSimpleButton") != null;
        var inner = new StringBuilder();
        bool any = false;
        foreach (Transform ch in t) any |= Print(ch, depth + 1, inner);
        if (!any && !button && text == "") return false;
        sb.Append(' ', 2 * depth).Append(g.name).Append(button ? " [tap]" : "").AppendLine(text);
        sb.Append(inner);
        return true;
    }

    // Runs one command line; false once the host should end.
    public static bool Run(string line)
    {
        var p = line.Trim().Split(new[] { ' ' }, 2);
        string arg = p.Length > 1 ? p[1].Trim() : "";
        switch (p[0])
        {
            case "tap":
                if (!Tap(arg)) Console.WriteLine("Host: nothing active at " + arg);
                break;
            case "wait":
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "key":
                Key((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                break;
            case "stick":
                var xy = arg.Split(' ');
                Stick(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("Host: unknown command " + p[0]);
                break;
        }
        return !Application.isQuitting;
    }
}

static class Program
{
    static int Main()
    {
        Host.Start();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            if (!Host.Run(line)) break;
        }
        return 0;
    }
}
