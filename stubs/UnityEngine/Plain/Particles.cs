// Stand-in for the Unity engine (UnityEngine): particle systems; they emit nothing and keep play time by Time.time.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public bool enableEmission = true;
        public float emissionRate = 10f;
        public Color startColor = Color.white;
        public float startSize = 1f, startSpeed = 5f, startLifetime = 5f;

        enum State { Stopped, Playing, Paused }
        State state;
        float baseTime, startedAt;
        bool woke;

        public bool isPlaying { get { return Refresh() == State.Playing; } }

        public float time
        {
            get
            {
                Refresh();
                float t = state == State.Playing ? baseTime + Time.time - startedAt : baseTime;
                return loop && duration > 0f ? t % duration : t;
            }
        }

        // The engine gives plain components no Awake, so playOnAwake starts the system at its first use while active.
        // A system that does not loop stops once its duration has run.
        State Refresh()
        {
            if (!woke && gameObject.activeInHierarchy)
            {
                woke = true;
                if (playOnAwake)
                {
                    state = State.Playing;
                    startedAt = Time.time;
                }
            }
            if (state == State.Playing && !loop && baseTime + Time.time - startedAt >= duration)
            {
                state = State.Stopped;
                baseTime = 0f;
            }
            return state;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.Refresh() == State.Playing) continue;
                if (p.state == State.Stopped) p.baseTime = 0f;
                p.startedAt = Time.time;
                p.state = State.Playing;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Refresh();
                p.state = State.Stopped;
                p.baseTime = 0f;
            }
        }

        // As in the engine, simulating leaves the system paused at the simulated time.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Refresh();
                float from = restart ? 0f : p.time;
                p.baseTime = from + t;
                p.state = State.Paused;
            }
        }

        public void Clear(bool withChildren = true)
        {
        }

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color)
        {
        }
    }
}
