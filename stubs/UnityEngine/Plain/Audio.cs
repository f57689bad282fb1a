// Stand-in for the Unity engine (UnityEngine): audio; nothing sounds, a played clip counts as playing for its length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public static class AudioSettings
    {
        // The audio clock runs with the engine's frames, unaffected by the time scale.
        public static double dspTime { get { return Time.unscaledTime; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        AudioClip sound;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public float spatialBlend;
        bool playing, woke;
        double startAt, oneShotsEnd;

        public AudioClip clip
        {
            get { return sound; }
            set { Wake(); sound = value; }
        }

        // The engine gives plain components no Awake, so playOnAwake starts the clip at the source's first use while active.
        void Wake()
        {
            if (woke || !enabled || !gameObject.activeInHierarchy) return;
            woke = true;
            if (playOnAwake && sound != null) PlayScheduled(AudioSettings.dspTime);
        }

        public bool isPlaying
        {
            get
            {
                Wake();
                if (playing && !loop && (clip == null || AudioSettings.dspTime >= startAt + clip.length)) playing = false;
                return playing || AudioSettings.dspTime < oneShotsEnd;
            }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        // A scheduled source counts as playing from now until its clip has run after the start time.
        public void PlayScheduled(double time)
        {
            woke = true;
            playing = clip != null;
            startAt = time;
        }

        // A one-shot leaves the source's clip alone; the source counts as playing until its one-shots have run.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotsEnd = Math.Max(oneShotsEnd, AudioSettings.dspTime + clip.length);
        }

        public void Stop()
        {
            woke = true;
            playing = false;
            oneShotsEnd = 0;
        }
    }
}
