// Stand-in for the engine's immediate-mode GUI (GUI, GUIStyle) used from OnGUI: styles keep what they are given; with no
// screen to draw on, a label is drawn nowhere.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
