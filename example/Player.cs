using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays typed commands as a child would with one finger: press X Y, move X Y, release, tap X Y,
/// click NAME, wait SECONDS (X Y in world units as the main camera shows them).
/// </summary>
public static class Player
{
    static Vector2 at;
    static bool down;

    public static void Frames(int n) { for (int i = 0; i < n; i++) Host.Frame(); }
    public static void Wait(float seconds) => Host.Run(seconds);

    public static void Press(float x, float y) { at = new Vector2(x, y); down = true; Host.Pointer(at, true); Frames(1); }
    public static void Release() { down = false; Host.Pointer(at, false); Frames(1); }
    public static void Tap(float x, float y) { Press(x, y); Release(); }

    /// <summary>Glides the pointer to X Y, a quarter of a world unit a frame.</summary>
    public static void Move(float x, float y)
    {
        var to = new Vector2(x, y);
        int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(at, to) / 0.25f));
        var from = at;
        for (int i = 1; i <= steps; i++)
        {
            at = Vector2.Lerp(from, to, (float)i / steps);
            Host.Pointer(at, down);
            Frames(1);
        }
    }

    /// <summary>Taps the middle of the active object of that name: a UI rectangle, a collider, or its position.</summary>
    public static bool Click(string name)
    {
        var target = Find(name);
        if (target == null) return false;
        var p = Centre(target);
        Tap(p.x, p.y);
        return true;
    }

    public static GameObject Find(string name)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToList();
        return all.FirstOrDefault(g => g.GetComponent<Button>() != null) ?? all.FirstOrDefault();
    }

    public static Vector2 Centre(GameObject go)
    {
        if (go.transform is RectTransform rt) return rt.TransformPoint(rt.rect.center);
        var col = go.GetComponent<Collider2D>();
        return col != null ? (Vector2)col.bounds.center : (Vector2)go.transform.position;
    }

    public static string Run(string line)
    {
        var w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return null;
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "press": Press(F(1), F(2)); break;
            case "move": Move(F(1), F(2)); break;
            case "release": Release(); break;
            case "tap": Tap(F(1), F(2)); break;
            case "click": if (!Click(string.Join(" ", w.Skip(1)))) return "no active object named " + string.Join(" ", w.Skip(1)); break;
            case "wait": Wait(F(1)); break;
            default: return "commands: press X Y, move X Y, release, tap X Y, click NAME, wait SECONDS";
        }
        return null;
    }
}
