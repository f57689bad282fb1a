/*
 * Take event that starts the assigned particle system playing, and still runs while the sequence
 * is being skipped.
 */
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: PlayParticleSystem")]
    public class PlayParticles : EventBehaviour
    {
        public ParticleSystem particles;

        public override bool RunIfSkipping { get { return true; } }

        public override void Run()
        {
            particles.Play();
        }
    }
}
