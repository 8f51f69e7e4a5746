// Stands in for Unity's immediate-mode GUI (UnityEngine.GUI, GUISkin, GUIStyle, GUIContent).
// OnGUI is never called here, so these only hold values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent { }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            fontSize = other.fontSize;
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }

        public string name { get; set; } = string.Empty;
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public int fontSize { get; set; }
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public sealed class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> mStyles = new Dictionary<string, GUIStyle>();

        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };

        /// <summary>The named style; an unknown name gives an error style, as Unity does.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            // mStyles is never filled in this stub, so every name, "button" included, logs a
            // warning and gives the error style, unlike Unity, where a skin finds its built-in
            // styles such as "button" by name.
            if (mStyles.TryGetValue(styleName, out style))
                return style;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle { name = "StyleNotFoundError" };
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin sSkin;

        public static GUISkin skin
        {
            get { return sSkin ?? (sSkin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { sSkin = value; }
        }

        /// <summary>No GUI pass runs, so no button is ever clicked.</summary>
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { return clientRect; }

        public static void DragWindow(Rect position) { }
    }
}
