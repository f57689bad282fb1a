using System;
using UnityEngine;

namespace Pool
{
    /// <summary>
    /// An object a pool lends out. Dispose gives it back; while lent it can follow a target.
    /// </summary>
    public class PooledObject : MonoBehaviour, IDisposable
    {
        #region Internal Fields

        private Action release;
        private Action replace;

        private Transform target;
        private Vector3 targetOffset;

        #endregion

        #region Properties

        /// <summary>
        /// Transform this object follows while lent, keeping the offset it had when set; null
        /// follows nothing.
        /// </summary>
        public Transform Target
        {
            get { return target; }
            set
            {
                target = value;
                if (target != null)
                    targetOffset = transform.position - target.position;
            }
        }

        #endregion

        #region Pool Calls

        /// <summary>
        /// Called by the pool as it lends the object: release gives it back to the pool, replace
        /// tells the pool it was destroyed while lent.
        /// </summary>
        public void Prepare(Action release, Action replace)
        {
            this.release = release;
            this.replace = replace;
            target = null;
        }

        /// <summary>
        /// Called by the pool when it takes the object back from its current user to lend it
        /// again.
        /// </summary>
        public virtual void Reuse()
        {
            release = null;
            replace = null;
            target = null;
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Gives the object back to its pool, which deactivates it. Does nothing for an object no
        /// pool lent, or one already given back.
        /// </summary>
        public void Dispose()
        {
            // Once back in the pool a destruction no longer concerns it.
            var releaseFunction = release;
            release = null;
            replace = null;
            target = null;
            if (releaseFunction != null)
                releaseFunction();
        }

        #endregion

        #region Unity Calls

        protected virtual void LateUpdate()
        {
            if (target != null)
                transform.position = target.position + targetOffset;
        }

        private void OnDestroy()
        {
            var replaceFunction = replace;
            replace = null;
            release = null;
            if (replaceFunction != null)
                replaceFunction();
        }

        #endregion
    }
}
