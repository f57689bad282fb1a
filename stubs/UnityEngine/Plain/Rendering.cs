// Stand-in for the Unity engine (UnityEngine): renderers and projectors; they keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = new Material[0];

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // As in the engine, the first use gives this renderer its own copy of the shared material,
        // named after it with " (Instance)".
        public Material material
        {
            get { if (shared.Length == 0) shared = new Material[1]; return Own(0); }
            set { sharedMaterial = value; if (value != null) value.owner = this; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < shared.Length; i++) Own(i); return (Material[])shared.Clone(); }
        }

        Material Own(int i)
        {
            if (shared[i] == null || shared[i].owner != this)
            {
                shared[i] = shared[i] != null ? new Material(shared[i]) { name = shared[i].name + " (Instance)" } : new Material((Shader)null);
                shared[i].owner = this;
            }
            return shared[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f;
        readonly List<Vector3> positions = new List<Vector3>();

        /// <summary>
        /// Grows the list to reach any index and never fails, unlike Unity, where an index past the
        /// line's vertex count gives an out-of-bounds error.
        /// </summary>
        public void SetPosition(int index, Vector3 position)
        {
            while (positions.Count <= index) positions.Add(Vector3.zero);
            positions[index] = position;
        }

        /// <summary>
        /// An index past the list gives zero here instead of an error.
        /// </summary>
        public Vector3 GetPosition(int index) { return index < positions.Count ? positions[index] : Vector3.zero; }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class Projector : Behaviour
    {
        public float orthographicSize = 10f;
    }
}
