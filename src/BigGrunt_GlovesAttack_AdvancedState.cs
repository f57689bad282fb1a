/*
 * Scores a two-glove punch the same way as the other melee states. While the punch runs, it plays
 * the left and right piston animations once each when the elapsed fraction of duration passes
 * pistonTime.x and pistonTime.y.
 */
using UnityEngine;

public class BigGrunt_GlovesAttack_AdvancedState : Enemy_AdvancedState
{
	/// <summary>
	/// x and y are fractions of duration at which the left and right pistons fire.
	/// </summary>
	public Vector2 pistonTime;
	public Animation leftPistonAnimation;
	public Animation rightPistonAnimation;


	public bool leftPistonPlayed = false;

	public bool rightPistonPlayed = false;

	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && (!checkAgainstFalls || CheckGround())) {
			bool frontPlayer =false;
			foreach(EnemyAttack attack in attacks) {
				// Any attack whose reach check succeeds counts.
				frontPlayer |= attack.CheckPlayerAtCollision();
			}
			if(frontPlayer)
				return Random.Range(standardValuation/2, standardValuation);
			else
				return 0;
		} else 
			return 0;
	}


	public override void UpdateAnimation ()
	{
		base.UpdateAnimation ();

		// The played flags limit each piston to one play per entry; a piston that is already
		// playing delays its trigger.
		if(!leftPistonPlayed && currentTimeInOperation/duration > pistonTime.x && !leftPistonAnimation.isPlaying) {
			leftPistonAnimation.Play();
			leftPistonPlayed = true;
		}

		if(!rightPistonPlayed && currentTimeInOperation/duration > pistonTime.y && !rightPistonAnimation.isPlaying) {
			rightPistonAnimation.Play();
			rightPistonPlayed = true;
		}
	}


	public override void SetAdvancedState ()
	{
		// Resetting the flags on entry lets the pistons fire again for each new attack.
		rightPistonPlayed = false;
		leftPistonPlayed = false;
	}


}
