// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI, gizmos and fonts; they draw nothing.

namespace UnityEngine
{
    public class Font : Object
    {
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // The GUI event being handled; the stand-in has no GUI events, so it stays empty unless set.
    public class Event
    {
        public static Event current = new Event();
        public bool isMouse;
        public bool isKey;
        public int button;
        public KeyCode keyCode;
    }
}
