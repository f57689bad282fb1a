/*
 * Exposes two inspector-assigned values, a source prefab and a directory string, as read-only
 * properties.
 */
using UnityEngine;

namespace Elsaza.Tools.Meshes {
	public class MeshSplitter : MonoBehaviour {
		#pragma warning disable 0649
		[SerializeField]
		private GameObject sourcePrefab;
		[SerializeField]
		private string meshesDir;
		#pragma warning restore 0649

		public GameObject Source { get { return sourcePrefab; } }
		public string MeshesDir { get { return meshesDir; } }
	}
}
