// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineLoop.Step.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static double now, fixedNow, unscaledNow, levelLoadAt;
        static float delta, unscaledDelta, scale = 1f, fixedDelta = 0.02f;
        static int frames;
        internal static bool inFixedStep;

        // Scaled time now: the fixed clock inside a fixed step, the frame clock elsewhere.
        internal static double Now
        {
            get { return inFixedStep ? fixedNow : now; }
        }

        // True once scaled time has reached t (a hair of slack for the rounding of summed float steps).
        internal static bool Reached(double t)
        {
            return Now + 1e-6 >= t;
        }

        internal static void Reset()
        {
            now = fixedNow = unscaledNow = levelLoadAt = 0;
            delta = unscaledDelta = 0f;
            scale = 1f;
            fixedDelta = 0.02f;
            frames = 0;
            inFixedStep = false;
        }

        internal static void BeginFrame(float unscaled)
        {
            frames++;
            unscaledDelta = unscaled;
            unscaledNow += unscaled;
            delta = unscaled * scale;
            now += delta;
        }

        // Starts the next fixed step if the frame clock has reached it.
        internal static bool BeginFixedStep()
        {
            if (fixedNow + fixedDelta > now)
            {
                return false;
            }
            fixedNow += fixedDelta;
            inFixedStep = true;
            return true;
        }

        internal static void LevelLoaded()
        {
            levelLoadAt = now;
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDelta : delta; }
        }

        public static float time
        {
            get { return (float)Now; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(value, 0f); }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledNow; }
        }

        // Real time is the sum of the steps' unscaled times, so runs are repeatable.
        public static float realtimeSinceStartup
        {
            get { return (float)unscaledNow; }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelLoadAt); }
        }
    }
}
