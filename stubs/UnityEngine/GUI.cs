// Stand-in for Unity's IMGUI (GUI, GUILayout, styles, skins, events): records what each OnGUI draws with simple rects and reports typed clicks; it renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum EventType { MouseDown, MouseUp, Repaint, Layout, Used }

public enum ScaleMode { StretchToFill, ScaleAndCrop }

public class Event
{
    public static Event current = new Event();
    public EventType type;
}

public class RectOffset
{
    public int left, right, top, bottom;
    public RectOffset() { }
    public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; }
    internal RectOffset C() => (RectOffset)MemberwiseClone();
}

public class GUIStyleState
{
    public Color textColor;
    public Texture2D background;
    internal GUIStyleState C() => (GUIStyleState)MemberwiseClone();
}

public class GUIStyle
{
    public static GUIStyle none = new GUIStyle { name = "none" };
    public string name = "";
    public int fontSize;
    public bool stretchHeight;
    public RectOffset padding = new RectOffset();
    public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();

    public GUIStyle() { }

    public GUIStyle(GUIStyle o)
    {
        name = o.name;
        fontSize = o.fontSize;
        stretchHeight = o.stretchHeight;
        padding = o.padding.C();
        normal = o.normal.C();
        hover = o.hover.C();
        active = o.active.C();
    }

    internal float F => fontSize > 0 ? fontSize : 14;

    public float CalcHeight(GUIContent c, float w) =>
        MathF.Ceiling((c.text ?? "").Length * F * .5f / Math.Max(w, 1)) * F * 1.3f + padding.top + padding.bottom;

    public static implicit operator GUIStyle(string n)
    {
        var k = GUI.skin;
        return n == "button" ? k.button : n == "box" ? k.box : n == "label" ? k.label
            : Array.Find(k.customStyles, s => s?.name == n) ?? new GUIStyle { name = n };
    }
}

public class GUISkin : Object
{
    public GUIStyle button = new GUIStyle { name = "button" }, box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" };
    public GUIStyle[] customStyles = { };
}

public class GUIContent
{
    internal string text;
    internal Texture image;
    public GUIContent(string t) { text = t; }
    public GUIContent(Texture i) { image = i; }
}

public sealed class GUILayoutOption
{
    internal int k;
    internal float v;
}

public static class GUI
{
    internal static GUISkin Def = new GUISkin(), k = Def;
    public static GUISkin skin { get => k; set => k = value ?? Def; }
    public static bool enabled = true;
    public static Color color = Color.white;
    public static Matrix4x4 matrix = Matrix4x4.identity;

    public static bool Button(Rect r, string t, GUIStyle s) => GUIDriver.Ctl("button", r, new GUIContent(t), s, true);
    public static void Label(Rect r, string t, GUIStyle s) => GUIDriver.Ctl("label", r, new GUIContent(t), s, false);
    public static void Label(Rect r, Texture t) => GUIDriver.Ctl("label", r, new GUIContent(t), k.label, false);
    public static void DrawTexture(Rect r, Texture t, ScaleMode m = 0) => GUIDriver.Ctl("texture", r, new GUIContent(t), GUIStyle.none, false);

    public static void BeginGroup(Rect r)
    {
        GUIDriver.gp.Push((GUIDriver.ox, GUIDriver.oy));
        GUIDriver.ox += r.x;
        GUIDriver.oy += r.y;
    }

    public static void EndGroup()
    {
        if (GUIDriver.gp.Count > 0) (GUIDriver.ox, GUIDriver.oy) = GUIDriver.gp.Pop();
    }
}

public static class GUILayout
{
    static GUILayoutOption O(int k, float v) => new GUILayoutOption { k = k, v = v };
    public static GUILayoutOption Width(float w) => O(0, w);
    public static GUILayoutOption Height(float h) => O(1, h);
    public static GUILayoutOption ExpandWidth(bool e) => O(2, e ? 1 : 0);

