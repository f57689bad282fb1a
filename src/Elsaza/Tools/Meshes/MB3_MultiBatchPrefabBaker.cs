/*
 * Holds inspector data only: mesh bakers plus rows that each pair a source prefab with a result
 * prefab.
 */
using System;

using UnityEngine;
using DigitalOpus.MB.Core;

namespace Elsaza.Tools.Meshes {
	public class MB3_MultiBatchPrefabBaker : MonoBehaviour {
		public MB3_MeshBaker[] meshBakers;
		public MB3_PrefabBakerRow[] prefabRows;

		/// <summary>
		/// Serializable lets Unity store the row array as part of the component.
		/// </summary>
		[Serializable]
		public class MB3_PrefabBakerRow {
			public GameObject sourcePrefab;
			public GameObject resultPrefab;
		}
	}
}
