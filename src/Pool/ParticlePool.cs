/*
 * Wraps GenericPool's Provide overloads for particle prefabs, then starts each provided particle.
 * Every Play first obtains an instance through Provide, then optionally sets the start colour,
 * copies the parent's scale when a parent is given, and finally calls Play. Provide can return
 * null when the pool was destroyed, when the None policy finds the pool exhausted, or when
 * recycling finds no live object. Each overload therefore checks for null, skips setup and hands
 * the null back to the caller.
 */
using UnityEngine;

namespace Pool {
	/// <summary>
	/// Asset providing pooled behaviours
	/// </summary>
	public class ParticlePool : GenericPool<PooledParticle>
    {
        #region Particle Provider

        public PooledParticle Play(Transform parent)
        {
            // base.Provide and the unqualified Provide used by the colour overloads reach the same
            // inherited method, because nothing here overrides it.
            var pooled = base.Provide(parent);
            if(pooled != null)
            {
                // Copies the parent's local scale onto the effect, so a parent scaled by 2 yields
                // an effect with a local scale of 2 as well.
                pooled.gameObject.transform.localScale = parent.transform.localScale;
                pooled.Play();
            }
            return pooled;
        }

        /// <summary>
        /// Pool particle
        /// </summary>
        /// <param name="parent">Parent</param>
        /// <param name="startColor">Start color</param>
        /// <returns>Pooled behaviour</returns>
        public PooledParticle Play(Transform parent, Color startColor)
        {
            var provided = Provide(parent);
            if(provided != null)
            {
                // The colour is applied before Play, so the first emitted particles already use
                // it. The prefab must carry a ParticleSystem on the same GameObject, or
                // GetComponent yields null and this line throws.
                provided.GetComponent<ParticleSystem>().startColor = startColor;
                provided.gameObject.transform.localScale = parent.transform.localScale;
                provided.Play();
            }
            return provided;
        }

        /// <summary>
        /// Provide(position, parent) places the object at the given position rather than at the
        /// parent's position, then assigns the parent as Target.
        /// </summary>
        public PooledParticle Play(Vector3 position, Transform parent)
        {
            var pooled = base.Provide(position, parent);
            if (pooled != null)
            {
                pooled.gameObject.transform.localScale = parent.transform.localScale;
                pooled.Play();
            }

            return pooled;
        }

        public PooledParticle Play(Vector3 position, Quaternion rotation, Transform parent)
        {
            var pooled = base.Provide(position, rotation, parent);
            if (pooled != null)
            {
                pooled.gameObject.transform.localScale = parent.transform.localScale;
                pooled.Play();
            }

            return pooled;
        }

        /// <summary>
        /// Pool an particle
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="parent">Parent</param>
        /// <param name="startColor">Start color</param>
        /// <returns>Pooled particle</returns>
        public PooledParticle Play(Vector3 position, Transform parent, Color startColor)
        {
            var provided = Provide(position, parent);
            if(provided != null)
            {
                provided.GetComponent<ParticleSystem>().startColor = startColor;
                provided.gameObject.transform.localScale = parent.transform.localScale;
                provided.Play();
            }
            return provided;

        }

        /// <summary>
        /// Pool an particle
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="rotation">Rotation</param>
        /// <param name="parent">Parent</param>
        /// <param name="startColor">Start color</param>
        /// <returns>Pooled particle</returns>
        public PooledParticle Play(Vector3 position, Quaternion rotation, Transform parent, Color startColor)
        {
            var provided = Provide(position, rotation, parent);
            if(provided != null)
            {
                provided.GetComponent<ParticleSystem>().startColor = startColor;
                provided.gameObject.transform.localScale = parent.transform.localScale;
                provided.Play();
            }
            return provided;
        }

        /// <summary>
        /// Overloads without a parent leave the prefab's own scale untouched, because there is no
        /// parent to copy it from.
        /// </summary>
        public PooledParticle Play(Vector3 position)
        {
            var pooled = base.Provide(position);
            if(pooled != null)
                pooled.Play();
            return pooled;
        }

        /// <summary>
        /// Pool an particle
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="startColor">Start color</param>
        /// <returns>Pooled particle</returns>
        public PooledParticle Play(Vector3 position, Color startColor)
        {
            var provided = Provide(position);
            if(provided != null)
            {
                provided.GetComponent<ParticleSystem>().startColor = startColor;
                provided.Play();
            }
            return provided;
        }

        /// <summary>
        /// The rotation is set on the transform before Play starts emitting.
        /// </summary>
        public PooledParticle Play(Vector3 position, Quaternion rotation)
        {
            var pooled = base.Provide(position, rotation);
            if (pooled != null)
                pooled.Play();

            return pooled;
        }

        /// <summary>
        /// Pool an particle
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="rotation">Rotation</param>
        /// <param name="startColor">Start color</param>
        /// <returns>Pooled particle</returns>
        public PooledParticle Play(Vector3 position, Quaternion rotation, Color startColor)
        {
            var provided = Provide(position, rotation);
            if(provided != null)
            {
                provided.GetComponent<ParticleSystem>().startColor = startColor;
                provided.Play();
            }
            return provided;
        }

        /// <summary>
        /// Uses the position the pool gave the object when it was filled, and only starts playback.
        /// </summary>
        public PooledParticle Play()
        {
            var pooled = base.Provide();
            if (pooled != null)
                pooled.Play();

            return pooled;
        }

        /// <summary>
        /// Pool an particle
        /// </summary>
        /// <param name="startColor">Start color</param>
        /// <returns>Pooled particle</returns>
        public PooledParticle Play(Color startColor)
        {
            var provided = Provide();
            if(provided != null)
            {
                provided.GetComponent<ParticleSystem>().startColor = startColor;
                provided.Play();
            }
            return provided;
        }
        #endregion
    }
}
