using UnityEngine;

/// <summary>
/// Marks the middle of the police boss's arena; the boss picks the points it flies to around it.
/// </summary>
public class PoliceBossCenter : MonoBehaviour
{
    static PoliceBossCenter instance;

    /// <summary>
    /// The last marker woken; null when there is none.
    /// </summary>
    public static Transform Transform
    {
        get
        {
            return instance ? instance.transform : null;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
