/*
 * Moves one cloud straight down over a given distance, fading its materials in and out, then
 * deactivates it so CloudSpawner can pick it again. Spawn stops any movement still running, places
 * and turns the cloud, activates it, and starts Move at a speed between minSpeed and maxSpeed. The
 * base alphas are read once from the shared materials and reused for every later fall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Terrain.Particles {
	public class FallingCloud : MonoBehaviour {

		private Transform Transform { get; set; }

		[SerializeField]
		private float minSpeed = 10f;
		[SerializeField]
		private float maxSpeed = 50f;

		private Coroutine coroutine;
		private float[] baseAlphas;

		private void Awake() {
			if (Transform == null) {
				Transform = GetComponent<Transform>();
			}
		}
        

		public void Spawn(Vector3 startPosition, float fallDist, float speedRatio) {
			Debug.Log("Spawning new cloud at " + startPosition + ", falling for " + fallDist, gameObject);
			if (coroutine != null) {
				StopCoroutine(coroutine);
				coroutine = null;
			}
			Transform.position = startPosition;
			// The integer Random.Range(0, 3) yields 0, 1 or 2, so the cloud turns a further 0, 90
			// or 180 degrees on top of its current rotation.
			Transform.Rotate(0f, 90f * UnityEngine.Random.Range(0, 3), 0f);
			// Activation comes before StartCoroutine because Unity refuses to start a coroutine on
			// an inactive object.
			gameObject.SetActive(true);

			// Example: speedRatio 0.5 with the defaults 10 and 50 gives 30 units per second.
			var speed = Mathf.Lerp(minSpeed, maxSpeed, speedRatio);
			coroutine = StartCoroutine(Move(fallDist, speed));
		}

		private IEnumerator Move(float distance, float speed) {
			Debug.Log("Starting movement", gameObject);
			var dst = 0f;
			var prevRatio = 0f;
			var rend = GetComponent<Renderer>();
			if (rend == null) {
				 rend = GetComponentInChildren<Renderer>();
			}
			if (baseAlphas == null) {
				// Shared materials are read before any instanced copy is tinted, so these are the
				// asset's own alphas.
				var mats = rend.sharedMaterials;
				baseAlphas = new float[mats.Length];
				for (var i = 0; i < mats.Length; i++) {
					baseAlphas[i] = mats[i].color.a;
				}
			}
			var initialAlphas = baseAlphas;
			while (dst < distance) {
				var delta = speed * Time.deltaTime;
				dst += delta;
				var pos = Transform.position;
				Transform.position = new Vector3(pos.x, pos.y - delta, pos.z);
				// The first and last 15% of the path are fades. With distance 400, dst 30 gives
				// ratio 0.075 and alpha factor 0.5; dst 380 gives ratio 0.95 and factor 0.05 /
				// 0.15 ≈ 0.33.
				var ratio = dst / distance;
				if (ratio < 0.15f) {
					SetAlphas(rend, initialAlphas, ratio / 0.15f);
				} else if (ratio > 0.85f) {
					SetAlphas(rend, initialAlphas, (1 - ratio) / 0.15f);
				} else if (prevRatio < 0.15f) {
					ResetAlphas(rend, initialAlphas);
				}
				prevRatio = ratio;
				yield return null;
			}
			Debug.Log("Finished movement", gameObject);
			// Once inactive, the cloud drops out of CloudSpawner's active count and becomes free
			// for another spawn.
			gameObject.SetActive(false);
			ResetAlphas(rend, initialAlphas);
			coroutine = null;
		}

		private void SetAlphas(Renderer rend, float[] baseAlphas, float ratio) {
			// Renderer.materials returns per-renderer instances, so fading one cloud leaves the
			// shared assets unchanged.
			var mats = rend.materials;
			for (var i = 0; i < mats.Length; i++) {
				var mat = mats[i];
				var c = mat.color;
				c.a = baseAlphas[i] * ratio;
				mat.color = c;
			}
		}

		private void ResetAlphas(Renderer rend, float[] alphas) {
			var mats = rend.materials;
			for (var i = 0; i < mats.Length; i++) {
				var mat = mats[i];
				var c = mat.color;
				c.a = alphas[i];
				mat.color = c;
			}
		}
	}
}
