using UnityEngine;

public class LightControllerPulsating : LightController {

	[SerializeField]
	AnimationCurve curve;

	// Update is called once per frame
	void Update () {
		// The curve is sampled on absolute time, so its wrap mode decides looping; the curve value
		// multiplies the base intensity.
		this.Intensity = curve.Evaluate(Time.time) * BaseIntensity;
	}
}
