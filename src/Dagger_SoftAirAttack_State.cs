/*
 * Aerial dagger attack that adds a conditional backstab bonus and can lunge toward the target.
 * Each movement update rebuilds the Rigidbody velocity from zero. During the jump window it homes
 * on a point offset from the target; otherwise it follows the horizontal curve. The vertical curve
 * and the downward speed are then added on top.
 */
using UnityEngine;


public class Dagger_SoftAirAttack_State : Katana_AirSoftAttack_State 
{
    public ParticleSystem backstabParticles;
    public bool jump = false;
    public float jumpTime = 0.5f;
    public Vector3 jumpPosition;
    private Vector3 originalPos;
    public Transform daggerTransform;
    
    public override void SetAttack()
    {
        originalPos = CharacterState.player.transform.position;
        base.SetAttack();
    }


    public override int AttackHit(Enemy_CharacterController enemy)
    {
        int value = base.AttackHit(enemy);

        if (Vector3.Angle(CharacterState.player.transform.forward, enemy.transform.forward) < 45)
        {
            int boost = this.GetComponent<Dagger_Controller>().GetBackStabBoost();
            // The particles and the shared backstab flag fire only when the boost is positive; the
            // boost is added to the damage either way.
            if (boost > 0)
            {
                backstabParticles.Simulate(0.0005F, true);
                backstabParticles.Play();
                Player_Attack.isBackstabHit = true;
            }

            return statePart.AttackHit(enemy) + boost;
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
            // Steering turns moveDir toward the target by at most maximumRotation radians per
            // second, scaled by speedFactor.
            moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, this.maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1F);
        }
        // Removing the part along the surface normal keeps the steering in the ground plane before
        // normalizing.
        moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
        moveDir.Normalize();

        CharacterState.player.RigidBody.velocity = Vector3.zero;
        // The jump window is the first jumpTime fraction of the attack, for example the first 0.5
        // s of a 1 s attack.
        if (jump && (currentTimeInOperation / (float)duration) <= jumpTime && target && target.IsAlive)
        {
            SetTarget();
            if (target)
            {
                // jumpPosition is in the target's local space. Halfway through the window the
                // factor is 0.5, so each physics step covers a quarter of the remaining offset;
                // the factor reaches zero when the window ends.
                Vector3 jumpDirection = (target.transform.position + target.transform.TransformDirection(jumpPosition) - transform.position) * (1 - currentTimeInOperation / (float)duration / jumpTime) / Time.fixedDeltaTime / 2f;
                jumpDirection -= Vector3.Project(jumpDirection, CharacterState.player.currentNormal);

                CharacterState.player.RigidBody.velocity = jumpDirection;
            }
        } else
        {
            CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / (float)duration) * movementSpeedHorizontal * CharacterState.player.speedFactor;
        }
        CharacterState.player.RigidBody.velocity += CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / (float)duration) * movementSpeedVertical * CharacterState.player.speedFactor;
        if (goesIntoFall)
        {
            CharacterState.player.RigidBody.velocity -= CharacterState.player.currentNormal * downwardsSpeed;
        }
    }
}
