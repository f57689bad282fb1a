/*
 * Plays a knockdown hit clip and then a ground clip, timing each to fill its share of the state's
 * duration, with blockers turned off while the state runs.
 */
using UnityEngine;

public class BigGrunt_AdvancedKnockdownHitGround_EnemyState : Enemy_AdvancedState
{

	public float normalizedHitTime = 0;
	public float normalizedGroundTime = 0;
	public override void SetAdvancedState ()
	{
		DeActivateBlockers();
		// Stretches clip 0 over the first normalizedHitTime fraction of duration: a 1 s clip with
		// 1 loop, duration 2 and normalizedHitTime 0.5 gives speed 1.
		animationsSpeeds[0] = (animationLoops * (animations[0].length))/(duration * normalizedHitTime);
		enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor;
		// Clip 1 fills the time left after normalizedGroundTime: with duration 2 and
		// normalizedGroundTime 0.5, a 1 s clip plays at speed 1.
		animationsSpeeds[1] = (animationLoops * (animations[1].length))/(duration - (duration * normalizedGroundTime));
		enemy.model_animation[animations[1].name].speed = animationsSpeeds[1] * enemy.speedFactor;
	}
	
	public override void EndAdvanceState ()
	{
		ActivateBlockers();
	}
		
	
	public override void UpdateAnimation ()
	{		
		// Once the elapsed fraction passes normalizedGroundTime, crossfades into the ground clip
		// unless that clip is already playing.
		if(currentTimeInOperation / duration > normalizedGroundTime && !enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
			enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,crossFadeSpeed * (1/enemy.speedFactor));
	}
	
}
