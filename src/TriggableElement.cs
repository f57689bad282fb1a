/*
 * A Movable_Element that reacts once, to its first hit. It records the scaled transform's pose,
 * stops brokenParticles, shakes the camera, spawns hit particles and runs the optional Sequence.
 * Update then plays the highlight over highlightTime: a sine flash of _HighlightColor and a squash
 * along scaleCurve. After the hit, the screen and its light follow screenCurve over screenTime;
 * before it, the light follows lightCurve.
 */
using System;
using static CombatSystem;
using UnExt;
using Sequences;
using SimpleRx;
using UnityEngine;

public class TriggableElement : Movable_Element {
	public Renderer screen;

	protected bool hitBefore = false;
	protected bool highlighting = false;
	public ParticleSystem brokenParticles;
	public Light screenlight;

	public float highlightTime = 0.4f;
	/// <summary>
	/// The getter returns null without a proxy; the setter creates the serialized proxy on first
	/// use.
	/// </summary>
	public IEvent Sequence {
		get {
			if (sequence == null) return null;
			return sequence.Result;
		}
		set {
			if (sequence == null) {
				sequence = new IEventProxy();
			}
			sequence.Result = value;
		}
	}
	[SerializeField]
	private IEventProxy sequence;
	private IDisposable unsubscriber;
	/// <summary>
	/// Becomes true only when a timed sequence is subscribed, and false again once it reports
	/// completion.
	/// </summary>
	public bool IsPlaying => (unsubscriber != null);

	protected Vector3 originalPosition;
	protected Vector3 originalScale;
	public Transform transformToScale;
	protected float highlightTimer;

	public float screenTime = 2.0f;
	private float screenTimer;
	public AnimationCurve screenCurve;
	public AnimationCurve scaleCurve;
	public AnimationCurve lightCurve;

	private float timerLight = 0;
	protected void Play() {
		Debug.Log("Playing sequence in '" + gameObject.name + "'");
		// The completion subscription is in place before Run is called.
		if (Sequence is ITimedEvent) {
			unsubscriber = ((ITimedEvent)(Sequence)).WhenComplete
				.Subscribe(OnSequenceComplete);
		}
		Sequence.Run();
	}
	public void OnSequenceComplete(TimedEventComplete next) {
		if (IsPlaying) {
			unsubscriber.Dispose();
			unsubscriber = null;
		}
	}
	public override void Hit(Vector3 position, int damage, Hit_Strength strength, Damage_Type type){
		// hitBefore makes the whole reaction happen once; later hits fall through and do nothing.
		if (!hitBefore) {
			originalPosition = transformToScale.localPosition;
			originalScale = transformToScale.localScale;
			brokenParticles.Stop();
			hitBefore = true;
			highlighting = true;
			Level_Controller.ShakeCam(shake, transform.position);
			if (particles) {
				GameObject particlesObject = (GameObject)GameObject.Instantiate(particles);
				particlesObject.SetActive(true);
				if (!fixedParticles) {
					// The particles are placed midway between the element and the hit. Example:
					// element at (0,0,0) and hit at (2,0,0) gives (1,0,0).
					particlesObject.transform.position = transform.position + (position - transform.position) / 2;
				} else {
					particlesObject.transform.position = transform.position;
					particlesObject.transform.rotation = transform.rotation;
				}
				ParticleSystem particles2 = particlesObject.GetComponent<ParticleSystem>();
				particles2.Simulate(0.0005f, true);
				particles2.Play();
			}
			if (Sequence != null) {
				Play();
			}
		}
	}
		
	private void Update() {
		if (highlighting) {
			highlightTimer += Time.deltaTime;
			
			// sin(π·ratio) rises from 0 to full white at the midpoint and back to 0. With
			// highlightTime 0.4, a timer of 0.2 gives ratio 0.5 and full white.
			float ratio = Mathf.Clamp01(highlightTimer / (highlightTime));
			Color emptyColor = new Color(1, 1, 1, 0);
			Color desiredColor = Color.Lerp(emptyColor, Color.white, Mathf.Sin(Mathf.PI * ratio));
			foreach(Renderer rend in GetComponentsInChildren<Renderer>()) {
				if (rend.material.HasProperty("_HighlightColor")) {
					rend.material.SetColor("_HighlightColor", desiredColor);
				}
			}
			if (ratio >= 1) {
				highlighting = false;
			}
			
			transformToScale.localScale = new Vector3(originalScale.x, originalScale.y * scaleCurve.Evaluate(ratio), originalScale.z);
			// The position rises by one minus the curve value. Example: a curve value of 0.8
			// scales y to 0.8 and raises the position by 0.2.
			transformToScale.localPosition = new Vector3(originalPosition.x, originalPosition.y + (1 - scaleCurve.Evaluate(ratio)), originalPosition.z);
		}
		if (hitBefore) {
			screenTimer += Time.deltaTime;
			float ratio = screenTimer/screenTime;
			
			// The screen shows only while the curve exceeds 0.5, while the light intensity follows
			// the raw curve value.
			if (screenCurve.Evaluate(screenTimer/screenTime)>0.5f){
				screen.enabled = true;
			}else {
				screen.enabled = false;
			}
			
			screenlight.intensity  = screenCurve.Evaluate(screenTimer/screenTime);
		} else {
			timerLight += Time.deltaTime;
			// timerLight is raw seconds and never resets, so the curve's wrap mode decides the
			// intensity after its last key.
			screenlight.intensity  = lightCurve.Evaluate(timerLight);
		}
	}
}
