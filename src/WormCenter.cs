using UnityEngine;

/// <summary>
/// Marks the middle of the worm boss's arena.
/// </summary>
public class WormCenter : MonoBehaviour
{
    /// <summary>
    /// Static, so only one centre is kept; set when the marker wakes.
    /// </summary>
    public static Vector3 position;

    void Awake()
    {
        position = transform.position;
    }
}
