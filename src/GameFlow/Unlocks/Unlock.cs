using System;
using UnityEngine;

namespace GameFlow.Unlocks
{
    /// <summary>
    /// One unlock's value as Unlock_System gave it; it does not follow later changes, so ask the
    /// system again to see them.
    /// </summary>
    [Serializable]
    public class Unlock
    {
        public int unlock_value;

        public Unlock( int value )
        {
            this.unlock_value = value;
        }

        public bool HasReached( int value )
        {
            return this.unlock_value >= value;
        }

        /// <summary>
        /// Progress towards value, from 0 to 1; e.g. 3 towards 4 gives 0.75. A target of zero or
        /// less is reached already.
        /// </summary>
        public float GetRatioTo( int value )
        {
            if( value <= 0 )
            {
                return 1;
            }
            return Mathf.Clamp01( (float)this.unlock_value / value );
        }
    }
}
