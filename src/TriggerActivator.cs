/*
 * When an object on a layer accepted by triggerLayers enters or leaves, every entry in activables
 * is activated or deactivated with that object.
 */
using UnExt;
using UnityEngine;

public class TriggerActivator : MonoBehaviour {

	public ActivableBehaviour[] activables;
	public LayerMask triggerLayers;

	private void OnTriggerEnter(Collider other) {
		if (triggerLayers.Matches(other.gameObject)) {
			for (int i = 0; i < activables.Length; i++) {
				activables[i].Activate(other.gameObject);
			}
		}
	}

	private void OnTriggerExit(Collider otherCollider) {
		if (triggerLayers.Matches(otherCollider.gameObject)) {
			for (int i = 0; i < activables.Length; i++) {
				activables[i].Deactivate(otherCollider.gameObject);
			}
		}
	}
}
