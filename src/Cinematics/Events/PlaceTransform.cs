using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Event used to place a game object to a new location.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Event: Place Transform")]
    class PlaceTransform : EventBehaviour
    {
        /// <summary>
        /// game object to place.
        /// </summary>
        public Transform toPlace;

        /// <summary>
        /// target
        /// </summary>
        public Transform destination;

        public bool doRotation;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        public override void Run()
        {
            toPlace.position = destination.position;

            // Position always follows the destination; rotation only when doRotation is set.
            if (doRotation)
                toPlace.rotation = destination.rotation;

            // Only enemy controllers get their physics position reset; other objects are just
            // moved.
            Enemy_CharacterController placed = toPlace.GetComponent<Enemy_CharacterController>();

            if (placed)
                placed.ResetPhysicsIntegrityPosition();
        }
    }
}
