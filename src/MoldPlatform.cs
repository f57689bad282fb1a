/*
 * Drives a molded object and lights from the platform's movement progress. The object appears from
 * progress 0.5, its colliders switch on from 0.7, and each child light's intensity follows
 * lightCurve scaled by lightIntensity.
 */
using UnityEngine;

public class MoldPlatform : MovablePlatform {

	public GameObject moldedObject;

	public AnimationCurve lightCurve;
	public float lightIntensity;
	public GameObject lights;

	public override void UpdatePlatform () {
		// With currentCheck - currentTime = 3 and movementScaleTime = 6, parameter is 0.5.
		float parameter = 1-((currentCheck - currentTime)/movementScaleTime);
		if(moldedObject != null){
			if(parameter < 0.5f){
				moldedObject.SetActive(false);
			}else{
				moldedObject.SetActive(true);
			}
			if(parameter < 0.7f){
				foreach(Collider c in moldedObject.GetComponents<Collider>()){
					c.enabled = false;
				}
			}else{
				foreach(Collider c in moldedObject.GetComponents<Collider>()){
					c.enabled = true;
				}
			}
		}
		

		foreach(Light l in lights.GetComponentsInChildren<Light>()){
			l.intensity = lightIntensity * lightCurve.Evaluate(parameter);
		}
	}
}
