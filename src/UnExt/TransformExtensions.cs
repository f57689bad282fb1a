using UnityEngine;

namespace UnExt
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Signed angle in degrees, turning about up, from forward to the direction of the target
        /// as seen from this transform; positive turns toward the right as Quaternion.Euler does.
        /// </summary>
        public static float AngleTo(this Transform transform, Vector3 target, Vector3 up, Vector3 forward)
        {
            Vector3 axis = up.normalized;
            Vector3 direction = target - transform.position;
            // Both vectors are taken on the plane across the axis: the cross product's part along
            // the axis is the sine term, the dot product of the flattened vectors the cosine term.
            float sine = Vector3.Dot(axis, Vector3.Cross(forward, direction));
            float cosine = Vector3.Dot(forward, direction) - Vector3.Dot(forward, axis) * Vector3.Dot(direction, axis);
            return Mathf.Atan2(sine, cosine) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Signed angle in degrees on the horizontal (Z-X) plane from this transform's forward to
        /// the point.
        /// </summary>
        public static float AngleZX(this Transform transform, Vector3 point)
        {
            return transform.AngleTo(point, Vector3.up, transform.forward);
        }
    }
}
