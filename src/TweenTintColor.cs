/*
 * Tints this renderer's _TintColor from 'from' to 'to' along colorCurve. The tween starts after
 * delay seconds and lasts length seconds, then optionally destroys the object. The renderer is
 * looked up on first use of value.
 */
using UnityEngine;

public class TweenTintColor : MonoBehaviour {

	public Color from = Color.white;
	public Color to = Color.white;
	public AnimationCurve colorCurve;
	public float length;
	public float delay;
	public bool destroyOnFinish = true;

	[System.Obsolete("Use 'value' instead")]
	public Color color { get { return this.value; } set { this.value = value; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Color value {
		get {
			if (!mCached) Cache();			
			// Without a Renderer the getter returns black and the setter does nothing.
			if (mRenderer != null) return mRenderer.material.GetColor("_TintColor");			
			return Color.black;
		}
		set {
			if (!mCached) Cache();			
			if (mRenderer != null) mRenderer.material.SetColor("_TintColor", value);
		}
	}
	float timer =0;
	bool mCached = false;
	Renderer mRenderer;
	void Cache ()
	{
		mCached = true;
		mRenderer = GetComponent<Renderer>();		
	}
	void Update () {
		timer+=Time.deltaTime;
		// Example: with delay 1 and length 2, timer 2 evaluates the curve at 0.5. Before the delay
		// the argument is negative, so the curve's clamping decides the color.
		value = Color.Lerp(from, to, colorCurve.Evaluate((timer-delay)/length));
		// Destruction happens on the first frame after timer passes delay plus length.
		if (timer-delay>length && destroyOnFinish){
			Destroy(gameObject);
		}
	}
}
