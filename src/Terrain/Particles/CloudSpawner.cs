/*
 * Spawns falling clouds from a fixed pool of child FallingCloud components. Start deactivates
 * every child and starts a coroutine. Every 3 to 5 seconds, that coroutine compares the active
 * count against a target taken from cloudDensity at HeightRatio, and activates at most one
 * inactive cloud per round. SpawnCloud picks a horizontal spot, pushes it minCloudDistance further
 * out, and asks the cloud to fall from maxCloudHeight through the full height range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnExt;
using SimpleRx;
using UnityEngine;

namespace Terrain.Particles {
	public class CloudSpawner : MonoBehaviour {
		[SerializeField]
		private float minCloudDistance = 40f;
		[SerializeField]
		private float maxCloudDistance = 100f;
		[SerializeField]
		private float minCloudHeight = -200f;
		[SerializeField]
		private float maxCloudHeight = 200f;
		[SerializeField]
		private AnimationCurve cloudDensity;

		private Transform _transform;
		private Transform Transform {
			get {
				if (_transform == null) {
					_transform = transform;
				}
				return _transform;
			}
		}

		public float HeightRatio {
			get { return heightRatio;}
			set {
				// The stored value is clamped to 0..1, while the log prints the value as it was
				// passed in.
				heightRatio = Mathf.Clamp01(value);
				Debug.Log("Setting heightRatio to " + value);
			}
		}

		private float heightRatio;
		private FallingCloud[] clouds;

		private int CloudsSpawned {
			get {
				int count = 0;
				for (int i = 0; i < clouds.Length; i++) {
					if (clouds[i].gameObject.activeSelf) {
						count++;
					}
				}
				return count;
			}
		}

		// Use this for initialization
		void Start() {
			clouds = GetComponentsInChildren<FallingCloud>();
			for (int i = 0; i < clouds.Length; i++) {
				clouds[i].gameObject.SetActive(false);
			}
			StartCoroutine(CloudControl());
			
		}
		
		private IEnumerator CloudControl() {
			while (true) {
				yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 5f));
				// The product is truncated: with 10 clouds and a density of 0.35 the target is 3.
				// Clouds above the target are not deactivated here; they only finish their fall.
				var numClouds = (int) (clouds.Length * cloudDensity.Evaluate(HeightRatio));
				if (CloudsSpawned < numClouds) {
					var i = 0;
					while (i < clouds.Length) {
						var cloud = clouds[i];
						if (!cloud.gameObject.activeSelf) {
							SpawnCloud(cloud);
							break;
						}

						i++;
					}
				}
			}
		}

		private void SpawnCloud(FallingCloud cloud) {
			var r = UnityEngine.Random.value;
			// dist is a random fraction of the distance range. With 40 and 100 and r = 0.5 it is
			// 30, and insideUnitCircle then places the point anywhere within that radius.
			var dist = r * (maxCloudDistance - minCloudDistance);
			var horComponent = UnityEngine.Random.insideUnitCircle * dist;
			var targetPos = new Vector3(Transform.position.x + horComponent.x, Transform.position.y, Transform.position.z + horComponent.y);
			var angle = Transform.AngleTo(targetPos, Transform.up, Transform.forward);
			var rot = Quaternion.Euler(0f, angle, 0f);
			// The point is taken into a frame at this position rotated by rot, offset by
			// minCloudDistance along that frame's z, and mapped back to world space.
			var localTargetPos = targetPos.InverseTransformPoint(Transform.position, rot);
			localTargetPos += new Vector3(0f, 0f, minCloudDistance);
			targetPos = localTargetPos.TransformPoint(Transform.position, rot);
			var startPos = new Vector3(targetPos.x, maxCloudHeight, targetPos.z);

			// The same r sets the speed ratio, so clouds picked close (small r) get a ratio near 1
			// and fall near maxSpeed.
			cloud.Spawn(startPos, maxCloudHeight - minCloudHeight, 1 - r);
		}
	}
}
