// Stand-in for the Unity engine: immediate-mode GUI. Each call records what it draws in the frame's list (the screen a host prints);
// a button answers true when the frame's event is a click a host aimed at it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, KeyDown, Repaint, Layout }

    public class Event
    {
        public static Event current = new Event();
        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;
        public KeyCode keyCode;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public int fontSize;

        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
    }

    public class GUISkin : Object
    {
        private Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);
        public Font font;

        // The skin's style of that name, made on first use as the skin asset would hold it.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!styles.TryGetValue(styleName, out style)) styles[styleName] = style = new GUIStyle { name = styleName };
            return style;
        }

        public GUIStyle window { get { return GetStyle("window"); } }
        public GUIStyle button { get { return GetStyle("button"); } }
        public GUIStyle box { get { return GetStyle("box"); } }
        public GUIStyle horizontalScrollbar { get { return GetStyle("horizontalscrollbar"); } }
        public GUIStyle verticalScrollbar { get { return GetStyle("verticalscrollbar"); } }
    }

    public class GUILayoutOption { }

    public class GUI
    {
        public class Entry
        {
            public string name;
            public int index;
            public Rect? rect;
            public override string ToString() { return name + (index > 1 ? " @" + index : "") + (rect.HasValue ? " " + rect.Value : ""); }
        }

        public delegate void WindowFunction(int id);

        private static GUISkin _skin;
        private static string focused, clickName;
        private static int clickIndex;
        private static Event click;
        public static List<Entry> drawn = new List<Entry>();

        public static GUISkin skin
        {
            get { return _skin ?? (_skin = new GUISkin()); }
            set { _skin = value; }
        }

        // Aims the next frame's click at the index-th entry of that name (counted from 1), at its last place on screen.
        public static void Click(string name, int index)
        {
            clickName = name;
            clickIndex = index;
            Entry e = drawn.Find(x => x.name == name && x.index == index);
            click = new Event { type = EventType.MouseUp, mousePosition = e != null && e.rect.HasValue ? e.rect.Value.center : Vector2.zero };
        }

        internal static void BeginFrame()
        {
            drawn.Clear();
            Event.current = click ?? new Event();
        }

        internal static void EndFrame() { click = null; clickName = null; }

        internal static bool Record(string text, GUIStyle style, Rect? rect)
        {
            string name = !string.IsNullOrEmpty(text) ? text : style == null ? null
                : style.name != string.Empty ? style.name : style.normal.background != null ? style.normal.background.name : null;
            if (string.IsNullOrEmpty(name)) return false;
            Entry entry = new Entry { name = name, index = drawn.FindAll(x => x.name == name).Count + 1, rect = rect };
            drawn.Add(entry);
            // Button and Toggle answer true only in the frame where a host aimed Click at this
            // entry's name and index, and an entry with no text, style name or background can
            // never be clicked; Unity's GUI.Button answers true when the mouse is released over
            // its rect.
            if (clickName != name || clickIndex != entry.index) return false;
            clickName = null;
            return true;
        }

        public static bool Button(Rect position, string text, GUIStyle style) { return Record(text, style, position); }
        public static void Label(Rect position, string text, GUIStyle style) { Record(text, style, position); }
        /// <summary>
        /// The text comes back unchanged because no key input reaches it; Unity's TextField returns
        /// the edited text.
        /// </summary>
        public static string TextField(Rect position, string text, GUIStyle style) { Record(text, style, position); return text; }
        public static void BeginGroup(Rect position, GUIStyle style) { Record(null, style, position); }
        public static void EndGroup() { }
        public static void DragWindow(Rect position) { }
        /// <summary>
        /// The name is ignored, so GetNameOfFocusedControl reports only what FocusControl set,
        /// unlike Unity, where named controls gain focus as the user selects them.
        /// </summary>
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { focused = name; }
        public static string GetNameOfFocusedControl() { return focused ?? string.Empty; }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { Record(text, null, screenRect); }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { Record(text, style, screenRect); }
        public static void EndArea() { }
        public static void Space(float pixels) { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background) { return scrollPosition; }
        public static void EndScrollView() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Record(text, style, null); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Record(text, style, null); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return Record(content.text, null, null) ? !value : value; }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Record(text, style, screenRect);
            func(id);
            // The rect comes back unchanged, so windows never move or resize; Unity returns the
            // rect as the user dragged it.
            return screenRect;
        }

        static bool Record(string text, GUIStyle style, Rect? rect) { return GUI.Record(text, style, rect); }
    }
}
