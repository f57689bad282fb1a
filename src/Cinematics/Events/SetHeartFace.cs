/*
 * Flickers a texture on the player's Heart_CharacterFace for Duration seconds. The chance of
 * showing it on each frame is given by faceCurve over normalized time.
 */
using UnityEngine;
using System.Collections;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Set heart face")]
	public class SetHeartFace : FixedTimeEventBehaviour
	{
		public AnimationCurve faceCurve;
		public Texture2D faceTexture;
		
		public override bool RunIfSkipping
		{
			get { return false; }
		}
		
		protected override void Execute()
		{
			StartCoroutine (Execution ());
		}
		
		IEnumerator Execution()
		{
			float timer = 0.0f;
			
			Heart_CharacterFace face = null;
			
			// Polls each frame until the face component exists; the timer only starts after it is
			// found.
			while(face == null)
			{
				face = Level_Controller.player.GetComponentInChildren<Heart_CharacterFace>();
				yield return null;
			}
			
			while(timer < Duration)
			{
				float rand = Random.value;
				
				// Example: a curve value of 0.25 at timer/Duration shows the texture on about a
				// quarter of frames.
				if(rand < faceCurve.Evaluate(timer/Duration) )
				{
					face.SetOn(faceTexture);
				}
				else
				{
					face.SetOff();
				}
				
				timer += Time.deltaTime;
				yield return null;
			}
			
			face.SetOff();
			
			this.Complete (TerminationState.Success);
		}
		
		protected override void DoSkip()
		{
			StopAllCoroutines();
			this.Complete (TerminationState.Success);
		}
	}
}
