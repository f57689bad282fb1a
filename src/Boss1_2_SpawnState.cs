/*
 * On entry the spawn state shrinks Boss1_2 to unit scale, turns its light and glow off and plays
 * the first clip at normal speed. While isSpawning is set, the elapsed fraction of the clip
 * triggers, in turn, a light ramp, a head glow curve, one smoke burst and growth back to the saved
 * scale. On exit it restores scale and speed, lights everything fully and marks the enemy
 * aggressive.
 */
using UnityEngine;

public class Boss1_2_SpawnState : Enemy_AdvancedState
{
	public bool isSpawning;
	private float originalspeefactor;
	public float headPoint = 0.45f;
	public float headTime = 2;
	public AnimationCurve headcurve;
	public float lightPoint = 0.5f;
	private float lightTime = 0.1f;
	public float lightIntensity = 1;
	private bool lit;
	public Light bossLight;
	public float smokePoint = 0.5f;
	private bool smoked;
	public ParticleSystem smoke;
	public float growPoint = 0.75f;
	public float growTime = 1;
	private Vector3 originalScale;

	public override void SetAdvancedState ()
	{
		originalScale = enemy.transform.localScale;
		enemy.transform.localScale = Vector3.one;
		SetLight (0);
		SetHead (0);
		bossLight.intensity = 0;
		originalspeefactor = enemy.speedFactor;
		enemy.speedFactor = 1;
		duration = animations [0].length;
		animationsSpeeds [0] = 1;
	
		base.SetAdvancedState ();
	}

	public override void EndAdvanceState ()
	{
		enemy.transform.localScale = originalScale;
		Combat_Director.SetAggressive (enemy);
		enemy.speedFactor = originalspeefactor;
		base.EndAdvanceState ();
		SetLight (1);
		SetHead (1);
		bossLight.intensity = lightIntensity;
	}


	public override float ValueState ()
	{
		return 0;
	}

	public override void LateUpdateDraw ()
	{
		enemy.model.position = enemy.transform.position;
		
		if (activeState) {
			Vector3 newDir = enemy.transform.forward;
			Vector3 newUp = enemy.transform.up;
	
			enemy.model.rotation = Quaternion.Lerp (previousRot, Quaternion.LookRotation (-Vector3.Cross (newDir, newUp), newUp), directionInterpolation * Time.deltaTime);
			previousRot = enemy.model.rotation;
			// Growth starts at growPoint and lasts growTime; for a 4 s clip with the defaults it
			// runs from 3 s to 4 s.
			if (currentTimeInOperation / duration > growPoint) {
				float t = (currentTimeInOperation - duration * growPoint) / growTime;
		
				t = Mathf.Clamp01 (t);
				enemy.transform.localScale = Vector3.Lerp (Vector3.one, originalScale, t);
			}
		}
		
	}

	private void SetHead (float amm)
	{
		
		foreach (Renderer r in enemy.position_head.GetComponentsInChildren<Renderer> ()) {
			if (r.material.HasProperty ("_SelfIllum")) {
				
				r.material.SetFloat ("_SelfIllum", headcurve.Evaluate (amm));
			}
		}
	}

	private void SetLight (float amm)
	{
		enemy.SetMaterialSelfIllumination (amm);
		bossLight.intensity = lightIntensity*amm;
	}

	public override void UpdateMovement ()
	{
		if (!isSpawning) {
			// Until isSpawning is set the clock is pinned at 0, so no threshold passes and the
			// boss stays small and dark.
			currentTimeInOperation = 0;
	
			enemy.model_animation.Stop ();
			SetLight (0);
			enemy.transform.localScale = Vector3.one;
		} else {
			if (currentTimeInOperation / duration > lightPoint) {
				// The light ramps over the fixed 0.1 s lightTime; with a 4 s clip it starts at 2 s
				// and is full at 2.1 s.
				float t = (currentTimeInOperation - duration * lightPoint) / lightTime;
	
				t = Mathf.Clamp01 (t);
				SetLight (t);
			} else
				SetLight (0);
	
			if (currentTimeInOperation / duration > headPoint) {
				float t = (currentTimeInOperation - duration * headPoint) / headTime;
				
				t = Mathf.Clamp01 (t);
				SetHead (t);
			} else
				SetHead (0);
			if (currentTimeInOperation / duration > smokePoint && !smoked) {
				// smoked is never cleared, so the smoke plays at most once for this component.
				smoked = true;
				smoke.Simulate (0.0005f);
				smoke.Play ();
			}
			if (!enemy.model_animation.isPlaying) {
				enemy.model_animation.CrossFade (animations [0].name);
			}
		}
	}
}
