/*
 * A hittable station that reacts only to its first hit, of any strength. That hit shakes the
 * camera, plays the break particles, passes the hit to a linked element and starts an optional
 * event sequence. Update then runs a short highlight and squash of transformToScale, and drives
 * the screen and its light from curves: lightCurve before the hit, screenCurve after it. Unlike
 * the base Hit, this one applies no force and sets neither the destroy nor the dissapear flag.
 */
using UnityEngine;

using System;
using SimpleRx;
using Sequences;
using static CombatSystem;

public class SecurityStationTriggable : Movable_Element {
	public float highlightTime = 0.4f;
	public float screenTime = 2;

	public Renderer screen;

	protected bool hitBefore;
	protected bool highlighting;
	
	public ParticleSystem brokenParticles;
	
	public Light screenlight;

    [SerializeField]
    IEventProxy sequence;

    protected Vector3 originalPosition;
	protected Vector3 originalScale;

	protected float highlightTimer;
	private float screenTimer;
    public AnimationCurve screenCurve;
    public AnimationCurve scaleCurve;
    public AnimationCurve lightCurve;
    private float timerLight;

    public Transform transformToScale;

    IDisposable unsubscriber;

    /// <summary>
    /// Wraps the serialized proxy. Setting a value creates the proxy if needed, and reading with no
    /// proxy returns null.
    /// </summary>
    public IEvent Sequence
    {
        get { return sequence?.Result; }
        set
        {
            if (sequence == null)
                sequence = new IEventProxy();
            sequence.Result = value;
        }
    }
    /// <summary>
    /// A sequence only counts as playing while a completion subscription is held, so a sequence
    /// that is not an ITimedEvent runs without being tracked.
    /// </summary>
    public bool IsPlaying => unsubscriber != null;

    protected void Play()
    {

        Debug.Log($"Playing sequence in '{gameObject.name}'");
        if (Sequence is ITimedEvent)
        {
            unsubscriber = ((ITimedEvent)Sequence).WhenComplete.Subscribe(OnSequenceComplete);
        }
        Sequence.Run();
    }
    /// <summary>
    /// Releases the completion subscription once the sequence reports that it has finished.
    /// </summary>
    public void OnSequenceComplete(TimedEventComplete next)
    {
        if (IsPlaying)
        {
            unsubscriber.Dispose();
            unsubscriber = null;
        }
    }

    public override void Hit(Vector3 position, int damage, Hit_Strength strength, Damage_Type type)
	{
		if(!hitBefore)
		{
            // The base pose is captured at the first hit, so the squash in Update is relative to
            // the pose at that moment.
            originalPosition = transformToScale.localPosition;
			originalScale = transformToScale.localScale;
			
			
			brokenParticles.Play();
    			
            hitBefore = true;
            highlighting = true;

            Level_Controller.ShakeCam(shake, transform.position);
            if (dettachIfBroken)
            {
                dettachIfBroken.GetComponent<Collider>().enabled = true;
                dettachIfBroken.Hit(position, damage, strength, type);
            }
            if (particles)
            {
                GameObject particleGameObject = Instantiate(particles);
                particleGameObject.SetActive(true);
                
                if (!fixedParticles) {
                    particleGameObject.transform.position = transform.position + ((position - transform.position) / 2);
                } else {
                    particleGameObject.transform.position = transform.position;
                    particleGameObject.transform.rotation = transform.rotation;
                }

                ParticleSystem particleGameObject1 = particleGameObject.GetComponent<ParticleSystem>();

                particleGameObject1.Simulate(0.0005f, true);
                particleGameObject1.Play();
            }

            if (Sequence != null) {
                Play();
            }
        }
	}
	
	void Update()
	{
		if(highlighting)
		{
			highlightTimer+=Time.deltaTime;
			var timerRatio = Mathf.Clamp01(highlightTimer/highlightTime);

            var colordark = new Color(1, 1, 1, 0);
            // sin(π·t) rises from 0 to 1 at half of highlightTime and falls back to 0. The
            // highlight therefore flashes once, from transparent white to white and back.
            Color color = Color.Lerp(colordark, Color.white, Mathf.Sin(Mathf.PI / 1 * timerRatio));
            foreach (var r in GetComponentsInChildren<Renderer>())
            {
                if (r.material.HasProperty("_HighlightColor"))
                    r.material.SetColor("_HighlightColor", color);
            }
			
			if(timerRatio>=1)
			{
				highlighting = false;
			}
            // The y scale follows scaleCurve, and the position is raised by 1 minus the curve
            // value. With a curve value of 0.8, the height becomes 0.8 of the original and the
            // object moves up by 0.2 local units.
            transformToScale.localScale = new Vector3(originalScale.x, originalScale.y * scaleCurve.Evaluate(timerRatio), originalScale.z);
            transformToScale.localPosition = new Vector3(originalPosition.x, originalPosition.y + (1 - scaleCurve.Evaluate(timerRatio)), originalPosition.z);
		}
		if(hitBefore)
		{
			screenTimer+=Time.deltaTime;

            // The screen renders only while the curve is above 0.5, and the same curve value sets
            // the light's intensity.
            if (screenCurve.Evaluate(screenTimer / screenTime) > 0.5f)
            { 
				screen.enabled = true;
			} else {
				screen.enabled = false;
			}
            screenlight.intensity = screenCurve.Evaluate(screenTimer / screenTime);
        }
        else
        {
            timerLight += Time.deltaTime;
            screenlight.intensity = lightCurve.Evaluate(timerLight);
        }
	}
}
