/*
 * Holds combat presentation settings set in the inspector: a colour per damage type, particle
 * pools for hits and feedback, and two damage ratios. Each is exposed through a read-only
 * property. It also raises whenDestroyed once when the component is destroyed.
 */
using System;
using UnityEngine;
using Pool;

namespace Combat
{
    public class CombatConfig : MonoBehaviour
    {
        /// <summary>
        /// Each damage-type colour defaults to alpha 0.35, while defaultColour is opaque white.
        /// </summary>
        [SerializeField]
        private Color physicalColour = new Color(1, 1, 0.30f, 0.35f);
        [SerializeField]
        private Color plasmaColour = new Color(1, 0.30f, 0.05f, 0.35f);
        [SerializeField]
        private Color electricColour = new Color(0, 0.50f, 1, 0.35f);
        [SerializeField]
        private Color defaultColour = Color.white;

        /// <summary>
        /// Pools are only stored and returned here; this class uses none of them itself.
        /// </summary>
        [SerializeField]
        private ParticlePool playerHitParticles;
        [SerializeField]
        private ParticlePool genericHitParticles;

        /// <summary>
        /// Grouped per damage type, physical, plasma and electric, matching the three colours
        /// above.
        /// </summary>
        [SerializeField]
        private ParticlePool physicalHitParticles, plasmaHitParticles, electricHitParticles;
        [SerializeField]
        private ParticlePool physicalWeakParticles, plasmaWeakParticles, electricWeakParticles;

        /// <summary>
        /// The eight feedback pools are split over two declarations of four.
        /// </summary>
        [SerializeField]
        private ParticlePool
            feedbackNullParticles,
            feedbackScratchParticles,
            feedbackMediumParticles,
            feedbackSmashParticles;

        [SerializeField]
        private ParticlePool
            feedbackWeakParticles,
            feedbackResistParticles,
            feedbackBlockParticles,
            feedbackParryParticles;

        /// <summary>
        /// Plain values with no range checks; this class only passes them through the properties
        /// below.
        /// </summary>
        [SerializeField]
        private float smashDamageRatio = 0.16f;
        [SerializeField]
        private float scratchDamageRatio = 0.05f;

        /// <summary>
        /// Subscribers are notified when this component is destroyed.
        /// </summary>
        public event Action whenDestroyed;

        public Color PhysicalColour { get { return physicalColour; } }

        public Color PlasmaColour { get { return plasmaColour; } }

        public Color ElectricColour { get { return electricColour; } }

        public Color DefaultColour { get { return defaultColour; } }

        public ParticlePool PlayerHitParticles { get { return playerHitParticles; } }
        
        public ParticlePool GenericHitParticles { get { return genericHitParticles; } }

        public ParticlePool PhysicalHitParticles { get { return physicalHitParticles; } }

        public ParticlePool PlasmaHitParticles { get { return plasmaHitParticles; } }
        
        public ParticlePool ElectricHitParticles { get { return electricHitParticles; } }
        
        public ParticlePool PhysicalWeakParticles { get { return physicalWeakParticles; } }

        public ParticlePool PlasmaWeakParticles { get { return plasmaWeakParticles; } }

        public ParticlePool ElectricWeakParticles { get { return electricWeakParticles; } }

        public ParticlePool FeedbackNullParticles { get { return feedbackNullParticles; } }

        public ParticlePool FeedbackScratchParticles { get { return feedbackScratchParticles; } }

        public ParticlePool FeedbackMediumParticles { get { return feedbackMediumParticles; } }

        public ParticlePool FeedbackSmashParticles { get { return feedbackSmashParticles; } }

        public ParticlePool FeedbackWeakParticles { get { return feedbackWeakParticles; } }

        public ParticlePool FeedbackResistParticles { get { return feedbackResistParticles; } }
        
        public ParticlePool FeedbackBlockParticles { get { return feedbackBlockParticles; } }

        public ParticlePool FeedbackParryParticles { get { return feedbackParryParticles; } }

        public float SmashDamageRatio { get { return smashDamageRatio; } }

        public float ScratchDamageRatio { get { return scratchDamageRatio; } }

        void OnDestroy()
        {
            // Invokes the event and then clears it, so subscribers are called once and are no
            // longer referenced from here.
            if (whenDestroyed != null)
            {
                whenDestroyed();
                whenDestroyed = null;
            }
        }
    }
}
