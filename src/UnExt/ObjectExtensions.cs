using UnityEngine;

namespace UnExt
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Object.Instantiate typed as the original, callable on any object as
        /// this.Instantiate(prefab, position, rotation).
        /// </summary>
        public static T Instantiate<T>(this Object self, T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Object.Instantiate(original, position, rotation);
        }
    }
}
