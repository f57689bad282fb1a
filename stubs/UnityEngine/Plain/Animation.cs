// Stand-in for the Unity engine (UnityEngine): legacy animation; a played clip counts as playing for its length by Time.time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode;
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public int layer;
        public WrapMode wrapMode;
        internal Animation owner;
        bool on;
        float baseTime, startedAt, rate = 1f;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public float length { get { return clip != null ? clip.length : 0f; } }

        public float speed
        {
            get { return rate; }
            set { Rebase(); rate = value; }
        }

        public float time
        {
            get { Refresh(); return Raw(); }
            set { baseTime = value; if (startedAt < Time.time) startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal bool playing { get { Refresh(); return on && Time.time >= startedAt; } }

        float Raw()
        {
            return on && Time.time > startedAt ? baseTime + (Time.time - startedAt) * rate : baseTime;
        }

        void Rebase()
        {
            baseTime = Raw();
            if (startedAt < Time.time) startedAt = Time.time;
        }

        bool Loops()
        {
            WrapMode m = wrapMode != WrapMode.Default ? wrapMode : owner != null ? owner.wrapMode : WrapMode.Default;
            return m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever;
        }

        // A clip that does not loop stops and rewinds once its length has run.
        void Refresh()
        {
            if (!on || Loops() || Time.time < startedAt) return;
            float t = Raw();
            if (rate >= 0f ? t >= length : t <= 0f)
            {
                on = false;
                baseTime = 0f;
            }
        }

        internal void Start(float at)
        {
            Refresh();
            if (on && startedAt <= Time.time && at <= Time.time) return;
            on = true;
            startedAt = at;
        }

        internal void Halt()
        {
            on = false;
            baseTime = 0f;
        }

        internal float Remaining()
        {
            Refresh();
            if (!on) return 0f;
            if (Loops() || rate == 0f) return float.PositiveInfinity;
            float t = Raw();
            return Mathf.Max(0f, startedAt - Time.time) + (rate > 0f ? (length - t) / rate : t / -rate);
        }
    }

    /// <summary>
    /// Only tracks which states count as playing by Time.time; unlike Unity, no clip ever moves or
    /// changes the object.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        AnimationClip defaultClip;
        List<AnimationState> states = new List<AnimationState>();
        bool woke;

        public AnimationClip clip
        {
            get { return defaultClip; }
            set { Wake(); defaultClip = value; }
        }

        // The engine gives plain components no Awake, so playAutomatically starts the default clip at first use while active.
        void Wake()
        {
            if (woke || !enabled || !gameObject.activeInHierarchy) return;
            woke = true;
            if (playAutomatically && defaultClip != null) Play(defaultClip.name);
        }

        public AnimationState this[string name]
        {
            get
            {
                Wake();
                foreach (AnimationState s in states)
                    if (s.name == name) return s;
                if (clip != null && clip.name == name)
                {
                    AnimationState s = new AnimationState(this, clip, name);
                    states.Add(s);
                    return s;
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                Wake();
                foreach (AnimationState s in states)
                    if (s.playing) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.playing;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s != null && s.clip != clip) states.Remove(s);
            if (s == null || s.clip != clip) states.Add(new AnimationState(this, clip, newName));
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState other in states)
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) other.Halt();
            s.Start(Time.time);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            // Switches at once with no blend and ignores fadeLength; Unity fades the weights over
            // fadeLength seconds.
            Play(animation, mode);
        }

        // CompleteOthers starts the clip once every clip now playing has run out.
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            // The queued play reuses this same state rather than making a copy as Unity does, and
            // fadeLength is ignored.
            AnimationState s = this[animation];
            if (s == null) return null;
            if (queue == QueueMode.PlayNow)
            {
                Play(animation, mode);
                return s;
            }
            float wait = 0f;
            foreach (AnimationState other in states)
                wait = Mathf.Max(wait, other.Remaining());
            if (wait == 0f) Play(animation, mode);
            else
            {
                s.Halt();
                s.Start(Time.time + wait);
            }
            return s;
        }

        public void Stop()
        {
            Wake();
            foreach (AnimationState s in states) s.Halt();
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.Halt();
        }

        public void Rewind()
        {
            Wake();
            foreach (AnimationState s in states) s.time = 0f;
        }

        /// <summary>
        /// Empty here; Unity applies the current animation states to the object's properties at
        /// once.
        /// </summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            Wake();
            return new List<AnimationState>(states).GetEnumerator();
        }
    }
}
