using UnityEngine;

/// <summary>
/// Has no behaviour; kept only as a component.
/// </summary>
public class LicghtCurve : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
