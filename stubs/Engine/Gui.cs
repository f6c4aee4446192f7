// Stand-in for the Unity engine's immediate-mode drawing and GUI: GUITexture, GL, Gizmos, GUI and
// GUILayout. Nothing is drawn; GUI.Button answers the host's taps.
namespace UnityEngine
{
    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
    }

    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        // True in the frame in which the host tapped inside the button (GUI coordinates, origin top left).
        public static bool Button(Rect position, string text)
        {
            return UnityPlayer.GuiClick.HasValue && position.Contains(UnityPlayer.GuiClick.Value);
        }
    }

    public static class GUILayout
    {
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Label(string text) { }
    }
}
