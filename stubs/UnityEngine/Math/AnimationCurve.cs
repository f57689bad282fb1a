// Stand-in for the Unity engine (UnityEngine): AnimationCurve, Keyframe and WrapMode; curves are cubic Hermite between keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    /// <summary>
    /// Unity's Keyframe also carries tangent weights and a weighted mode. This stub has neither, so
    /// Evaluate always draws an unweighted Hermite cubic between keys.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        // Slopes (value per time) where the curve enters and leaves the key; infinite means a step.
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();

        // The serializer's empty curve for a new component's curve field.
        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Before the first key and after the last: Loop and PingPong repeat the keys, the others hold the end value.
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public Keyframe[] keys
        {
            get
            {
                return m_Keys.ToArray();
            }
            set
            {
                m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList();
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0], last = m_Keys[n - 1];
            float span = last.time - first.time;
            if (time < first.time || time > last.time)
            {
                WrapMode mode = time < first.time ? preWrapMode : postWrapMode;
                if (span <= 0f || (mode != WrapMode.Loop && mode != WrapMode.PingPong))
                {
                    return time < first.time ? first.value : last.value;
                }
                time = first.time + (mode == WrapMode.Loop ? Mathf.Repeat(time - first.time, span) : Mathf.PingPong(time - first.time, span));
            }
            int i = 0;
            while (i < n - 2 && time > m_Keys[i + 1].time)
            {
                i++;
            }
            if (n == 1)
            {
                return first.value;
            }
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return time < b.time ? a.value : b.value;
            }
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }
    }
}
