// Stand-in for the Unity engine (UnityEngine): Bounds, an axis-aligned box, of which the code reads only the centre.

namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
        }

        public Vector3 center { get; set; }
    }
}
