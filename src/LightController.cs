/*
 * Stores the Light's starting intensity in Start for subclasses to use. New intensities are
 * written to the Light only when they differ from the last one set.
 */
using UnityEngine;

public class LightController : MonoBehaviour {
	float baseIntensity;
	
	protected float BaseIntensity {
		get {
			return baseIntensity;
		}
	}
	
	protected float intensity = float.MinValue;
	public virtual float Intensity {
		set {
			if(!Mathf.Approximately(intensity,value)) {
				intensity = value;
				GetComponent<Light>().intensity = intensity;
			}
		}
	}


	public void Start(){
		baseIntensity = GetComponent<Light>().intensity;
	}
}
