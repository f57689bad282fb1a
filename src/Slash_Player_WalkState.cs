/*
 * After the inherited walk update, any idle clip listed in iddleAnimsToIgnore that landed in the
 * second animation slot is replaced with basicIdle.
 */
using UnityEngine;

public class Slash_Player_WalkState : Telly_Walk_State {
	public AnimationClip[] iddleAnimsToIgnore;

	public AnimationClip basicIdle;

	public override void UpdateBehaviour () {
		base.UpdateBehaviour ();

		foreach(AnimationClip clip in iddleAnimsToIgnore) {
			if (animations[1] == clip) {
				animations[1] = basicIdle;
			}
		}
	}
}
