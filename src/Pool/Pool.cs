/*
 * Holds the inspector-configured settings that GenericPool reads: the prefab set, the reuse policy
 * and the capacity.
 */
using UnityEngine;

namespace Pool {
    public class Pool : MonoBehaviour
    {
        #region Internal Fields

        [SerializeField]
        private PooledObject[] prefabs;

        [SerializeField]
        private PoolReusePolicy policy;

        [SerializeField]
        private int poolSize = 10;

        #endregion

        #region Properties

        /// <summary>
        /// Number of prefabs
        /// </summary>
        public int PrefabCount
        {
            get { return prefabs != null ? prefabs.Length : 0; }
        }

        /// <summary>
        /// Random generated prefab
        /// </summary>
        protected PooledObject RandomPrefab
        {
            get
            {
                // The integer Random.Range excludes its upper bound, so with three prefabs the
                // index is 0, 1 or 2. An empty or unassigned array makes the indexing throw, so at
                // least one prefab is required.
                var prefabId = Random.Range(0, prefabs.Length);
                return prefabs[prefabId];
            }
        }

        #endregion

        #region Behaviour Memory Limit

        /// <summary>
        /// Pool size of this pool asset
        /// </summary>
        public int PoolSize
        {
            get { return poolSize; }

            protected set
            {
                // Clamps the value at zero, so setting -3 stores 0. Resizing grows the pool
                // through this setter.
                poolSize = Mathf.Max(0, value);
            }
        }

        public PoolReusePolicy Policy
        {
            get { return policy; }
        }

        #endregion
    }
}
