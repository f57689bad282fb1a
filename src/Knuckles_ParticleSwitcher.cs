using UnityEngine;

/// <summary>
/// Component with no behavior.
/// </summary>
public class Knuckles_ParticleSwitcher : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
