using UnityEngine;

/// <summary>
/// The galleries of what has been unlocked (enemies, equipment).
/// </summary>
public class AchievementGrid : MonoBehaviour
{
    /// <summary>
    /// World position of the gallery button selected last.
    /// </summary>
    public static Vector3 selectedPos;
}
