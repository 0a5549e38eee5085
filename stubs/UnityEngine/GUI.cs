// Stand-in of Unity's immediate-mode GUI: nothing is drawn; each control of a frame's OnGUI
// passes is recorded as a line of that frame's screen, and a click the host queued goes to the
// first matching control of the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum EventType { Repaint }

    /// <summary>The GUI event OnGUI handles: here OnGUI runs once a frame, so always that frame's repaint.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type => EventType.Repaint;
    }

    public static class GUI
    {
        static GUISkin currentSkin;
        static List<string> lines = new List<string>();
        static List<string> lastScreen = new List<string>();
        static (string text, int n)? queuedClick, click;
        static int clickMatches;
        static bool clicked;

        public static GUISkin skin { get => currentSkin ??= new GUISkin(); set => currentSkin = value; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>What the last frame's OnGUI passes drew, a line a control.</summary>
        public static IReadOnlyList<string> Screen => lastScreen;
        /// <summary>Clicks the N-th control (from 1) of the next frame whose text is or starts with text, or whose style is named so where it has no text.</summary>
        public static void Click(string text, int n = 1) => queuedClick = (text, n);

        internal static void Reset() { currentSkin = null; lines = new List<string>(); lastScreen = new List<string>(); queuedClick = click = null; }
        internal static void BeginFrame()
        {
            lines = new List<string>();
            click = queuedClick; queuedClick = null; clickMatches = 0; clicked = false;
            matrix = Matrix4x4.identity;
        }
        internal static void EndFrame()
        {
            lastScreen = lines;
            if (click.HasValue && !clicked) Console.WriteLine("no control shows \"" + click.Value.text + "\"");
        }

        static string Describe(Rect? r) => r.HasValue
            ? string.Format(CultureInfo.InvariantCulture, " at ({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", r.Value.x, r.Value.y, r.Value.width, r.Value.height) : "";

        internal static void Record(string kind, string text, Texture image, GUIStyle style, Rect? rect)
        {
            string line = kind;
            if (text != null) line += " \"" + text + "\"";
            if (image != null) line += " <" + image.name + ">";
            if (style != null) line += " [" + style.name + "]";
            lines.Add(line + Describe(rect));
        }

        /// <summary>Whether the queued click lands on a control with this text and style.</summary>
        internal static bool Hits(string text, GUIStyle style)
        {
            if (!click.HasValue || clicked) return false;
            string want = click.Value.text;
            bool match = string.IsNullOrEmpty(text) ? style != null && style.name == want
                : text == want || text.StartsWith(want, StringComparison.Ordinal);
            if (match && ++clickMatches == click.Value.n)
            {
                clicked = true;
                lines[lines.Count - 1] += "  <- clicked";
                return true;
            }
            return false;
        }

        internal static bool ClickControl(string kind, string text, GUIStyle style, Rect? rect)
        {
            Record(kind, text, null, style, rect);
            return Hits(text, style);
        }

        public static void Box(Rect position, Texture image) => Record("Box", null, image, null, position);
        public static void Box(Rect position, string text, GUIStyle style) => Record("Box", text, null, style, position);
        public static bool Button(Rect position, string text) => ClickControl("Button", text, skin.button, position);
        public static bool Button(Rect position, string text, GUIStyle style) => ClickControl("Button", text, style, position);
        public static void DrawTexture(Rect position, Texture image) => Record("Texture", null, image, null, position);
        public static void Label(Rect position, string text, GUIStyle style) => Record("Label", text, null, style, position);
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static void Box(string text, params GUILayoutOption[] options) => GUI.Record("Box", text, null, GUI.skin.box, null);
        public static void Box(Texture image, params GUILayoutOption[] options) => GUI.Record("Box", null, image, GUI.skin.box, null);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record("Box", text, null, style, null);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.ClickControl("Button", text, style, null);
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Record("Label", text, null, GUI.skin.label, null);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record("Label", text, null, style, null);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.Record("Label", content.text, content.image, style, null);
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("TextArea", text, null, style, null);
            return text;
        }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("Toggle" + (value ? "[x]" : "[ ]"), text, null, style, null);
            return GUI.Hits(text, style) ? !value : value;
        }
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            int result = selected;
            for (int i = 0; i < contents.Length; i++)
            {
                GUI.Record(i == selected ? "Grid[x]" : "Grid[ ]", contents[i].text, contents[i].image, style, null);
                if (GUI.Hits(contents[i].text, style)) result = i;
            }
            return result;
        }
    }

    public class GUILayoutOption { }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle { name = "box" };
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    public class GUIStyle
    {
        public string name = "";
        public TextAnchor alignment { get; set; }
        public float fixedHeight { get; set; }
        public float fixedWidth { get; set; }
        public int fontSize { get; set; }
        public ImagePosition imagePosition { get; set; }
        public bool stretchHeight { get; set; }
        public bool stretchWidth { get; set; }
        public RectOffset margin { get; } = new RectOffset();
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public static class GUIUtility
    {
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
        {
            Vector3 p = GUI.matrix.inverse.MultiplyPoint3x4(new Vector3(screenPoint.x, screenPoint.y, 0));
            return new Vector2(p.x, p.y);
        }
    }
}