    public static bool Button(string t, params GUILayoutOption[] o) => Button(new GUIContent(t), GUI.skin.button, o);
    public static bool Button(string t, GUIStyle s, params GUILayoutOption[] o) => Button(new GUIContent(t), s, o);
    public static bool Button(GUIContent c, GUIStyle s, params GUILayoutOption[] o) => GUIDriver.Ctl("button", GUIDriver.Place(c, s, o), c, s, true);

    public static bool Toggle(bool v, string t, GUIStyle s, params GUILayoutOption[] o)
    {
        var c = new GUIContent(t);
        return GUIDriver.Ctl("toggle", GUIDriver.Place(c, s, o), c, s, true, v) != v;
    }

    public static void Label(string t, params GUILayoutOption[] o) => Label(t, GUI.skin.label, o);
    public static void Label(string t, GUIStyle s, params GUILayoutOption[] o) => L("label", new GUIContent(t), s, o);
    public static void Label(Texture t, GUIStyle s, params GUILayoutOption[] o) => L("label", new GUIContent(t), s, o);
    public static void Box(string t, GUIStyle s, params GUILayoutOption[] o) => L("box", new GUIContent(t), s, o);
    public static void Box(Texture t, GUIStyle s, params GUILayoutOption[] o) => L("box", new GUIContent(t), s, o);
    static void L(string k, GUIContent c, GUIStyle s, GUILayoutOption[] o) => GUIDriver.Ctl(k, GUIDriver.Place(c, s, o), c, s, false);

    public static void Space(float p) => GUIDriver.Top.c += p;
    public static void FlexibleSpace() { }

    public static void BeginArea(Rect r)
    {
        GUIDriver.st.Add(new GUIDriver.G { a = true, w = r.width, h = r.height, p = GUIDriver.Z, sx = GUIDriver.ox, sy = GUIDriver.oy });
        GUIDriver.ox += r.x;
        GUIDriver.oy += r.y;
    }

    public static void BeginHorizontal(params GUILayoutOption[] o) => GUIDriver.Begin(true, null, o);
    public static void BeginVertical(params GUILayoutOption[] o) => GUIDriver.Begin(false, null, o);
    public static void BeginVertical(GUIStyle s, params GUILayoutOption[] o) => GUIDriver.Begin(false, s, o);
    public static Vector2 BeginScrollView(Vector2 p) => BeginScrollView(p, false, false, null, null, null);

    public static Vector2 BeginScrollView(Vector2 p, bool h, bool v, GUIStyle hs, GUIStyle vs, GUIStyle bg)
    {
        GUIDriver.Begin(false, null, new GUILayoutOption[0]);
        return p;
    }

    public static void EndArea() => GUIDriver.End();
    public static void EndHorizontal() => GUIDriver.End();
    public static void EndVertical() => GUIDriver.End();
    public static void EndScrollView() => GUIDriver.End();
}

public static class GUILayoutUtility
{
    public static Rect GetLastRect() => GUIDriver.last;
    public static Rect GetAspectRect(float a, GUIStyle s, params GUILayoutOption[] o) => GUIDriver.Place(new GUIContent(""), s, o, a);
}

public static class GUIUtility
{
    public static Vector2 GUIToScreenPoint(Vector2 p) => new Vector2(p.x + GUIDriver.ox, p.y + GUIDriver.oy);

    public static void RotateAroundPivot(float a, Vector2 p)
    {
        var one = new Vector3(1, 1, 1);
        GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0), Quaternion.Euler(0, 0, a), one)
            * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0), Quaternion.Euler(0, 0, 0), one) * GUI.matrix;
    }
}

public sealed class GUIRecord
{
    public string Kind;
    public string Text;
    public Rect Rect;
    public bool Enabled;
    public bool On;

    public override string ToString() =>
        FormattableString.Invariant($"{Kind} \"{Text}\" ({Rect.x:0},{Rect.y:0} {Rect.width:0}x{Rect.height:0})")
        + (Enabled ? "" : " disabled") + (Kind == "toggle" ? On ? " on" : " off" : "");
}

internal static class GUIDriver
{
    internal sealed class G
    {
        public float x, y, w, h, c, e, sx, sy;
        public bool hz, a;
        public RectOffset p;
    }

