/*
 * Ground dagger attack with a backstab bonus and an optional lunge that stops the player a set
 * distance from the target. SetAttack picks a target. UpdateMovement rebuilds the velocity each
 * tick and lunges between prejumpTime and jumpTime, making the player untargetable while it does.
 * EndAttack clears that flag.
 */
using UnityEngine;

public class Dagger_StandardAttack_CharacterState : Katana_StandardAttack_State 
{
    public ParticleSystem backstabParticles;
    public bool jump = false;
    public float jumpTime = 0.5f;
    /// <summary>
    /// prejumpTime and jumpTime are fractions of the attack duration that bound the lunge.
    /// </summary>
    public float prejumpTime = .1f;
    [SerializeField]
    private bool backstab;
    [SerializeField]
    private float jumpToDistance = .5f;
	private Vector3 originalPos;
    public Transform daggerTransform; 

    public override void SetAttack()
    {
		originalPos = player.transform.position;
		base.SetAttack();
		SetTarget();
    }
    
	public override int AttackHit(Enemy_CharacterController enemy)
    {
		int value = base.AttackHit(enemy);

		// A backstab means the player stands behind the enemy: the enemy-to-player vector is more
		// than 135 degrees from the enemy's facing, and standing directly behind gives 180.
		if (Vector3.Angle(CharacterState.player.transform.position - enemy.transform.position, enemy.transform.forward) > 135)
        {
			int boost = this.GetComponent<Dagger_Controller>().GetBackStabBoost();
            if (boost > 0)
            {
                backstabParticles.Simulate(0.0005F, true);
                backstabParticles.Play();
                Player_Attack.isBackstabHit = true;
            }

            return statePart.AttackHit(enemy)  + boost;
        }
		
		return statePart.AttackHit(enemy);
    }

    public override void UpdateMovement()
    {
        if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * (float)duration)
        {
            CharacterState.player.SetFall();
        }

        if (target != null)
        {
            moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, this.maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1F);
        }
        moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
        moveDir.Normalize();

        CharacterState.player.RigidBody.velocity = Vector3.zero;
        if (jump && (currentTimeInOperation / (float)duration) <= jumpTime &&
            (currentTimeInOperation / (float)duration) >= prejumpTime && target && target.IsAlive)
        {
            SetTarget();
            if (target)
            {
                Vector3 jumpDirection = (target.transform.position - transform.position);
                if (!backstab)
                {
                    // Stops jumpToDistance short along the line to the target, so a target 3 away
                    // becomes a lunge of 2.5.
                    jumpDirection = jumpDirection - jumpDirection.normalized * jumpToDistance;
                }
                else
                {
                    // Aims jumpToDistance behind the target's back instead.
                    jumpDirection = jumpDirection + -target.transform.forward * jumpToDistance;
                }
                // With duration 1, prejumpTime .1 and jumpTime .5, at time .3 the factor is 1 -
                // .2/.5 = .6, so each physics step covers 30% of the remaining offset.
                Vector3 change = jumpDirection * (1 - (currentTimeInOperation - prejumpTime) / (float)duration / jumpTime) / Time.fixedDeltaTime / 2f;

                change -= Vector3.Project(change, CharacterState.player.currentNormal);

                CharacterState.player.RigidBody.velocity = change;
                // The flag stays set while lunging, and EndAttack clears it.
                CharacterState.player.untargetable = true;
            }
        }
        else
        {
            CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / (float)duration) * movementSpeedHorizontal * CharacterState.player.speedFactor;
        }
        CharacterState.player.RigidBody.velocity += CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / (float)duration) * movementSpeedVertical * CharacterState.player.speedFactor;
        if (goesIntoFall)
        {
            CharacterState.player.RigidBody.velocity -= CharacterState.player.currentNormal * downwardsSpeed;
        }
    }

    public override void EndAttack()
    {
        base.EndAttack();
        CharacterState.player.untargetable = false;
    }
}
