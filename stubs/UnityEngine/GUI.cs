// Stand-in for the engine's immediate-mode GUI (GUI, GUIStyle) used from OnGUI: styles keep what they are given; with no
// screen to draw on, GUI keeps the last label it was given.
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
        /// <summary>The last label drawn: where, what and in which style.</summary>
        public static Rect labelPosition { get; private set; }
        public static string labelText { get; private set; }
        public static GUIStyle labelStyle { get; private set; }
        public static void Label(Rect position, string text, GUIStyle style) { labelPosition = position; labelText = text; labelStyle = style; }
        /// <summary>The OnGUI pass: every active, enabled script's OnGUI.</summary>
        internal static void DrawAll()
        {
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.isActiveAndEnabled && EngineLoop.HasMethod(mb.GetType(), "OnGUI")) EngineLoop.Invoke(mb, "OnGUI");
        }
    }
}
