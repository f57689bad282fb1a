/*
 * Holds inspector data only: a set of mesh bakers, target objects, and two settings hidden from
 * the default inspector.
 */
using UnityEngine;

namespace Elsaza.Tools.Meshes {
	public class MB3_BatchMeshBaker : MonoBehaviour {
		public MB3_MeshBaker[] meshBakers;

		public GameObject[] targetGOs;

		[HideInInspector]
		public bool createMeshes;

		[HideInInspector]
		public string meshesDir;
	}
}
