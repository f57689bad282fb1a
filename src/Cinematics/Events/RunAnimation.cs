/*
 * Cross-fades a clip on the target's Animation component, waits Duration seconds and completes.
 * DoValidation can tie Duration to the clip's length.
 */
using UnityEngine;
using System.Collections;
using Sequences;


namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Run animation")]
	public class RunAnimation : FixedTimeEventBehaviour
	{
		public GameObject toAnimate;
		public AnimationClip clip;
		public float crossFade;
		public PlayMode crossFadeMode = PlayMode.StopAll;
		public bool changeDuration = true;

				
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		protected override void Execute()
		{
			StartCoroutine (Execution ());
		}

		
		IEnumerator Execution()
		{
			toAnimate.GetComponent<Animation>().CrossFade(clip.name, crossFade, crossFadeMode);
			yield return new WaitForSeconds(Duration);

			if(changeDuration)
			{

				// With changeDuration set, the clip is moved to its last time and stopped once the
				// wait ends.
				toAnimate.GetComponent<Animation>()[clip.name].time = clip.length;
				toAnimate.GetComponent<Animation>().Stop(clip.name);

			}
			
			this.Complete (TerminationState.Success);
		}
		
		protected override void DoSkip()
		{
			StopAllCoroutines();
			
			toAnimate.GetComponent<Animation>()[clip.name].time = clip.length;
			// Sample applies the end pose before Stop, so a skip leaves the object in the clip's
			// final pose.
			toAnimate.GetComponent<Animation>().Sample();
			toAnimate.GetComponent<Animation>().Stop(clip.name);

			this.Complete (TerminationState.Success);
		}
		
		protected override void DoValidation()
		{
			base.DoValidation ();

			// Only clips that end on their own are affected: a 2.5-second Once clip sets Duration
			// to 2.5, while Loop and PingPong clips keep the authored Duration.
			if(clip != null && clip.wrapMode != WrapMode.Loop && clip.wrapMode != WrapMode.PingPong && changeDuration)
			{
				this.Duration = clip.length;
			}		
		}
	}
}
