// Stand-in for the Unity engine (UnityEngine): Gradient and its colour and alpha keys, blended linearly.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            this.color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    // A new gradient is opaque white throughout.
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Any number of keys is taken here, unlike Unity, which allows at most eight colour keys
        /// and eight alpha keys.
        /// </summary>
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        // Colour and alpha at time (0 to 1), each blended linearly between its two nearest keys.
        public Color Evaluate(float time)
        {
            Color c = Blend(m_ColorKeys.Select(k => k.time).ToArray(), i => m_ColorKeys[i].color, time);
            Color a = Blend(m_AlphaKeys.Select(k => k.time).ToArray(), i => new Color(0f, 0f, 0f, m_AlphaKeys[i].alpha), time);
            return new Color(c.r, c.g, c.b, a.a);
        }

        static Color Blend(float[] times, Func<int, Color> at, float time)
        {
            if (times.Length == 0)
            {
                return Color.white;
            }
            if (time <= times[0])
            {
                return at(0);
            }
            for (int i = 1; i < times.Length; i++)
            {
                if (time <= times[i])
                {
                    float span = times[i] - times[i - 1];
                    return Color.Lerp(at(i - 1), at(i), span > 0f ? (time - times[i - 1]) / span : 1f);
                }
            }
            return at(times.Length - 1);
        }
    }
}