    public static string PendingClick;
    public static List<GUIRecord> Drawn = new List<GUIRecord>();
    static List<GUIRecord> cur = new List<GUIRecord>();
    internal static List<G> st = new List<G>();
    internal static Stack<(float, float)> gp = new Stack<(float, float)>();
    internal static RectOffset Z = new RectOffset();
    internal static float ox, oy;
    internal static Rect last;

    internal static G Top => st[st.Count - 1];

    public static void BeginFrame() => cur = new List<GUIRecord>();
    public static void EndFrame() => Drawn = cur;

    public static void BeginOnGUI(EventType t)
    {
        Event.current.type = t;
        GUI.skin = null;
        GUI.enabled = true;
        GUI.color = Color.white;
        GUI.matrix = Matrix4x4.identity;
        EndOnGUI();
        st.Add(new G { w = Screen.width, h = Screen.height, p = Z });
        last = default;
    }

    public static void EndOnGUI()
    {
        st.Clear();
        gp.Clear();
        ox = oy = 0;
    }

    static Rect Put(float w, float h, bool adv = true)
    {
        var g = Top;
        var r = new Rect(g.x + g.p.left + (g.hz ? g.c : 0), g.y + g.p.top + (g.hz ? 0 : g.c), w, h);
        if (adv)
        {
            g.c += g.hz ? w : h;
            g.e = Math.Max(g.e, g.hz ? h : w);
        }
        return r;
    }

    static float Opt(GUILayoutOption[] o, int k)
    {
        float v = -1;
        foreach (var x in o) if (x.k == k) v = x.v;
        return v;
    }

    internal static void Begin(bool hz, GUIStyle s, GUILayoutOption[] o)
    {
        var g = Top;
        var r = Put(0, 0, false);
        float w = Opt(o, 0);
        if (w < 0 && !g.hz && g.w >= 0) w = g.w - g.p.left - g.p.right;
        st.Add(new G { x = r.x, y = r.y, w = w, h = Opt(o, 1), hz = hz, p = s?.padding ?? Z });
    }

    internal static void End()
    {
        if (st.Count < 2) return;
        var g = Top;
        st.RemoveAt(st.Count - 1);
        if (g.a)
        {
            ox = g.sx;
            oy = g.sy;
            return;
        }
        var p = g.p;
        last = Put(g.w >= 0 ? g.w : (g.hz ? g.c : g.e) + p.left + p.right, g.h >= 0 ? g.h : (g.hz ? g.e : g.c) + p.top + p.bottom);
    }

    internal static Rect Place(GUIContent c, GUIStyle s, GUILayoutOption[] o, float asp = 0)
    {
        var g = Top;
        float w = Opt(o, 0), h = Opt(o, 1), f = s.F, iw = g.w < 0 ? -1 : g.w - g.p.left - g.p.right - (g.hz ? g.c : 0);
        string t = c.text ?? "";
        if (w < 0) w = (!g.hz || Opt(o, 2) > 0) && iw >= 0 ? iw : c.text == null ? 64 : t.Length * f * .6f + 20;
        if (h < 0) h = asp > 0 ? w / asp : t.Contains('\n') || t.Length * f * .5f > w ? s.CalcHeight(c, w) : f * 1.5f + 8;
        return last = Put(w, h);
    }

    internal static bool Ctl(string k, Rect r, GUIContent c, GUIStyle s, bool btn, bool on = false)
    {
        var t = Event.current.type;
        string x = c.text, id = !string.IsNullOrEmpty(x) ? x : s.normal.background != null ? s.normal.background.name : s.name;
        bool hit = btn && t == EventType.MouseUp && GUI.enabled && PendingClick != null && PendingClick == id;
        if (hit) PendingClick = null;
        if (t == EventType.Repaint)
        {
            string d = c.image != null ? c.image.name : !string.IsNullOrEmpty(x) ? x : x != null || btn ? "[" + id + "]" : null;
            if (d != null)
                cur.Add(new GUIRecord { Kind = k, Text = d, Rect = new Rect(r.x + ox, r.y + oy, r.width, r.height), Enabled = GUI.enabled, On = on });
        }
        return hit;
    }
}
