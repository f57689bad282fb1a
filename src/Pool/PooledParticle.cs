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
        /// Called when the particle leaves its user: the pool takes it to play elsewhere, or it
        /// has played out and gone back to the pool.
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
        /// Stops emitting; the particle returns to its pool once its systems have stopped. The
        /// user lets it go here, so it is not called back.
        /// </summary>
        public void Stop()
        {
            OnReused = null;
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
            var onReused = OnReused;
            OnReused = null;
            Dispose();
            if (onReused != null)
                onReused();
        }
    }
}
