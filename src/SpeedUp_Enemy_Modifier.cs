/*
 * Empty MonoBehaviour: its Start and Update do nothing.
 */
using UnityEngine;

public class SpeedUp_Enemy_Modifier : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
