// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI, gizmos and fonts; they draw nothing, and a
// button answers the mouse.

namespace UnityEngine
{
    public class Font : Object
    {
    }

    public static class GUI
    {
        // Pressed during OnGUI by a left mouse-button press inside its rect (GUI y runs down from the top).
        public static bool Button(Rect position, string text)
        {
            Vector3 mouse = Input.mousePosition;
            float y = Screen.height - mouse.y;
            return Event.current.isMouse && Event.current.button == 0
                && mouse.x >= position.xMin && mouse.x < position.xMax && y >= position.yMin && y < position.yMax;
        }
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
