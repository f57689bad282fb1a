/*
 * Resets the object's world rotation to zero on every physics step, so it stays upright.
 */
using UnityEngine;

public class AlwaysFaceUp : MonoBehaviour {

	void FixedUpdate () {
		transform.eulerAngles = Vector3.zero;
	}
}
