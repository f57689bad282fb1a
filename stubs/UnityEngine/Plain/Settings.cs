// Stand-in for the Unity engine (UnityEngine): quality and render settings and static batching, held as plain values.

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color fogColor = Color.gray;
        public static float fogDensity = 0.01f;
        public static Material skybox;
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
