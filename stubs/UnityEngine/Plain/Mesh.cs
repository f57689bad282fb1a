// Stand-in for the Unity engine (UnityEngine): meshes and mesh filters, keeping their arrays.

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        internal MeshFilter owner;

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // As in the engine, the first use gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    Mesh copy = new Mesh();
                    if (sharedMesh != null)
                    {
                        copy.name = sharedMesh.name;
                        copy.vertices = (Vector3[])sharedMesh.vertices.Clone();
                        copy.colors = (Color[])sharedMesh.colors.Clone();
                        copy.uv = (Vector2[])sharedMesh.uv.Clone();
                        copy.triangles = (int[])sharedMesh.triangles.Clone();
                    }
                    copy.owner = this;
                    sharedMesh = copy;
                }
                return sharedMesh;
            }
        }
    }
}
