// Stand-in for Unity's immediate-mode GUI styles (GUI.skin, GUIStyle, RectOffset): plain state, nothing is drawn.
namespace UnityEngine
{
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public RectOffset margin = new RectOffset(), padding = new RectOffset();
        public ImagePosition imagePosition;
        public TextAnchor alignment;
        public int fontSize;
        public FontStyle fontStyle;

        public GUIStyle() { }

        /// <summary>
        /// Copies only image position, alignment, font size, font style, margin and padding; the
        /// four states stay new defaults, where Unity's copy constructor copies them too.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null)
                return;
            imagePosition = other.imagePosition; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle;
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }
    }

    public sealed class GUILayoutOption { }

    public sealed class GUISkin
    {
        public GUIStyle button = new GUIStyle(), label = new GUIStyle(), box = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }
}
