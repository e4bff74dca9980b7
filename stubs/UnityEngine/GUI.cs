// Stands in for UnityEngine.GUI, GUILayout and Gizmos: nothing is drawn; a button is clicked only
// when the host clicks it by its text (GUILayout.SimulateClick) for the next OnGUI pass.
namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        // Runs the window's contents (as an OnGUI pass would) and keeps its rectangle.
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
        static string s_Clicked;

        // The host's click: the next Button drawn with this text returns true, once.
        public static void SimulateClick(string pText) { s_Clicked = pText; }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            if (text != s_Clicked)
                return false;
            s_Clicked = null;
            return true;
        }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
