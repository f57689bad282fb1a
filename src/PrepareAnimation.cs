/*
 * On Start, samples clip just past time zero and stops, leaving the model in its first pose.
 */
using UnityEngine;

public class PrepareAnimation : MonoBehaviour {
	public Animation animation;
	public AnimationClip clip;
	// Use this for initialization
	void Start () {
		animation.Play();
		animation[clip.name].normalizedTime = 0.0000001f;
		animation.Sample();
		
		animation.Stop();
	}
}
