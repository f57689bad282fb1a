using UnityEngine;

namespace UnExt
{
    public static class VectorExtensions
    {
        public static float distance(this Vector3 from, Vector3 to)
        {
            return (to - from).magnitude;
        }

        /// <summary>
        /// Squared distance, for comparing against a squared range without a square root.
        /// </summary>
        public static float sqrDistance(this Vector3 from, Vector3 to)
        {
            return (to - from).sqrMagnitude;
        }

        /// <summary>
        /// Squared length of the vector, i.e. the squared distance of a difference of points.
        /// </summary>
        public static float sqrDistance(this Vector3 vector)
        {
            return vector.sqrMagnitude;
        }

        /// <summary>
        /// The world point given in the local space of the transform (its position, rotation and
        /// scale).
        /// </summary>
        public static Vector3 TransformPoint(this Vector3 point, Transform frame)
        {
            return frame.TransformPoint(point);
        }

        /// <summary>
        /// The world point in the local space of the transform.
        /// </summary>
        public static Vector3 InverseTransformPoint(this Vector3 point, Transform frame)
        {
            return frame.InverseTransformPoint(point);
        }

        /// <summary>
        /// The point in the local space of a frame at origin turned by rotation (no scale).
        /// </summary>
        public static Vector3 InverseTransformPoint(this Vector3 point, Vector3 origin, Quaternion rotation)
        {
            return Quaternion.Inverse(rotation) * (point - origin);
        }

        /// <summary>
        /// The world point of a point given in the local space of a frame at origin turned by
        /// rotation (no scale).
        /// </summary>
        public static Vector3 TransformPoint(this Vector3 point, Vector3 origin, Quaternion rotation)
        {
            return origin + rotation * point;
        }
    }
}
