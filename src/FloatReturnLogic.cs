/*
 * Base component whose GetValue returns 0 unless a subclass overrides it.
 */
using UnityEngine;

public class FloatReturnLogic : MonoBehaviour
{
    public virtual float GetValue()
    {
        return 0;
    }
}
