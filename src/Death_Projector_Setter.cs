using UnityEngine;

public class Death_Projector_Setter : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Resets rotation every frame so the projector keeps a fixed world orientation whatever
		// its parent does.
		transform.eulerAngles = new Vector3(90, 90, 0);
	}
}
