/*
 * Destroys this GameObject once its ParticleSystem has been seen playing and then stops, polling
 * every quarter second.
 */
using UnityEngine;
using System.Collections;

public class Particle_Eliminator : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(WaitToDestroy());
	}

	IEnumerator WaitToDestroy() {
		ParticleSystem system = GetComponent<ParticleSystem> ();
		bool played = false;

		while (true) {
			// Waiting to see playback first keeps a system that has not yet started from being
			// destroyed at once.
			if (!played) {
				if (system.isPlaying) {
					played = true;
				}
			} else {
				if (!system.isPlaying) {
					Destroy (gameObject);
					break;
				}
			}
			yield return new WaitForSeconds (0.25f);
		}
	}
}
