// Stand-in for the Mesh Baker add-on: the baker component the batch bakers list.
using UnityEngine;

/// <summary>
/// The project's tools only hold bakers in their arrays and call nothing on them, so the
/// component has no members of its own.
/// </summary>
public class MB3_MeshBaker : MonoBehaviour
{
}
