using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Pool
{
    /// <summary>
    /// Pool used to spawn any MonoBehaviours
    /// </summary>
    /// <typeparam name="T">Behaviour Type</typeparam>
    public class GenericPool<T> : Pool where T : PooledObject
    {
        private bool _instanceDestroyed;
        private List<T> _instanceAvailableObjects;
        private List<T> _instanceUsedObjects;


        /// <summary>
        /// Is the pool been initialized?
        /// </summary>
        public bool IsInitialized
        {
            // Initialization state is decided by PoolRegistry<T>, not by whether the lists below
            // exist.
            get { return PoolRegistry<T>.IsRegistered(this); }
        }

        #region Unity Calls

        private void OnDestroy()
        {
            // Set before teardown so that Replace callbacks and later Provide calls become no-ops
            // or return null.
            _instanceDestroyed = true;

            // Destroy all left objects
            foreach (var instanceUsedObject in _instanceUsedObjects)
                if (instanceUsedObject)
                    Destroy(instanceUsedObject.gameObject);

            _instanceUsedObjects.Clear();
            
            foreach (var instanceAvailableObject in _instanceAvailableObjects)
                if (instanceAvailableObject)
                    Destroy(instanceAvailableObject.gameObject);

            _instanceAvailableObjects.Clear();

            // Delist pool
            PoolRegistry<T>.UnregisterInstance(this);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize the pool
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized)
                return;

            // All setup goes on the instance the registry returns. Provide later reaches that same
            // instance through GetInstance.
            var instance = PoolRegistry<T>.CreateInstance(this);

            instance._instanceAvailableObjects = new List<T>(instance.PoolSize);
            instance._instanceUsedObjects = new List<T>(instance.PoolSize);
            // Spawns the initial objects now, so the first Provide call does not pay for
            // instantiation.
            instance._InstanceFill();
        }

        #endregion

        #region Behaviour Provisioning

        /// <summary>
        /// Pool an object to a parent
        /// </summary>
        /// <param name="parent">Parent</param>
        /// <returns>Pooled Object</returns>
        public T Provide(Transform parent)
        {
            // Uses the parent's world position, so `parent` must not be null.
            return Provide(parent.position, parent);
        }

        /// <summary>
        /// Pool an object to a parent
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="parent">Parent</param>
        /// <returns>Pooled object</returns>
        public T Provide(Vector3 position, Transform parent)
        {
            // Try to pool an object otherwise return a null reference
            var pooled = Provide(position);
            // A null result, from a destroyed or exhausted pool, is passed through unchanged.
            if (pooled != null)
                pooled.Target = parent;

            return pooled;
        }

        /// <summary>
        /// Pool an object to a parent
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="rotation">Rotation</param>
        /// <param name="parent">Parent</param>
        /// <returns>Pooled object</returns>
        public T Provide(Vector3 position, Quaternion rotation, Transform parent)
        {
            // Try to pool an object otherwise return a null reference
            var pooled = Provide(position, rotation);
            if (pooled != null)
                pooled.Target = parent;

            return pooled;
        }

        /// <summary>
        /// Pool an object
        /// </summary>
        /// <param name="position">Position</param>
        /// <returns>Pooled object</returns>
        public T Provide(Vector3 position)
        {
            var pooled = Provide();
            if (pooled != null)
                pooled.transform.position = position;

            return pooled;
        }

        /// <summary>
        /// Pool an object
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="rotation">Rotation</param>
        /// <returns>Pooled object</returns>
        public T Provide(Vector3 position, Quaternion rotation)
        {
            var pooled = Provide();
            if (pooled != null)
            {
                pooled.transform.position = position;
                pooled.transform.rotation = rotation;
            }

            return pooled;
        }

        /// <summary>
        /// Pool an object
        /// </summary>
        /// <returns>Pooled object</returns>
        public T Provide()
        {
            // Lazy initialization lets Provide work on a pool the bootstrap has not warmed yet,
            // but that call then spawns the whole pool.
            if (!IsInitialized)
                Initialize();

            var instance = PoolRegistry<T>.GetInstance(this);
            return instance._InstanceProvide();
        }

        /// <summary>
        /// Pool an object from this object pool
        /// </summary>
        /// <returns>Pooled Object</returns>
        private T _InstanceProvide()
        {
            // The lists exist only on the instance set up by Initialize.
            if (_instanceAvailableObjects == null)
                throw new InvalidOperationException("Asked for an object from an uninitialized pool");

            if (_instanceDestroyed)
            {
                Debug.LogWarning("Asking for new elements from a destroyed pool");
                return null;
            }

            // If no objects are available
            if (_instanceAvailableObjects.Count == 0)
            {
                // But objects can still be spawned
                if (PoolSize > _instanceAvailableObjects.Count + _instanceUsedObjects.Count)
                {
                    _InstanceFill();
                    return _InstanceProvide();
                }

                // Objects cannot be spawned, use pool policy
                var policy = Policy;
                switch (policy)
                {
                    // Nothing can be done, return a null reference
                    case PoolReusePolicy.None:
                        return null;

                    // Resize the pool once
                    // Recurse the provide method
                    // Pool JIT
                    case PoolReusePolicy.Resize:
                        // Grows by half the current size, but by at least 1. For example, PoolSize
                        // 20 becomes 30, and PoolSize 0 or 1 grows by 1, so the recursion always
                        // finds an object.
                        _InstanceResize(Mathf.Max(1, PoolSize / 2));
                        return _InstanceProvide();

                    // Recycle the oldest used object
                    case PoolReusePolicy.RecycleOldest:
                        // Can return null when every used object was destroyed outside the pool.
                        return _InstanceRecycleOldest();

                    default:
                        throw new InvalidOperationException("Unknown pool policy '" + Policy + "'");
                }
            }

            // Objects are available, pool one
            var provided = _instanceAvailableObjects[0];
            _instanceAvailableObjects.RemoveAt(0);
            // Appending keeps the used list in provide order, and RecycleOldest relies on index 0
            // being the oldest.
            _instanceUsedObjects.Add(provided);

            // Startup the provided object
            provided.Prepare(
                delegate // Release function
                {
                    _InstanceReleaseObject(provided);
                },
                delegate // Replace function
                {
                    _InstanceReplaceObject(provided);
                }
                );
            return provided;
        }

        private void _InstanceReleaseObject(T pooled)
        {
            // Release is expected only for objects currently in use. Otherwise an error is logged
            // with the object as context.
            if (!_instanceUsedObjects.Remove(pooled))
                Debug.LogError("Releasing an object which was not in use", pooled.gameObject);

            // Set the object unusable
            pooled.gameObject.SetActive(false);
            // Re-add it to the pool of available
            _instanceAvailableObjects.Add(pooled);
        }

        private void _InstanceReplaceObject(T pooled)
        {
            if(_instanceDestroyed)
                return;

            Debug.LogWarning("Object " + typeof(T) + " '" + pooled.gameObject.name + "' has been removed from pool '" + gameObject.name + "'");

            // The object is dropped without being re-added. The tracked count falls below
            // PoolSize, so the next empty Provide spawns a replacement.
            _instanceUsedObjects.Remove(pooled);
        }

        private void _InstanceResize(int extraSize)
        {
            if(_instanceDestroyed)
                return;

            // The PoolSize setter clamps the result at 0 or above.
            PoolSize += extraSize;
            _InstanceFill();
        }

        private void _InstanceFill()
        {
            // Spawns only the shortfall. For example, PoolSize 30 with 12 available and 15 used
            // spawns 3.
            var elementDiff = PoolSize - (_instanceAvailableObjects.Count + _instanceUsedObjects.Count);
            var spawnAreaLocation = new Vector3(1000, 1000, 1000);

            for (var i = 0; i < elementDiff; ++i)
            {
                var randomPrefab = RandomPrefab;
                // Spawns inside a radius-100 sphere around (1000, 1000, 1000), using the prefab's
                // own rotation. The cast throws InvalidCastException if a prefab is not a T.
                var pooled = (T) Instantiate(randomPrefab, Random.insideUnitSphere*100 + spawnAreaLocation,
                                             randomPrefab.transform.rotation);

                // Called while the object is still a root, which DontDestroyOnLoad requires. It is
                // parented under the pool further down.
                DontDestroyOnLoad(pooled.gameObject);
                pooled.gameObject.SetActive(false);
                _instanceAvailableObjects.Add(pooled);
                pooled.transform.parent = transform;
            }

        }

        private T _InstanceRecycleOldest()
        {
            if(_instanceDestroyed)
                return null;

            T latest = null;
            // Discards entries destroyed outside the pool until a live one is found or the list is
            // empty.
            while (!latest && _instanceUsedObjects.Count > 0)
            {
                latest = _instanceUsedObjects[0];

                if (!latest)
                {
                    Debug.LogWarning("A pooled object ot type '" + typeof(T) + "' in use has " +
                                     "been ungracefully destroyed", gameObject);
                }
                // The taken entry leaves the front of the list. A live one is re-appended below,
                // which makes it the newest.
                _instanceUsedObjects.RemoveAt(0);
            }

            // Still no object available?
            if (!latest)
                return null;

                // The object is reset and deactivated like an available one before Prepare hands
                // it out again with fresh callbacks.
                latest.Reuse();
                latest.gameObject.SetActive(false);
                _instanceUsedObjects.Add(latest);

            latest.Prepare(
                    delegate // Release function
                    {
                        _InstanceReleaseObject(latest);
                    },
                    delegate // Replace function
                    {
                        _InstanceReplaceObject(latest);
                    });

            return latest;
        }

        #endregion
    }
}
