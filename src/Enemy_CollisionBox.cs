/*
 * Component that holds a part object and offers an empty, overridable BoxHit hook.
 */
using UnityEngine;

public class Enemy_CollisionBox : MonoBehaviour {
	
	public GameObject part;
	
	public virtual void BoxHit() {

	}
}
