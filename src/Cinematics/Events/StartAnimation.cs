/*
 * Cross-fades the Animation on toAnimate to clip over crossFade seconds using crossFadeMode, which
 * defaults to StopAll. The clip is looked up by name, so that Animation component must hold a clip
 * with that name.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Start animation")]
public class StartAnimation : EventBehaviour
{
	public GameObject toAnimate;
	public AnimationClip clip;
	public float crossFade;
	public PlayMode crossFadeMode = PlayMode.StopAll;

	public override bool RunIfSkipping{
		get { return true; }
	}

	public override void Run()
	{  
        toAnimate.GetComponent<Animation>().CrossFade(clip.name, crossFade, crossFadeMode);
    }
}
}
