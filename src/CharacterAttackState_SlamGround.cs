/*
 * A slam attack that keeps all movement relative to gravity. It switches to groundState when it
 * lands or gets stuck in place, and it damages enemies it touches after a short delay.
 */
using UnityEngine;

public class CharacterAttackState_SlamGround : CharacterAttackState
{
	private bool inGround;

	public CharacterState groundState;

	public float timeAttackCheck = 0.25f;

	private Vector3 previousPos = Vector3.zero;

	public override void SetAttack()
	{
		base.SetAttack();
		inGround = false;
	}

	public override void UpdateMovement()
	{
		// The normal is forced to the gravity vector every frame, so moveDir is always flattened
		// against gravity and the vertical curve acts along it.
		player.currentNormal = player.gravityVector;
		if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * (float)(UpgradeValue<float>)duration)
		{
			player.SetFall();
		}
		if (target != null)
		{
			moveDir = Vector3.RotateTowards(moveDir, target.transform.position - base.transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1f);
		}
		moveDir -= Vector3.Project(moveDir, player.currentNormal);
		moveDir.Normalize();
		player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / (float)(UpgradeValue<float>)duration) * movementSpeedHorizontal * player.speedFactor + player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / (float)(UpgradeValue<float>)duration) * movementSpeedVertical * player.speedFactor;
	}

	public override void GroundCollision(Collision collision)
	{
		if (CheckGround())
		{
			inGround = true;
			upDir = player.gravityVector;
			player.currentNormal = player.gravityVector;
			player.SetState(groundState);
		}
	}

	public override void GroundCollisionStay(Collision collision)
	{
		if (CheckGround())
		{
			inGround = true;
			upDir = player.gravityVector;
			player.currentNormal = player.gravityVector;
			player.SetState(groundState);
		}
		else
		{
			// Counts as stuck once past 35% of duration while it has moved less than 0.05 units
			// since the previous ungrounded contact frame; with duration 1, this check starts
			// after 0.35 seconds.
			if (currentTimeInOperation > (float)(UpgradeValue<float>)duration * 0.35f && Vector3.Distance(previousPos, base.transform.position) < 0.05f)
			{
				player.SetState(groundState);
			}
			previousPos = base.transform.position;
		}
	}

	public override void EnemyCollision(Collision collision)
	{
		// timeAttackCheck is in seconds, not a fraction of duration, so by default contacts in the
		// first 0.25 seconds deal no damage.
		if (currentTimeInOperation > timeAttackCheck && attacks[0].CheckEnemyAtCollision(0))
		{
			attacks[0].DoDamage(0);
		}
	}
}
