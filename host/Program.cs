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
    // their items, reactive cells as new cells with their first value, the game's own objects made
    // anew), put back at each later start, as a new process would have them.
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
                    object[] items = IsCell(v) ? new[] { v.GetType().GetProperty("value").GetValue(v) }
                        : IsPlain(v) ? new[] { New(v) }
                        : v is IDictionary d ? d.Keys.Cast<object>().Select(k => (object)new DictionaryEntry(k, d[k])).ToArray()
                        : v is IList l && !(v is Array) ? l.Cast<object>().ToArray() : null;
                    statics.Add((f, v, items));
                }
            }
            return;
        }
        foreach (var (f, v, items) in statics)
        {
            if (!f.IsInitOnly) f.SetValue(null, v);
            if (IsCell(v) && !f.IsInitOnly)
            {
                // A new cell, without the listeners of the earlier run.
                var cell = Activator.CreateInstance(v.GetType());
                cell.GetType().GetProperty("value").SetValue(cell, items[0]);
                f.SetValue(null, cell);
            }
            else if (IsPlain(v))
            {
                if (!f.IsInitOnly) f.SetValue(null, New(items[0]));
            }
            else if (v is IDictionary d)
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

    static bool IsPlain(object v)
    {
        return v != null && v.GetType().Assembly == typeof(GameCore.Common.StateMachine).Assembly && v.GetType().IsClass
            && !(v is UnityEngine.Object) && !(v is Delegate) && !(v is IEnumerable);
    }

    // A new object of its class (its field initializers run again), else a copy of the first one.
    static object New(object v)
    {
        return v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(v.GetType(), true)
            : typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
    }

    static bool IsCell(object v)
    {
        return v != null && v.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICell<>));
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

    // The active object at the path; "name#2" is the third active child of that name (as show
    // prints it).
    public static GameObject Find(string path)
    {
        var parts = path.Trim('/').Split('/');
        Transform t = null;
        foreach (var part in parts)
        {
            int hash = part.LastIndexOf('#'), n = 0;
            string name = hash > 0 && int.TryParse(part.Substring(hash + 1), out n) ? part.Substring(0, hash) : part;
            if (t == null)
            {
                var root = GameObject.Find("/" + name);
                t = root == null ? null : root.transform;
            }
            else t = t.Cast<Transform>().Where(c => c.name == name && c.gameObject.activeInHierarchy).Skip(n).FirstOrDefault();
            if (t == null) return null;
        }
        return t.gameObject.activeInHierarchy ? t.gameObject : null;
    }

    // Where the object sits in UI units (the sum of its and its parents' local positions).
    static Vector3 Position(GameObject g)
    {
        var p = Vector3.zero;
        for (var t = g.transform; t != null; t = t.parent) p += t.localPosition;
        return p;
    }

    // A touch on the object, as NGUI's camera sends it: OnPress(true), a frame with the finger
    // down, then OnPress(false) and OnClick, and a frame.
    public static bool Tap(string path)
    {
        Release();
        var g = Find(path);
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

    // A finger put on the object, moved to the other object (or by dx dy), and lifted, as NGUI's
    // camera sends it: OnPress(true), OnDragStart, OnDrag, a frame, OnDragEnd and OnPress(false).
    // On the object that a hold still holds, it goes on with that finger, without a new press.
    public static bool Drag(string path, string to)
    {
        var g = Find(path);
        if (g == null) return false;
        var target = Find(to);
        var xy = to.Split(' ');
        float dx, dy;
        Vector2 delta;
        if (target != null) delta = Position(target) - Position(g);
        else if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy)) delta = new Vector2(dx, dy);
        else return false;
        bool holding = g == held;
        if (!holding)
        {
            Release();
            UICamera.currentTouchID = -1;
            Input.SetMouseButton(0, true);
            g.transform.SendMessage("OnPress", true);
            Step();
        }
        g.transform.SendMessage("OnDragStart");
        g.transform.SendMessage("OnDrag", delta);
        Step();
        g.transform.SendMessage("OnDragEnd");
        // The finger lifts as a hold's does.
        held = g;
        Release();
        return true;
    }

    static GameObject held;

    // A finger held still on the object for that long (a touch at its place on the 1280x720 screen,
    // where a UI unit is a pixel); it lifts before the next command but show and a drag of it.
    public static bool Hold(string path, float seconds)
    {
        Release();
        held = Find(path);
        if (held == null) return false;
        var p = Position(held);
        UICamera.currentTouchID = 0;
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(Screen.width / 2 + p.x, Screen.height / 2 + p.y) });
        Input.SetMouseButton(0, true);
        held.transform.SendMessage("OnPress", true);
        Wait(seconds);
        return true;
    }

    public static void Release()
    {
        if (held == null) return;
        Input.SetTouches();
        Input.SetMouseButton(0, false);
        held.transform.SendMessage("OnPress", false);
        held = null;
        Step();
    }

    // A key pressed for one frame.
    public static void Key(KeyCode key)
    {
        Release();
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
        if (root != null) Print(root.transform, root.name, 0, sb);
        // While a match runs, each player's name (the local one as the HUD names it), position
        // (x z) and state: the least that stands in for the view of the map.
        if (GameCore.Common.StateMachine.State == GameCore.Common.StateMachine.GameState.Game)
            foreach (var p in GameCore.Server.Game.GameLogic.players)
            {
                var at = GameCore.Tools.GeomUtils.Convert2DToTopDown(p.state.position.value);
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "player {0}: {1:0.0} {2:0.0} {3}",
                    p.state.username, at.x, at.z, p.state.state.value));
            }
        return sb.ToString();
    }

    // A slider shows its value.
    static bool Print(Transform t, string name, int depth, StringBuilder sb)
    {
        var g = t.gameObject;
        if (!g.activeInHierarchy) return false;
        var label = g.GetComponent<UILabel>();
        var slider = g.GetComponent<UISlider>();
        // A label faded out (alpha 0) shows no text.
        string text = label != null && label.alpha > 0f && label.text.Trim() != "" ? ": " + label.text.Replace("\n", " / ")
            : slider != null ? ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) : "";
        var ub = g.GetComponent<UIButton>();
        bool button = ub != null || Scene.Get(g, "GalvaroSimpleButton") != null || g.GetComponent<UIPopupList>() != null;
        // A button's picture by its name (the map's ability buttons show only that).
        if (ub != null && ub.normalSprite2D != null) text = " (" + ub.normalSprite2D.name + ")" + text;
        var inner = new StringBuilder();
        bool any = false;
        var seen = new Dictionary<string, int>();
        foreach (Transform ch in t)
        {
            if (!ch.gameObject.activeInHierarchy) continue;
            int n;
            seen.TryGetValue(ch.name, out n);
            seen[ch.name] = n + 1;
            any |= Print(ch, n == 0 ? ch.name : ch.name + "#" + n, depth + 1, inner);
        }
        if (!any && !button && text == "") return false;
        sb.Append(' ', 2 * depth).Append(name).Append(button ? " [tap]" : "").AppendLine(text);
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
            case "drag":
                // The first split of the rest into two paths (or a path and dx dy) that works.
                int at = arg.IndexOf(' ');
                while (at > 0 && !Drag(arg.Substring(0, at), arg.Substring(at + 1))) at = arg.IndexOf(' ', at + 1);
                if (at < 0) Console.WriteLine("Host: cannot drag " + arg);
                break;
            case "hold":
                int sp = arg.LastIndexOf(' ');
                if (sp < 0 || !Hold(arg.Substring(0, sp), float.Parse(arg.Substring(sp + 1), CultureInfo.InvariantCulture))) Console.WriteLine("Host: nothing active at " + arg);
                break;
            case "wait":
                Release();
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
        // Unity writes the prefs when the application quits.
        PlayerPrefs.Save();
        return 0;
    }
}
