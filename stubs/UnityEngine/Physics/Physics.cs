// Stand-in for the Unity engine (UnityEngine): physics queries over collider bounds and the plain fixed-step simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static readonly int[] ignoredLayers = new int[32];
        static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        static Dictionary<(long, bool), Touch> touching = new Dictionary<(long, bool), Touch>();

        // One overlapping pair of a step; point and normal are seen from a (the normal points toward a).
        class Touch
        {
            public Collider a, b;
            public Rigidbody ra, rb;
            public bool trigger;
            public Vector3 point, normal, va, vb;
        }

        internal static void ResetState()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            ignoredPairs.Clear();
            touching = new Dictionary<(long, bool), Touch>();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
                ignoredPairs.Add(Key(collider1, collider2));
            else
                ignoredPairs.Remove(Key(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers[layer1] |= 1 << layer2;
                ignoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1 << layer2);
                ignoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        static long Key(Collider a, Collider b)
        {
            int i = a.GetInstanceID(), j = b.GetInstanceID();
            return i < j ? ((long)i << 32) | (uint)j : ((long)j << 32) | (uint)i;
        }

        // ---- queries: every enabled collider on an active object whose layer is in the mask (triggers too)

        static List<Collider> Colliders(int layerMask)
        {
            // Triggers are always included here. Unity's queries also hit triggers by default, but
            // Physics.queriesHitTriggers or a QueryTriggerInteraction argument can leave them out,
            // and neither exists here.
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0)
                    list.Add(c);
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Casts(origin, direction, 0f, maxDistance, layerMask, false), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return Linecast(start, end, out RaycastHit hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Casts(origin, direction, radius, maxDistance, layerMask, false), out hitInfo);
        }

        // Sorted nearest first; colliders the sphere already touches at the start come first with distance 0.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Casts(origin, direction, radius, maxDistance, layerMask, true);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                c.GetBox(out Vector3 min, out Vector3 max);
                if (SqrDistance(position, min, max) <= radius * radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return CheckCapsule(position, position, radius, layerMask);
        }

        // The capsule is tested as spheres along its segment, spaced at most a radius apart.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            int n = Math.Max(1, (int)Math.Ceiling((end - start).magnitude / Math.Max(radius, 0.001f)));
            foreach (Collider c in Colliders(layerMask))
            {
                c.GetBox(out Vector3 min, out Vector3 max);
                for (int k = 0; k <= n; k++)
                    if (SqrDistance(Vector3.Lerp(start, end, (float)k / n), min, max) <= radius * radius)
                        return true;
            }
            return false;
        }

        static List<RaycastHit> Casts(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool keepStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f)
                return hits;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                c.GetBox(out Vector3 min, out Vector3 max);
                if (CastBox(c, min, max, origin, dir, radius, maxDistance, keepStartOverlaps, out RaycastHit hit))
                    hits.Add(hit);
            }
            return hits;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (hits.Count == 0)
                return false;
            hitInfo = hits[0];
            foreach (RaycastHit h in hits)
                if (h.distance < hitInfo.distance)
                    hitInfo = h;
            return true;
        }

        // A ray (radius 0) or a sphere (the box grown by the radius) against one box. A ray starting
        // inside the box misses it; a sphere touching it at the start misses unless keepStartOverlaps.
        internal static bool CastBox(Collider c, Vector3 min, Vector3 max, Vector3 origin, Vector3 dir, float radius, float maxDistance, bool keepStartOverlaps, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool startsIn = radius > 0f ? SqrDistance(origin, min, max) <= radius * radius
                : origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z;
            if (startsIn)
            {
                if (!keepStartOverlaps)
                    return false;
                hit = new RaycastHit { point = Vector3.zero, normal = -dir, distance = 0f, collider = c };
                return true;
            }
            float tmin = 0f, tmax = maxDistance;
            int axis = -1;
            float side = 0f;
            for (int k = 0; k < 3; k++)
            {
                float o = Get(origin, k), d = Get(dir, k), lo = Get(min, k) - radius, hi = Get(max, k) + radius;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi)
                        return false;
                    continue;
                }
                float t1 = ((d > 0f ? lo : hi) - o) / d, t2 = ((d > 0f ? hi : lo) - o) / d;
                if (t1 >= tmin)
                {
                    tmin = t1;
                    axis = k;
                    side = d > 0f ? -1f : 1f;
                }
                if (t2 < tmax)
                    tmax = t2;
                if (tmin > tmax)
                    return false;
            }
            if (axis < 0)
                return false;
            Vector3 at = origin + dir * tmin;
            hit = new RaycastHit
            {
                point = radius > 0f ? Clamp(at, min, max) : at,
                normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f),
                distance = tmin,
                collider = c
            };
            return true;
        }

        static float Get(Vector3 v, int k)
        {
            return k == 0 ? v.x : k == 1 ? v.y : v.z;
        }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }

        static float SqrDistance(Vector3 p, Vector3 min, Vector3 max)
        {
            return (p - Clamp(p, min, max)).sqrMagnitude;
        }

        // ---- the fixed step

        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.Integrate(step);

            List<Collider> cols = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled)
                    cols.Add(c);
            int n = cols.Count;
            Rigidbody[] bodies = new Rigidbody[n];
            Vector3[] mins = new Vector3[n], maxs = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                cols[i].GetBox(out mins[i], out maxs[i]);
            }

            Dictionary<(long, bool), Touch> now = new Dictionary<(long, bool), Touch>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null || ra != null && ReferenceEquals(ra, rb))
                        continue;
                    Collider a = cols[i], b = cols[j];
                    if ((ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0 || ignoredPairs.Contains(Key(a, b)))
                        continue;
                    if (!(mins[i].x < maxs[j].x && mins[j].x < maxs[i].x && mins[i].y < maxs[j].y && mins[j].y < maxs[i].y && mins[i].z < maxs[j].z && mins[j].z < maxs[i].z))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
                    if (!trigger && !dynA && !dynB)
                        continue;
                    Touch touch = new Touch { a = a, b = b, ra = ra, rb = rb, trigger = trigger };
                    if (!trigger)
                        Resolve(touch, i, j, dynA, dynB, bodies, mins, maxs);
                    now[(Key(a, b), trigger)] = touch;
                }
            }

            Dictionary<(long, bool), Touch> before = touching;
            touching = now;
            foreach (KeyValuePair<(long, bool), Touch> pair in now)
                Send(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (KeyValuePair<(long, bool), Touch> pair in before)
                if (!now.ContainsKey(pair.Key) && Present(pair.Value.a) && Present(pair.Value.b))
                    Send(pair.Value, "Exit");
        }

        // Solid pair: push the moving side(s) out along the axis of least penetration, drop velocity into the surface.
        static void Resolve(Touch t, int i, int j, bool dynA, bool dynB, Rigidbody[] bodies, Vector3[] mins, Vector3[] maxs)
        {
            Vector3 p = mins[i], q = mins[j], r = maxs[i], s = maxs[j];
            Vector3 lo = new Vector3(Math.Max(p.x, q.x), Math.Max(p.y, q.y), Math.Max(p.z, q.z));
            Vector3 hi = new Vector3(Math.Min(r.x, s.x), Math.Min(r.y, s.y), Math.Min(r.z, s.z));
            Vector3 depth = hi - lo;
            int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
            float sign = Get(mins[i] + maxs[i], axis) < Get(mins[j] + maxs[j], axis) ? -1f : 1f;
            Vector3 normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            Vector3 point = (lo + hi) * 0.5f;
            // The contact lies on the face the moving side ends up resting against.
            float faceA = Get(sign > 0f ? mins[i] : maxs[i], axis), faceB = Get(sign > 0f ? maxs[j] : mins[j], axis);
            float face = dynA ? (dynB ? (faceA + faceB) * 0.5f : faceB) : faceA;
            t.point = new Vector3(axis == 0 ? face : point.x, axis == 1 ? face : point.y, axis == 2 ? face : point.z);
            t.normal = normal;
            t.va = t.ra != null ? t.ra.velocity : Vector3.zero;
            t.vb = t.rb != null ? t.rb.velocity : Vector3.zero;
            float d = Get(depth, axis);
            if (dynA)
                Push(t.ra, normal, dynB ? d * 0.5f : d, bodies, mins, maxs);
            if (dynB)
                Push(t.rb, -normal, dynA ? d * 0.5f : d, bodies, mins, maxs);
        }

        static void Push(Rigidbody body, Vector3 normal, float distance, Rigidbody[] bodies, Vector3[] mins, Vector3[] maxs)
        {
            Vector3 move = normal * distance;
            body.transform.position += move;
            for (int k = 0; k < bodies.Length; k++)
            {
                if (ReferenceEquals(bodies[k], body))
                {
                    mins[k] += move;
                    maxs[k] += move;
                }
            }
            // Only the velocity into the surface is removed. No bounce or friction is applied,
            // whereas Unity's solver takes both from the colliders' materials.
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
                body.velocity -= normal * into;
        }

        static bool Present(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void Send(Touch t, string phase)
        {
            if (t.trigger)
            {
                Deliver(t.a, t.ra, "OnTrigger" + phase, t.b);
                Deliver(t.b, t.rb, "OnTrigger" + phase, t.a);
                return;
            }
            bool exit = phase == "Exit";
            // Each collision carries a single contact point, where Unity may report several.
            Deliver(t.a, t.ra, "OnCollision" + phase, new Collision(t.b, t.rb, t.vb - t.va,
                exit ? new ContactPoint[0] : new[] { new ContactPoint(t.point, t.normal, t.a, t.b) }));
            Deliver(t.b, t.rb, "OnCollision" + phase, new Collision(t.a, t.ra, t.va - t.vb,
                exit ? new ContactPoint[0] : new[] { new ContactPoint(t.point, -t.normal, t.b, t.a) }));
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Deliver(Collider c, Rigidbody body, string message, object arg)
        {
            if (c == null)
                return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
