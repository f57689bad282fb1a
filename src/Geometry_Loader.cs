/*
 * Instantiates one randomly chosen alternative prefab as a child at this object's position and
 * rotation; an empty array creates nothing.
 */
using UnityEngine;
public class Geometry_Loader : MonoBehaviour {
	public GameObject[] alternatives;
	// Use this for initialization
	void Start () {
		int chosen = Random.Range (0, alternatives.Length);
		if (chosen == alternatives.Length) {
			chosen = alternatives.Length - 1;
		}
		for (int i = 0; i < alternatives.Length; i++) {
			if (i == chosen) {
				GameObject alt = (GameObject)Instantiate (alternatives[i], transform.position, transform.rotation);
				alt.transform.parent = transform;
			}
		}
	}
}
