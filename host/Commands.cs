// The host's input script: one command a line (wait, tap, stroke, stroke2, key, hold, release, click, state, quit), fed to
// the engine stand-in as mouse, touches and keys, frame by frame at a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Each Frame advances the engine by this fixed step. For example, "wait 1" becomes 60 frames.
    /// </summary>
    public const float DT = 1f / 60f;
    const float STROKE_STEP = 0.25f;   // world units a finger moves per frame

    /// <summary>
    /// Parsing and formatting use the invariant culture, so "1.5" reads the same on any machine
    /// locale.
    /// </summary>
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static void Start(string firstScene = "CN_Intro")
    {
        SceneManager.LoadScene(firstScene);
        // One frame is stepped after the load, so the first command runs after the new scene has
        // had a step.
        Frame();
    }

    public static void Frame() { Engine.Step(DT); }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

    /// <summary>
    /// Seconds are rounded to whole frames, with at least one frame. Wait(0.5) gives 30 frames, and
    /// Wait(0.001) rounds to 0, then becomes 1.
    /// </summary>
    public static void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / DT))); }

    /// <summary>
    /// The HasQuit check keeps a second Quit from reaching the engine.
    /// </summary>
    public static void Quit() { if (!Engine.HasQuit) Engine.Quit(); }

    // Runs one line; false on "quit".
    public static bool Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without echoing. They return true, so
        // the script goes on.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        Console.WriteLine("> " + line);
        // A null separator array splits on any whitespace, and RemoveEmptyEntries collapses runs
        // of spaces.
        var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var args = parts.Skip(1).ToArray();
        try {
            switch (parts[0].ToLowerInvariant()) {
                case "wait": Wait(F(args[0])); break;
                // A tap is a one-point stroke. Path repeats that point, so the button stays down
                // for two frames.
                case "tap": Stroke(new[] { new Vector2(F(args[0]), F(args[1])) }); break;
                case "stroke": Stroke(Points(args)); break;
                case "stroke2": {
                    // The arguments split at "|". For "stroke2 0 0 1 1 | 2 2 3 3", finger 0 gets
                    // (0,0)→(1,1) and finger 1 gets (2,2)→(3,3). With no "|", bar is -1: the first
                    // list is empty and Path throws, which the catch below reports.
                    int bar = Array.IndexOf(args, "|");
                    Stroke2(Points(args.Take(bar).ToArray()), Points(args.Skip(bar + 1).ToArray()));
                    break;
                }
                // Key names parse case-insensitively, so "space" works. The key is down for one
                // frame, then up for one frame.
                case "key": Engine.SetKey(Key(args[0]), true); Frame(); Engine.SetKey(Key(args[0]), false); Frame(); break;
                // The key stays held across later lines until a "release" line.
                case "hold": Engine.SetKey(Key(args[0]), true); Frame(); break;
                case "release": Engine.SetKey(Key(args[0]), false); Frame(); break;
                case "click": {
                    string name = args[0], method = args.Length > 1 ? args[1] : null;
                    // What the game's handler throws is logged, as the engine logs exceptions from its messages.
                    try { Click(name, method); }
                    catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
                    // A frame is stepped whether or not the click succeeded.
                    Frame();
                    break;
                }
                case "state": Console.Write(State()); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
        } catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
            // Only malformed arguments reach this handler: a missing argument, a bad number or an
            // unknown key. Other exceptions leave Run.
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        return true;
    }

    static float F(string s) { return float.Parse(s, inv); }

    static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

    static Vector2[] Points(string[] a)
    {
        // Values pair up into points, and integer division drops an odd trailing value. "1 2 3"
        // gives the single point (1,2).
        var pts = new Vector2[a.Length / 2];
        for (int i = 0; i < pts.Length; i++) pts[i] = new Vector2(F(a[2 * i]), F(a[2 * i + 1]));
        return pts;
    }

    public static Vector3 ToScreen(Vector2 world)
    {
        var cam = Camera.main;
        // Without a main camera, world coordinates pass through unchanged as screen coordinates.
        return cam != null ? cam.WorldToScreenPoint(new Vector3(world.x, world.y, 0)) : new Vector3(world.x, world.y, 0);
    }

    // The finger's positions frame by frame along the points (a tap stays put for two frames).
    static List<Vector2> Path(Vector2[] pts)
    {
        // Each segment is cut into ceil(length / 0.25) steps, with at least one step. For
        // (0,0)→(1,0), n is 4, giving 0.25, 0.5, 0.75 and 1.0. With the start point, the path has
        // 5 entries. An empty point list throws here.
        var path = new List<Vector2> { pts[0] };
        for (int i = 1; i < pts.Length; i++) {
            int n = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(pts[i - 1], pts[i]) / STROKE_STEP));
            for (int k = 1; k <= n; k++) path.Add(Vector2.Lerp(pts[i - 1], pts[i], (float)k / n));
        }
        if (path.Count == 1) path.Add(pts[0]);
        return path;
    }

    // One finger: the mouse button, pressed at the first point, moved along the rest, released at the last.
    public static void Stroke(Vector2[] pts)
    {
        var path = Path(pts);
        // One frame is stepped per path entry with the button down. The button is then released at
        // the last point, and one more idle frame follows.
        foreach (var p in path) { Engine.SetMouse(ToScreen(p), true); Frame(); }
        Engine.SetMouse(ToScreen(path[path.Count - 1]), false); Frame();
        Frame();
    }

    // Two fingers (touches 0 and 1) moving at once; the shorter one waits at its end until both lift together.
    public static void Stroke2(Vector2[] a, Vector2[] b)
    {
        var pa = Path(a); var pb = Path(b);
        // The loop runs n+1 frames: Began at i = 0, Moved in between, and Ended at i = n. Indices
        // are clamped to each path's last entry. With 5 and 2 entries, finger 1 rests at its end
        // from i = 1 until both end at i = 5.
        int n = Mathf.Max(pa.Count, pb.Count);
        for (int i = 0; i <= n; i++) {
            var phase = i == 0 ? TouchPhase.Began : i == n ? TouchPhase.Ended : TouchPhase.Moved;
            Engine.SetTouches(Finger(0, pa[Mathf.Min(i, pa.Count - 1)], phase), Finger(1, pb[Mathf.Min(i, pb.Count - 1)], phase));
            Frame();
        }
        // After the Ended frame, the touch list is cleared and one frame is stepped with no
        // fingers down.
        Engine.SetTouches();
        Frame();
    }

    static Touch Finger(int id, Vector2 world, TouchPhase phase)
    {
        var s = ToScreen(world);
        // The screen point's depth is dropped, since Touch.position is two-dimensional.
        return new Touch { fingerId = id, position = new Vector2(s.x, s.y), phase = phase };
    }

    // The Button's onClick on the object of that name, else its pointer-click handler; with a method name, that method
    // (public, no arguments) on the first component of the object, or of its parents, that has it (the calls a button's
    // pointer events make, e.g. `click ResetButton ResetClickDown`).
    public static void Click(string name, string method = null)
    {
        // GameObject.Find sees only active objects, which is why the message says "active".
        var go = GameObject.Find(name);
        if (go == null) { Console.WriteLine("click: no active object named " + name); return; }
        if (method != null) {
            // The search walks from the object up through its parents, checking components in
            // order. The first public instance method with no parameters that matches the name is
            // called. If it returns an IEnumerator, it runs as a coroutine on that component.
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Component>()) {
                    var m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                    if (m != null) {
                        var r = m.Invoke(c, null);
                        if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                        return;
                    }
                }
            Console.WriteLine("click: " + name + " has no method " + method);
            return;
        }
        var button = go.GetComponent<Button>();
        // onClick is invoked directly, not through the event system. A button without a Button
        // component falls back to its IPointerClickHandler, which gets a fresh event for the
        // current EventSystem.
        if (button != null) { button.onClick.Invoke(); return; }
        var handler = go.GetComponent<IPointerClickHandler>();
        if (handler != null) { handler.OnPointerClick(new PointerEventData(EventSystem.current)); return; }
        Console.WriteLine("click: " + name + " has no button");
    }

    static object Private(object o, string field)
    {
        // Reads an instance field by name, public or not, searching each base type. It returns
        // null when no field is found, which State treats as absent.
        for (var t = o.GetType(); t != null; t = t.BaseType) {
            var f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null) return f.GetValue(o);
        }
        return null;
    }

    /// <summary>
    /// Only x and y are shown, with two decimals.
    /// </summary>
    static string V(Vector3 v) { return string.Format(inv, "({0:0.00}, {1:0.00})", v.x, v.y); }

    public static string State()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name + "  time: " + Time.time.ToString("0.00", inv));
        sb.AppendLine("GM.state: " + GM.state + "  tutorial: " + GM.tutorial);
        // With a zone loaded, the state lists the room, keys, combat, each character and each
        // enemy. A character's state comes from a Private "fsm" field's State property, and is
        // blank when either is missing. Without a zone, it shows the saved zone instead.
        var z = GM.Z;
        if (z != null) {
            sb.AppendLine("zone: " + ZoneManager.nextZone + " at " + ZoneManager.nextZoneEntrance + "  room: " + z.currentNodeX + "," + z.currentNodeY + "  keys: " + z.Keys + "  combat: " + z.InCombat);
            var c = GM.C;
            if (c != null && c.GetAll() != null) {
                foreach (var ch in c.GetAll()) {
                    if (ch == null) continue;
                    var fsm = Private(ch, "fsm");
                    var st = fsm?.GetType().GetProperty("State")?.GetValue(fsm);
                    sb.AppendLine("  " + ch.name + " " + V(ch.transform.position) + " health " + ch.Health + "/" + ch.maxHealth + " state " + st + (ch.gameObject.activeSelf ? "" : " (inactive)"));
                }
            }
            foreach (var e in UnityEngine.Object.FindObjectsOfType<Enemy>())
                sb.AppendLine("  enemy " + e.name + " " + V(e.transform.position) + " health " + e.Health);
        } else {
            sb.AppendLine("zone: (none)  saved zone: " + GM.SG.zone + " at " + GM.SG.zoneEntrance);
        }
        var items = Private(GM.SG, "items") as Dictionary<string, int>;
        var events = Private(GM.SG, "events") as Dictionary<string, bool>;
        if (items != null) sb.AppendLine("items: " + string.Join(", ", items.Select(kv => kv.Key + "=" + kv.Value)));
        // Only events whose value is true are listed.
        if (events != null) sb.AppendLine("events: " + string.Join(", ", events.Where(kv => kv.Value).Select(kv => kv.Key)));
        return sb.ToString();
    }
}
