/*
 * Copies the two inspector flags onto the nearest ancestor Orbit at Start, then disables itself so
 * the copy happens once.
 */
using QuavoVio.Extensions;
using Terrain.Dynamic_Elements;
using UnityEngine;

namespace Enemies.EnemyTypes.Satellite {
    public class OrbitConfig : MonoBehaviour {

        [SerializeField]
        private bool lookAtOrbitTarget;

        [SerializeField]
        private bool blockVerticalFacing;

        private Orbit orbit;
        public Orbit Orbit {
            get {
                // Cached after the first successful lookup; if no ancestor has an Orbit it stays
                // null and is searched again on every access.
                if (orbit == null) {
                    orbit = this.GetComponentInAncestor<Orbit>();
                }
                return orbit;
            }
        }

        // Use this for initialization
        private void Start () {

            Orbit.FaceTarget = lookAtOrbitTarget;

            Orbit.BlockVerticalFacing = blockVerticalFacing;

            this.enabled = false;
        }
    }
}
