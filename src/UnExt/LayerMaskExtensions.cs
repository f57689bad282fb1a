using UnityEngine;

namespace UnExt
{
    public static class LayerMaskExtensions
    {
        /// <summary>
        /// A mask holding the layers of these indices, e.g. { 9 } gives 1 &lt;&lt; 9.
        /// </summary>
        public static LayerMask CreateMask(this int[] layers)
        {
            int mask = 0;
            foreach (int layer in layers)
            {
                mask |= 1 << layer;
            }
            LayerMask result = mask;
            return result;
        }

        /// <summary>
        /// A mask holding the named layers; a name with no layer adds nothing.
        /// </summary>
        public static LayerMask CreateMask(this string[] layerNames)
        {
            LayerMask result = LayerMask.GetMask(layerNames);
            return result;
        }

        /// <summary>
        /// True when the object's layer is in the mask.
        /// </summary>
        public static bool Matches(this LayerMask mask, GameObject gameObject)
        {
            return (mask.value & (1 << gameObject.layer)) != 0;
        }
    }
}
