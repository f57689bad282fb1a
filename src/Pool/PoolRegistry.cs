using System.Collections.Generic;
using UnityEngine;

namespace Pool
{
    /// <summary>
    /// Maps each pool asset to the one live copy that holds its objects, so every script that
    /// names the same pool shares it.
    /// </summary>
    /// <typeparam name="T">Pooled type</typeparam>
    public static class PoolRegistry<T> where T : PooledObject
    {
        // Keyed by reference: a pool and its copy compare by identity, not by Unity's equality.
        private static readonly Dictionary<GenericPool<T>, GenericPool<T>> instances =
            new Dictionary<GenericPool<T>, GenericPool<T>>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// True for a pool whose copy exists, and for that copy itself.
        /// </summary>
        public static bool IsRegistered(GenericPool<T> pool)
        {
            return instances.ContainsKey(pool);
        }

        /// <summary>
        /// Makes the live copy of the pool: active, kept across level loads, and registered for
        /// both the pool and itself.
        /// </summary>
        public static GenericPool<T> CreateInstance(GenericPool<T> pool)
        {
            var instance = Object.Instantiate(pool);
            instance.name = pool.name;
            instance.gameObject.SetActive(true);
            Object.DontDestroyOnLoad(instance.gameObject);

            instances[pool] = instance;
            instances[instance] = instance;
            return instance;
        }

        /// <summary>
        /// The live copy of the pool, or null when it has none.
        /// </summary>
        public static GenericPool<T> GetInstance(GenericPool<T> pool)
        {
            GenericPool<T> instance;
            return instances.TryGetValue(pool, out instance) ? instance : null;
        }

        /// <summary>
        /// Forgets the copy and every pool that named it, so the next use makes a new one.
        /// </summary>
        public static void UnregisterInstance(GenericPool<T> instance)
        {
            var keys = new List<GenericPool<T>>();
            foreach (var entry in instances)
                if (ReferenceEquals(entry.Value, instance) || ReferenceEquals(entry.Key, instance))
                    keys.Add(entry.Key);

            foreach (var key in keys)
                instances.Remove(key);
        }
    }
}
