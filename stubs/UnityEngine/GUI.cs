// Stand-in for Unity's IMGUI (GUI, GUILayout, styles, skins, events): records what each OnGUI draws with simple rects and reports typed clicks; it renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// GUI and GUILayout calls each work out a rect and pass it to GUIDriver.Control. GUILayout
    /// gets that rect from GUIDriver.Place, which stacks items along the cursor of the current
    /// LayoutGroup. On a Repaint event, Control adds a GUIRecord, with the rect shifted by group
    /// and area offsets, to a per-frame list that EndFrame publishes as Drawn. On MouseUp, a button
    /// returns true only when PendingClick equals its text, or failing that its background name or
    /// style name, and then the click is cleared. BeginOnGUI must run before each OnGUI pass: it
    /// resets skin, enabled, color and matrix, clears groups and offsets, and pushes a screen-sized
    /// root group that EndLayoutGroup never pops. Layout sizes are estimated from character counts
    /// and font size, not measured from the font.
    /// </summary>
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
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        internal RectOffset Clone() => (RectOffset)MemberwiseClone();
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
        internal GUIStyleState Clone() => (GUIStyleState)MemberwiseClone();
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

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
            stretchHeight = other.stretchHeight;
            padding = other.padding.Clone();
            normal = other.normal.Clone();
            hover = other.hover.Clone();
            active = other.active.Clone();
        }

        internal float EffectiveFontSize => fontSize > 0 ? fontSize : 14;

        // Half a font size of width per character, 1.3 font sizes per line.
        public float CalcHeight(GUIContent content, float width)
        {
            float size = EffectiveFontSize;
            return MathF.Ceiling((content.text ?? "").Length * size * .5f / Math.Max(width, 1)) * size * 1.3f + padding.top + padding.bottom;
        }

        public static implicit operator GUIStyle(string styleName)
        {
            var skin = GUI.skin;
            if (styleName == "button") return skin.button;
            if (styleName == "box") return skin.box;
            if (styleName == "label") return skin.label;
            return Array.Find(skin.customStyles, style => style?.name == styleName) ?? new GUIStyle { name = styleName };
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
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    public sealed class GUILayoutOption
    {
        internal int kind; // 0 width, 1 height, 2 expand width
        internal float value;
    }

    public static class GUI
    {
        internal static GUISkin defaultSkin = new GUISkin(), currentSkin = defaultSkin;
        public static GUISkin skin { get { return currentSkin; } set { currentSkin = value ?? defaultSkin; } }
        public static bool enabled = true;
        public static Color color = Color.white;
        /// <summary>
        /// The matrix is only stored here, and recorded rects ignore it, while Unity applies
        /// GUI.matrix to everything it draws.
        /// </summary>
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static bool Button(Rect position, string text, GUIStyle style) => GUIDriver.Control("button", position, new GUIContent(text), style, true);
        public static void Label(Rect position, string text, GUIStyle style) => GUIDriver.Control("label", position, new GUIContent(text), style, false);
        public static void Label(Rect position, Texture image) => GUIDriver.Control("label", position, new GUIContent(image), currentSkin.label, false);
        /// <summary>
        /// scaleMode is ignored here, while Unity uses it to fit the texture into the rect.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill) =>
            GUIDriver.Control("texture", position, new GUIContent(image), GUIStyle.none, false);

        /// <summary>
        /// This only shifts later rects by position.x and position.y, while Unity also clips the
        /// group's contents to its rect.
        /// </summary>
        public static void BeginGroup(Rect position)
        {
            GUIDriver.groupOffsets.Push((GUIDriver.offsetX, GUIDriver.offsetY));
            GUIDriver.offsetX += position.x;
            GUIDriver.offsetY += position.y;
        }

        public static void EndGroup() { if (GUIDriver.groupOffsets.Count > 0) (GUIDriver.offsetX, GUIDriver.offsetY) = GUIDriver.groupOffsets.Pop(); }
    }

    public static class GUILayout
    {
        static GUILayoutOption Option(int kind, float value) => new GUILayoutOption { kind = kind, value = value };
        public static GUILayoutOption Width(float width) => Option(0, width);
        public static GUILayoutOption Height(float height) => Option(1, height);
        public static GUILayoutOption ExpandWidth(bool expand) => Option(2, expand ? 1 : 0);

        public static bool Button(string text, params GUILayoutOption[] options) => Button(new GUIContent(text), GUI.skin.button, options);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Button(new GUIContent(text), style, options);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) =>
            GUIDriver.Control("button", GUIDriver.Place(content, style, options), content, style, true);

        // Returns the new value: flipped when clicked.
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var content = new GUIContent(text);
            return GUIDriver.Control("toggle", GUIDriver.Place(content, style, options), content, style, true, value) != value;
        }

        public static void Label(string text, params GUILayoutOption[] options) => Label(text, GUI.skin.label, options);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Draw("label", new GUIContent(text), style, options);
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) => Draw("label", new GUIContent(image), style, options);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => Draw("box", new GUIContent(text), style, options);
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) => Draw("box", new GUIContent(image), style, options);
        static void Draw(string kind, GUIContent content, GUIStyle style, GUILayoutOption[] options) =>
            GUIDriver.Control(kind, GUIDriver.Place(content, style, options), content, style, false);

        public static void Space(float pixels) => GUIDriver.CurrentGroup.cursor += pixels;
        /// <summary>
        /// The body is empty here, so nothing stretches, while in Unity a flexible space takes up
        /// the spare room in its group and pushes later controls apart.
        /// </summary>
        public static void FlexibleSpace() { }

        public static void BeginArea(Rect screenRect)
        {
            GUIDriver.groupStack.Add(new GUIDriver.LayoutGroup { isArea = true, width = screenRect.width, height = screenRect.height,
                padding = GUIDriver.noPadding, savedOffsetX = GUIDriver.offsetX, savedOffsetY = GUIDriver.offsetY });
            GUIDriver.offsetX += screenRect.x;
            GUIDriver.offsetY += screenRect.y;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) => GUIDriver.BeginLayoutGroup(true, null, options);
        public static void BeginVertical(params GUILayoutOption[] options) => GUIDriver.BeginLayoutGroup(false, null, options);
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => GUIDriver.BeginLayoutGroup(false, style, options);
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => BeginScrollView(scrollPosition, false, false, null, null, null);

        // Just a vertical group: nothing scrolls.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background)
        {
            GUIDriver.BeginLayoutGroup(false, null, new GUILayoutOption[0]);
            return scrollPosition;
        }

        public static void EndArea() => GUIDriver.EndLayoutGroup();
        public static void EndHorizontal() => GUIDriver.EndLayoutGroup();
        public static void EndVertical() => GUIDriver.EndLayoutGroup();
        public static void EndScrollView() => GUIDriver.EndLayoutGroup();
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() => GUIDriver.lastRect;
        public static Rect GetAspectRect(float aspect, GUIStyle style, params GUILayoutOption[] options) => GUIDriver.Place(new GUIContent(""), style, options, aspect);
    }

    public static class GUIUtility
    {
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) => new Vector2(guiPoint.x + GUIDriver.offsetX, guiPoint.y + GUIDriver.offsetY);

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            var one = new Vector3(1, 1, 1);
            GUI.matrix = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0), Quaternion.Euler(0, 0, angle), one)
                * Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0), Quaternion.Euler(0, 0, 0), one) * GUI.matrix;
        }
    }

    public sealed class GUIRecord
    {
        public string Kind;
        public string Text;
        public Rect Rect;
        public bool Enabled;
        public bool On;

        public override string ToString()
        {
            return FormattableString.Invariant($"{Kind} \"{Text}\" ({Rect.x:0},{Rect.y:0} {Rect.width:0}x{Rect.height:0})")
                + (Enabled ? "" : " disabled") + (Kind == "toggle" ? (On ? " on" : " off") : "");
        }
    }

    internal static class GUIDriver
    {
        // A GUILayout area or horizontal/vertical group; controls are stacked along it.
        internal sealed class LayoutGroup
        {
            public float x, y, width, height; // < 0: sized by the contents
            public float cursor, extent;      // space used along and across
            public float savedOffsetX, savedOffsetY;
            public bool horizontal, isArea;
            public RectOffset padding;
        }

        public static string PendingClick;
        public static List<GUIRecord> Drawn = new List<GUIRecord>();
        static List<GUIRecord> drawing = new List<GUIRecord>();
        internal static List<LayoutGroup> groupStack = new List<LayoutGroup>();
        internal static Stack<(float, float)> groupOffsets = new Stack<(float, float)>();
        internal static RectOffset noPadding = new RectOffset();
        internal static float offsetX, offsetY;
        internal static Rect lastRect;

        internal static LayoutGroup CurrentGroup => groupStack[groupStack.Count - 1];

        public static void BeginFrame() => drawing = new List<GUIRecord>();
        public static void EndFrame() => Drawn = drawing;

        public static void BeginOnGUI(EventType eventType)
        {
            Event.current.type = eventType;
            GUI.skin = null;
            GUI.enabled = true;
            GUI.color = Color.white;
            GUI.matrix = Matrix4x4.identity;
            EndOnGUI();
            groupStack.Add(new LayoutGroup { width = Screen.width, height = Screen.height, padding = noPadding });
            lastRect = default;
        }

        public static void EndOnGUI()
        {
            groupStack.Clear();
            groupOffsets.Clear();
            offsetX = offsetY = 0;
        }

        // The next item's rect in the current group; advance moves the cursor past it.
        static Rect Allocate(float width, float height, bool advance = true)
        {
            var group = CurrentGroup;
            var rect = new Rect(group.x + group.padding.left + (group.horizontal ? group.cursor : 0),
                group.y + group.padding.top + (group.horizontal ? 0 : group.cursor), width, height);
            if (advance)
            {
                group.cursor += group.horizontal ? width : height;
                group.extent = Math.Max(group.extent, group.horizontal ? height : width);
            }
            return rect;
        }

        // The last option of the kind wins; -1 if none.
        static float OptionValue(GUILayoutOption[] options, int kind)
        {
            float value = -1;
            foreach (var option in options) if (option.kind == kind) value = option.value;
            return value;
        }

        internal static void BeginLayoutGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            var parent = CurrentGroup;
            var start = Allocate(0, 0, false);
            float width = OptionValue(options, 0);
            if (width < 0 && !parent.horizontal && parent.width >= 0) width = parent.width - parent.padding.left - parent.padding.right;
            groupStack.Add(new LayoutGroup { x = start.x, y = start.y, width = width, height = OptionValue(options, 1), horizontal = horizontal, padding = style?.padding ?? noPadding });
        }

        internal static void EndLayoutGroup()
        {
            if (groupStack.Count < 2) return;
            var group = CurrentGroup;
            groupStack.RemoveAt(groupStack.Count - 1);
            if (group.isArea)
            {
                offsetX = group.savedOffsetX;
                offsetY = group.savedOffsetY;
                return;
            }
            // The finished group is itself placed in its parent.
            var padding = group.padding;
            float width = group.width >= 0 ? group.width : (group.horizontal ? group.cursor : group.extent) + padding.left + padding.right;
            float height = group.height >= 0 ? group.height : (group.horizontal ? group.extent : group.cursor) + padding.top + padding.bottom;
            lastRect = Allocate(width, height);
        }

        // Unless set, width fills the group (in a horizontal one only with ExpandWidth) or fits the text; height fits the text or aspect.
        internal static Rect Place(GUIContent content, GUIStyle style, GUILayoutOption[] options, float aspect = 0)
        {
            var group = CurrentGroup;
            float width = OptionValue(options, 0), height = OptionValue(options, 1), fontSize = style.EffectiveFontSize;
            float innerWidth = group.width < 0 ? -1 : group.width - group.padding.left - group.padding.right - (group.horizontal ? group.cursor : 0);
            string text = content.text ?? "";
            // Without a width option or a usable group width, the width is guessed at 0.6 font
            // sizes per character plus 20, so 10 characters at the default size of 14 give 104,
            // while Unity measures the text with the font.
            if (width < 0)
            {
                if ((!group.horizontal || OptionValue(options, 2) > 0) && innerWidth >= 0) width = innerWidth;
                else width = content.text == null ? 64 : text.Length * fontSize * .6f + 20;
            }
            if (height < 0)
            {
                if (aspect > 0) height = width / aspect;
                else if (text.Contains('\n') || text.Length * fontSize * .5f > width) height = style.CalcHeight(content, width);
                else height = fontSize * 1.5f + 8;
            }
            return lastRect = Allocate(width, height);
        }

        // Records the control on Repaint; on MouseUp, true if it is the button the pending click names.
        internal static bool Control(string kind, Rect position, GUIContent content, GUIStyle style, bool isButton, bool on = false)
        {
            var eventType = Event.current.type;
            string text = content.text;
            string id = !string.IsNullOrEmpty(text) ? text : style.normal.background != null ? style.normal.background.name : style.name;
            bool clicked = isButton && eventType == EventType.MouseUp && GUI.enabled && PendingClick != null && PendingClick == id;
            if (clicked) PendingClick = null;
            if (eventType == EventType.Repaint)
            {
                // Image name, else text, else [id]; a non-button with null text and no image is not listed.
                string shown = content.image != null ? content.image.name
                    : !string.IsNullOrEmpty(text) ? text
                    : text != null || isButton ? "[" + id + "]" : null;
                if (shown != null)
                    drawing.Add(new GUIRecord { Kind = kind, Text = shown, Rect = new Rect(position.x + offsetX, position.y + offsetY, position.width, position.height),
                        Enabled = GUI.enabled, On = on });
            }
            return clicked;
        }
    }
}
