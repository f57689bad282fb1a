/*
 * For each substitution pair, finds the MeshRenderers on or under this object whose shared mesh
 * and shared material match the original's, and gives them the substitute's mesh and material.
 */
using UnityEngine;

public class MeshSubstitutor : MonoBehaviour {

	[System.Serializable]
	public class substitution{
		public GameObject original;
		public GameObject substitute;
	}

	public substitution[] substitutions;
	public void Substitute(){

		
		// Find uses of the original
		foreach(substitution s in substitutions){
			if(s.original != null && s.substitute != null){
				Mesh orig = s.original.GetComponent<MeshFilter>().sharedMesh;
				Mesh sub = s.substitute.GetComponent<MeshFilter>().sharedMesh;
				
				Material origmat = s.original.GetComponent<Renderer>().sharedMaterial;
				Material submat = s.substitute.GetComponent<Renderer>().sharedMaterial;
				
				
				foreach(MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>()){
					
					MeshFilter meshFilter = renderer.GetComponent<MeshFilter>();
					// Both must match, so a renderer using the original mesh with some other
					// material is left unchanged.
					if(meshFilter && renderer.sharedMaterial && meshFilter.sharedMesh == orig && renderer.sharedMaterial == origmat){
						meshFilter.sharedMesh = sub;
						renderer.sharedMaterial = submat;
					}
				}
			}
		}
	}

}
