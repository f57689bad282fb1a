// Stand-in for the Unity engine (UnityEngine): the rigidbody, moved by Physics.Simulate each fixed step.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        Acceleration = 5
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic
    }

    public class Rigidbody : Component
    {
        const float MaxAngularVelocity = 7f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        // Forces gathered until the next step, as accelerations and velocity changes.
        Vector3 acceleration, velocityChange, angularAcceleration;
        bool hasMovePosition, hasMoveRotation;
        Vector3 movePosition;
        Quaternion moveRotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Acceleration)
                acceleration += force;
            else if (mode == ForceMode.Impulse)
                velocityChange += force / mass;
            else
                acceleration += force / mass;
        }

        public void AddRelativeTorque(Vector3 torque)
        {
            // Torque is divided by mass here, unlike Unity, which divides it by the inertia
            // tensor, and this stub takes no ForceMode argument.
            angularAcceleration += transform.TransformDirection(torque) / mass;
        }

        // Pushes away from the explosion (its point lowered by upwardsModifier for the direction),
        // fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            Vector3 at = transform.position;
            float distance = (at - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            Vector3 away = at - (explosionPosition - new Vector3(0f, upwardsModifier, 0f));
            float strength = explosionRadius > 0f ? explosionForce * (1f - distance / explosionRadius) : explosionForce;
            // The whole force acts through the body's position, so it never adds spin, unlike
            // Unity, which pushes at the collider's nearest point and can turn the body.
            AddForce(away.normalized * strength);
        }

        public void MovePosition(Vector3 position)
        {
            movePosition = position;
            hasMovePosition = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            moveRotation = rot;
            hasMoveRotation = true;
        }

        /// <summary>
        /// Empty here, because this stub never puts a body to sleep; Unity wakes a sleeping body.
        /// </summary>
        public void WakeUp()
        {
        }

        internal void Integrate(float step)
        {
            Transform t = transform;
            if (hasMovePosition)
                t.position = movePosition;
            if (hasMoveRotation)
                t.rotation = moveRotation;
            hasMovePosition = hasMoveRotation = false;
            Vector3 a = acceleration, dv = velocityChange, aa = angularAcceleration;
            acceleration = velocityChange = angularAcceleration = Vector3.zero;
            if (isKinematic)
            {
                velocity = angularVelocity = Vector3.zero;
                return;
            }
            if (useGravity)
                a += Physics.gravity;
            Vector3 v = (velocity + dv + a * step) * Math.Max(0f, 1f - step * drag);
            velocity = v;
            Vector3 w = (angularVelocity + aa * step) * Math.Max(0f, 1f - step * angularDrag);
            if (w.magnitude > MaxAngularVelocity)
                w = w.normalized * MaxAngularVelocity;
            angularVelocity = w;
            t.position += v * step;
            float turn = w.magnitude;
            if (turn > 0f)
                t.rotation = Quaternion.AngleAxis(turn * step * Mathf.Rad2Deg, w / turn) * t.rotation;
        }
    }
}
