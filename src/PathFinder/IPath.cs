/*
 * Route with a length, a distance, and a next point and transform. Remainder gives another IPath,
 * and tests are provided for nearness, validity and reachability.
 */
using UnityEngine;

namespace PathFinder
{
    public interface IPath
    {
        bool IsEmpty { get; }

        int Length { get; }

        float Distance { get; }

        Vector3 NextPoint { get; }

        Transform NextTransform { get; }

        IPath Remainder { get; }

        bool IsNear(Vector3 position, float width);
        bool IsValid { get; }
        bool IsReachable(Vector3 position);
    }
}
