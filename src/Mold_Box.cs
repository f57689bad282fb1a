using UnityEngine;

/// <summary>
/// Has no behaviour; kept only as a component or tag.
/// </summary>
public class Mold_Box : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
