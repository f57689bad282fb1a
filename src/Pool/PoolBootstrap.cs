/*
 * Initializes the configured object pools and then the particle pools, one pool per frame through
 * a coroutine started in Start. Once every pool is initialized, it removes either its whole
 * GameObject or only this component.
 */
using System.Collections;
using UnityEngine;

namespace Pool {
    public class PoolBootstrap : MonoBehaviour
    {
        [SerializeField]
        private bool destroyGameObject;

        [SerializeField]
        private ObjectPool[] objectPools;

        [SerializeField]
        private ParticlePool[] particlePools;

        #region Unity Calls

        private void Start()
        {
            StartCoroutine(InitializePools());
        }

        #endregion

        #region Bootstrap

        private IEnumerator InitializePools()
        {
            if (objectPools != null)
            {
                for (var i = 0; i < objectPools.Length; ++i)
                {
                    objectPools[i].Initialize();
                    // Yielding after each Initialize spreads the instantiation cost of each pool's
                    // prefab fill across separate frames.
                    yield return null;
                }
            }

            if (particlePools != null)
            {
                for (var i = 0; i < particlePools.Length; ++i)
                {
                    particlePools[i].Initialize();
                    yield return null;
                }
            }

            // Runs only after every pool is initialized. It destroys the whole GameObject when
            // configured to, and otherwise removes just this component.
            if (destroyGameObject)
                Destroy(gameObject);
            else
                Destroy(this);
        }

        #endregion
    }
}
