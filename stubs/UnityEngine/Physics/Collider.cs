// Stand-in for the Unity engine (UnityEngine): colliders, each seen as its world-space axis-aligned bounds.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        /// <summary>
        /// Computed even when the collider is disabled or its object is inactive, where Unity
        /// reports empty bounds.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                GetBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || ray.direction.sqrMagnitude == 0f)
                return false;
            GetBox(out Vector3 min, out Vector3 max);
            return Physics.CastBox(this, min, max, ray.origin, ray.direction.normalized, 0f, maxDistance, false, out hitInfo);
        }

        // World-space box; a bare Collider is a point at its transform.
        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        // Box of local center and half sizes (already scaled) turned by the transform's rotation.
        internal void Box(Vector3 localCenter, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(localCenter);
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(half.x, 0f, 0f), ay = r * new Vector3(0f, half.y, 0f), az = r * new Vector3(0f, 0f, half.z);
            Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale, z = size;
            Box(center, new Vector3(z.x * s.x, z.y * s.y, z.z * s.z) * 0.5f, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center), e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz);
            float r = radius * across, h = Math.Max(height * along * 0.5f, r);
            Box(center, new Vector3(direction == 0 ? h : r, direction == 1 ? h : r, direction == 2 ? h : r), out min, out max);
        }
    }

    // A mesh collider is tested as a unit box under its transform (meshes carry no geometry here).
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Box(Vector3.zero, transform.lossyScale * 0.5f, out min, out max);
        }
    }

    /// <summary>
    /// Empty here, while Unity's material holds friction and bounciness. This simulation reads no
    /// material.
    /// </summary>
    public class PhysicMaterial : Object
    {
    }
}
