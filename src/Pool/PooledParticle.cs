using System;
using UnityEngine;

namespace Pool
{
    /// <summary>
    /// A pooled particle effect: Play shows it, and it goes back to its pool by itself once every
    /// particle system on it has stopped playing.
    /// </summary>
    public class PooledParticle : PooledObject
    {
        private bool playing;

        /// <summary>
        /// Called when the pool takes this particle from its user to play it elsewhere.
        /// </summary>
        public Action OnReused { get; set; }

        public void Play()
        {
            gameObject.SetActive(true);
            foreach (var system in GetComponentsInChildren<ParticleSystem>())
                system.Play();
            playing = true;
        }

        /// <summary>
        /// Stops emitting; the particle returns to its pool once its systems have stopped.
        /// </summary>
        public void Stop()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>())
                system.Stop();
        }

        public override void Reuse()
        {
            var onReused = OnReused;
            OnReused = null;
            playing = false;
            base.Reuse();
            if (onReused != null)
                onReused();
        }

        private void Update()
        {
            if (!playing)
                return;

            foreach (var system in GetComponentsInChildren<ParticleSystem>())
                if (system.isPlaying)
                    return;

            playing = false;
            OnReused = null;
            Dispose();
        }
    }
}
