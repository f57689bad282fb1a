// Stand-in for Unity's standard camera effects (UnityStandardAssets.ImageEffects): they keep their settings and draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour
    {
    }

    public class BloomOptimized : MonoBehaviour
    {
    }

    public class EdgeDetection : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }

    public class ScreenOverlay : MonoBehaviour
    {
        public float intensity = 1f;
    }

    public class ColorCorrectionLookup : MonoBehaviour
    {
        /// <summary>
        /// The lookup texture last converted, and the path it was given with.
        /// </summary>
        public Texture2D lookupTexture;
        public string lookupPath;

        public void Convert(Texture2D texture, string path)
        {
            lookupTexture = texture;
            lookupPath = path;
        }
    }
}
