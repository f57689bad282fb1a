/*
 * Attaches a pooled particle effect to each collider inside this trigger. Enter takes a particle
 * from particlesPool and registers a callback that forgets the collider. Stay moves the particle
 * with its collider, and exit stops and forgets it. Update drops destroyed colliders, and
 * disabling or destroying this component stops every particle still tracked.
 */
using System.Collections.Generic;
using Pool;
using UnityEngine;

public class Terrain_Particles : MonoBehaviour {

	public ParticlePool particlesPool;
	private Dictionary<Collider, PooledParticle> particlesByObject;

	private void Awake() {
		particlesByObject = new Dictionary<Collider, PooledParticle>();
	}

	private void Update()
	{
		// Destroyed colliders test false but would stay as keys; the map is swapped only when at
		// least one is found.
		var newDict = new Dictionary<Collider, PooledParticle>();

		var cleanup = false;
		foreach (var entry in particlesByObject) {
			if (entry.Key) {
				newDict.Add(entry.Key, entry.Value);
			} else {
				cleanup = true;
			}
		}
		if (cleanup) {
			particlesByObject.Clear();
			particlesByObject = newDict;
		}
	}

	private void OnDestroy() {
		ClearParticles();
	}

	private void OnDisable() {
		ClearParticles();
	}

	private void ClearParticles() {
		foreach (var particle in particlesByObject.Values) {
			particle.Stop();
		}
		particlesByObject.Clear();
	}

	private void ClearCollider(Collider other) {
		particlesByObject.Remove(other);
	}

	private void OnTriggerEnter(Collider other){
		if (!particlesByObject.ContainsKey(other) && particlesPool) {
			// Play may return null; then nothing is recorded, and a later enter by the same
			// collider tries again.
			var particle = particlesPool.Play(other.transform.position);

			if (particle != null) {
				// Once the callback drops the entry, Stay and Exit no longer move or stop that
				// particle for this collider.
				particle.OnReused = () => {
					ClearCollider(other);
				};
				particlesByObject.Add(other, particle);
			}
		}
	}
	private void OnTriggerStay(Collider other) {
		if (particlesByObject.ContainsKey(other)) {
			particlesByObject[other].transform.position = other.transform.position;
		}
	}
	private void OnTriggerExit(Collider other) {
		if (particlesByObject.ContainsKey(other)) {
			particlesByObject[other].Stop();
			particlesByObject.Remove(other);
		}
	}
}
