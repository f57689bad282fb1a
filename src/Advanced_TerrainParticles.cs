/*
 * Emits terrain particles around objects that stand inside this trigger volume. Trigger enter and
 * stay register each GameObject once in a dictionary, and can fire an enter burst when the
 * object's vertical speed is high enough. Each physics step, FixedUpdate walks that dictionary. It
 * emits time particles below each object every emmissionTime seconds. For entries that hold a
 * Rigidbody, it also emits distance particles every step, pushed along the object's horizontal
 * velocity. Destroyed objects are collected and removed after the loop, and trigger exit removes
 * an entry directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Advanced_TerrainParticles : MonoBehaviour {

	public ParticleSystem[] timeParticles;
	public ParticleSystem[] distanceParticles;
	public ParticleSystem enterParticles;
	/// <summary>
	/// Filled by AddTrackedObject and emptied by OnTriggerExit or by FixedUpdate once the key
	/// object has been destroyed.
	/// </summary>
	Dictionary<GameObject, TrackingInfo> trackedObjects;
	public float ySpeedForParticles;
	/// <summary>
	/// Running clock advanced in FixedUpdate; each TrackingInfo.LastTime is a reading of this
	/// clock.
	/// </summary>
	float time;
	public float displacement = 0;
	public float emmisionDistance = 0.1f;
	public float emmissionTime = 0.5f;
	[SerializeField]
	private bool playAllTimeParticles = true;
	[SerializeField]
	private bool playAllDistanceParticles = true;
	public float movefactor =-2;

	/// <summary>
	/// Per-object state. Rigidbody is set only for player or enemy characters, and its presence
	/// alone decides whether distance particles are emitted.
	/// </summary>
	private class TrackingInfo {
		public float LastTime { get; set; }
		public Vector3 LastPosition { get; set; }
		public Rigidbody Rigidbody { get; set; }
	}
	private void Awake() {
		trackedObjects = new Dictionary<GameObject, TrackingInfo>();
	}

	private void FixedUpdate()
	{
		time+=Time.deltaTime;

		// Removals are gathered first because removing from a Dictionary while enumerating it
		// throws InvalidOperationException.
		var removedObjects = new List<GameObject>();
		foreach (var entry in trackedObjects) {
			var go = entry.Key;
			// Unity's bool conversion is false for a destroyed object even though the key
			// reference is still non-null.
			if (!go) {
				removedObjects.Add(go);
				continue;
			}

			var info = entry.Value;

			// Example: emmissionTime 0.5 and LastTime 1.0; nothing is emitted until time passes
			// 1.5. At time 1.52 particles are emitted and LastTime becomes 1.52, so the next
			// emission comes after 2.02.
			if ((time - info.LastTime) > emmissionTime) {
				info.LastTime = time;
				var posTime = go.transform.position;
				// The height comes from this transform, not from the object, so the puff sits at
				// the volume's level under the object.
				var partPosTime = new Vector3(posTime.x, transform.position.y, go.transform.position.z);
				PlayTimeParticles(partPosTime);
			}

			if (info.Rigidbody) {
				info.LastPosition = go.transform.position;
				var posDistance = go.transform.position;
				var partPosDistance = new Vector3(posDistance.x,go.transform.position.y,  go.transform.position.z);
				// The velocity is quartered and then its vertical part removed. For example, (8,
				// -4, 0) becomes (2, -1, 0) and then (2, 0, 0).
				var vel = info.Rigidbody.velocity/4;
				vel-=Vector3.Project(vel,Vector3.up);
				PlayDistanceParticles(partPosDistance, info.Rigidbody, vel);
			}
		}

		foreach (var go in removedObjects) {
			trackedObjects.Remove(go);
		}
	}
	private void OnTriggerEnter(Collider other) {
		AddTrackedObject(other.gameObject);
	}
	private void OnTriggerStay(Collider other) {
		AddTrackedObject(other.gameObject);
	}
	private void AddTrackedObject(GameObject go) {
		// OnTriggerStay calls this every step, so the key check keeps one entry and at most one
		// enter burst per stay. The burst needs a Rigidbody whose absolute vertical speed exceeds
		// ySpeedForParticles.
		if (!trackedObjects.ContainsKey(go)) {
			var rb = go.GetComponent<Rigidbody>();
			Vector3 pos;
			if (rb) {
				var vel = rb.velocity;
				if (Mathf.Abs(vel.y) > ySpeedForParticles) {
					pos = new Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z);
					PlayEnterParticles(pos);
				}
			}
			TrackingInfo info;
			// Objects without either character controller are still tracked for time particles,
			// but never get a trail.
			if (go.GetComponent<Player_CharacterController>() || go.GetComponent<Enemy_CharacterController>()) {
				info = new TrackingInfo {
					LastTime = time,
					LastPosition = go.transform.position,
					Rigidbody = go.GetComponent<Rigidbody>()
				};
			} else {
				// info is built without a Rigidbody, so no trail is emitted.
				info = new TrackingInfo {
					LastTime = time,
					Rigidbody = null
				};
			}
			trackedObjects.Add(go, info);
		}
	}
	private void OnTriggerExit(Collider other) {
		if (trackedObjects.ContainsKey(other.gameObject)) {
			trackedObjects.Remove(other.gameObject);
		}
	}
	private void PlayEnterParticles(Vector3 pos){
		if (enterParticles) {
			// Each burst is a new instance of the enterParticles object, advanced by 0.005 seconds
			// before playing.
			var go = (GameObject)Instantiate(enterParticles.gameObject, pos, enterParticles.transform.rotation);
			var particle = go.GetComponent<ParticleSystem>();
			particle.Simulate(0.005f);
			particle.Play();
		}
	}

	private void PlayTimeParticles(Vector3 pos) {
		// When set, every time system emits one particle. Otherwise one system is picked at
		// random; the integer Random.Range excludes its upper bound, and the Length check skips an
		// empty array.
		if (playAllTimeParticles) {
			foreach (var particle in timeParticles) {
				// The particle is jittered within a sphere of radius displacement and launched
				// straight up at startSpeed. Its size and lifetime are each scaled by a random
				// factor between 0.5 and 1.
				particle.Emit(pos + UnityEngine.Random.insideUnitSphere * displacement, 
					Vector3.up * particle.startSpeed, 
					particle.startSize*UnityEngine.Random.Range(0.5f, 1),
					particle.startLifetime*UnityEngine.Random.Range(0.5f,1),
					particle.startColor);
			}
		} else if (timeParticles.Length > 0) {
			var particle = timeParticles[UnityEngine.Random.Range(0, timeParticles.Length)];
			particle.Emit(pos + UnityEngine.Random.insideUnitSphere * displacement,
				Vector3.up * particle.startSpeed,
				particle.startSize * UnityEngine.Random.Range(0.5f, 1),
				particle.startLifetime * UnityEngine.Random.Range(0.5f,1),
				particle.startColor);
		}
	}

	private void PlayDistanceParticles(Vector3 pos, Rigidbody rigidBody, Vector3 vel) {
		if (playAllDistanceParticles) {
			foreach (var particle in distanceParticles) {
				// Size grows with the body's speed divided by 5. Example: startSize 1 at speed 10
				// gives 2, then times 0.5 to 1, so between 1 and 2.
				particle.Emit(pos + UnityEngine.Random.insideUnitSphere * displacement, Vector3.up * particle.startSpeed + vel, 
					particle.startSize * rigidBody.velocity.magnitude / 5 * UnityEngine.Random.Range(0.5f, 1),
					particle.startLifetime * UnityEngine.Random.Range(0.5f,1),
					particle.startColor);
			}
		} else if (distanceParticles.Length > 0) {
			var particle = distanceParticles[UnityEngine.Random.Range(0, distanceParticles.Length)];
			particle.Emit(pos + UnityEngine.Random.insideUnitSphere * displacement, Vector3.up * particle.startSpeed + vel,
				particle.startSize * rigidBody.velocity.magnitude / 5 * UnityEngine.Random.Range(0.5f, 1),
				particle.startLifetime * UnityEngine.Random.Range(0.5f,1),
				particle.startColor);
		}
	}
}
