/*
 * Makes a Light's shadows follow the global shadow setting. Start saves the configured shadow
 * mode, clears shadows if CameraController.UseShadows is off, and subscribes to
 * WhenShadowsChanged. The handler restores or clears the shadows, and OnDestroy disposes the
 * subscription.
 */
using UnityEngine;
using SimpleRx;
using System;

[RequireComponent(typeof(Light))]
public class OptionalLightShadow : MonoBehaviour {
	LightShadows original;

	private IDisposable shadowsDisposer;
	// Use this for initialization
	void Start () {
		original = gameObject.GetComponent<Light> ().shadows;
		if (!CameraController.UseShadows) {
			gameObject.GetComponent<Light> ().shadows = LightShadows.None;
		}
		shadowsDisposer = CameraController.WhenShadowsChanged.Subscribe(ShadowSettingChanged);
	}

	private void OnDestroy() {
		if (shadowsDisposer != null){ 
			shadowsDisposer.Dispose();
			shadowsDisposer = null;
		}
	}

	private void ShadowSettingChanged(bool newValue) {
		if (newValue) {
			gameObject.GetComponent<Light> ().shadows = original;
		} else {
			gameObject.GetComponent<Light> ().shadows = LightShadows.None;
		}
	}
}
