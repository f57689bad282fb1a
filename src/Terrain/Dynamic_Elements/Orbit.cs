/*
 * Moves the object in a circle around a target transform, optionally adds a vertical sine wave,
 * and can keep the object facing the target. The first Update that has a target measures the
 * starting radius, angle and height relative to it. Later frames advance a time counter and
 * rebuild the relative position from those values, then map it to world space through the target
 * with the TransformPoint extension. When selected in the editor, the object draws its upcoming
 * orbit as gizmos.
 */
using UnityEngine;
using UnExt;

namespace Terrain.Dynamic_Elements
{
    public class Orbit : MonoBehaviour
    {
        [SerializeField]
        Transform around;
        [SerializeField]
        private float orbitPeriod = 10;
        [SerializeField]
        private float waveHeight;
        [SerializeField]
        private float wavePeriod;
        [SerializeField]
        private bool faceTarget = true;
        [SerializeField]
        private bool blockVerticalFacing;
        public Transform Around
        {
            get
            {
                return around;
            }

            // A target can only be assigned while none is set, and any later assignment is
            // ignored.
            set
            {
                if(around == null)
                    around = value;
            }
        }

        public bool FaceTarget
        {
            get
            {
                return faceTarget;
            }

            set
            {
                faceTarget = value;
            }
        }

        public bool BlockVerticalFacing
        {
            get
            {
                return blockVerticalFacing;
            }

            set
            {
                blockVerticalFacing = value;
            }
        }

        private float time = 0;
        float tau = (float)Mathf.PI * 2;
        float refRad;
        float radius;
        float refHeight;
        bool initialized;

        private void Update()
        {
            // Without a target the component does nothing and tries again on the next frame.
            if (!initialized)
            {
                if (around != null)
                    Initialize();
                else
                    return;
            }

            time += Time.deltaTime;

            float xPositionAtTime = GetXPositionAtTime(time);
            float zPositionAtTime = GetZPositionAtTime(time);
            float heightAtTime = GetHeightAtTime(time);

            var localOrbitPosition = new Vector3(xPositionAtTime, refHeight + heightAtTime, zPositionAtTime);

            transform.position = localOrbitPosition.TransformPoint(around);

            if (faceTarget)
            {
                if (!blockVerticalFacing)
                {
                    transform.LookAt(around);
                }
                else
                {
                    // Looks at the target's x and z at its own height, so it only turns about the
                    // vertical axis.
                    transform.LookAt(new Vector3(around.position.x, transform.position.y, around.position.z));
                }
            }
        }

        private void Initialize()
        {
            initialized = true;
            // The start angle is chosen so that x = sin and z = cos. Asin only returns angles from
            // -π/2 to π/2, so offsets with z < 0 are mirrored to π - asin. For example, x = 0.6
            // and z = -0.8 give asin ≈ 0.64 and refRad ≈ 2.50, whose sine is 0.6 and cosine is
            // -0.8 as required.
            var inverted = transform.position.InverseTransformPoint(around);
            var flat = new Vector3(inverted.x, 0, inverted.z);
            var normalized = flat.normalized;
            var x = normalized.x;
            var z = normalized.z;
            var asin = Mathf.Asin(x);
            refRad = asin;
            if (z < 0)
                refRad = Mathf.PI - refRad;
            radius = flat.magnitude;
            refHeight = inverted.y;
        }

        private float GetXPositionAtTime(float t)
        {
            // The angle moves a full turn every orbitPeriod seconds, starting from refRad, so at
            // time zero the point matches the starting offset.
            return radius * Mathf.Sin(refRad + tau * t / orbitPeriod);
        }

        private float GetZPositionAtTime(float t)
        {
            return radius * Mathf.Cos(refRad + tau * t / orbitPeriod);
        }
        private float GetHeightAtTime(float t)
        {
            // A wave period of zero turns the wave off and avoids dividing by zero.
            if (wavePeriod == 0)
                return 0;
            return Mathf.Sin(tau * t / wavePeriod) * waveHeight;
        }

        private void OnDrawGizmosSelected()
        {
            if (!initialized)
                return;
            var previousGizmoColor = Gizmos.color;
            var wireSize = new Vector3(.25f, .25f, .25f);
            // Samples one full period ahead of the current time in 100 steps. Magenta boxes mark
            // the flat circle and cyan spheres mark the path with the wave added.
            for (float t = time; t < time + orbitPeriod; t += orbitPeriod / 100f)
            {
                float x = GetXPositionAtTime(t);
                float z = GetZPositionAtTime(t);
                float h = GetHeightAtTime(t);
                var nonOscilatingPoint = new Vector3(x, refHeight, z);
                var localPoint = nonOscilatingPoint + Vector3.up * h;
                Gizmos.color = Color.magenta;
                Gizmos.DrawWireCube(nonOscilatingPoint.TransformPoint(around), wireSize);

                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(localPoint.TransformPoint(around), wireSize.x);
            }
            // Restores the previous gizmo colour so that other gizmo drawing is not affected.
            Gizmos.color = previousGizmoColor;
        }
    }
}
