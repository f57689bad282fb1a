/*
 * Glove slam that drives the player along gravity from the air and switches to groundState on
 * landing. Each update treats the gravity vector as the normal and steers toward the target. After
 * a set time, it forces the first two attacks every frame. Velocity comes from the movement curves
 * only until ground is reached. Enemy contact deals the first attack's damage once the attack is
 * past a fraction of its duration.
 */
using UnityEngine;

public class ChampionshipGloves_AirSlamDown : ChampionshipGloves_StandardAttack_State {

    bool inGround;
    public float timeEnemyCollisionCheck = 0.25f;
    float timeAttackCheck = 0.25f;
    public CharacterState groundState;
    public override void SetAttack()
    {
        base.SetAttack();
        inGround = false;
    }
    public override void UpdateMovement()
    {
        // Using the gravity vector as the normal makes the vertical term of the velocity run along
        // gravity.
        CharacterState.player.currentNormal = CharacterState.player.gravityVector;
        if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * (UpgradeValue<float>)(duration))
        {
            CharacterState.player.SetFall();
        }
        if (target != null)
        {
            moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position,
                maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1);
        }

        // This threshold is in seconds, unlike timeAttackCheck, which is a fraction of the
        // duration.
        if ( currentTimeInOperation > timeEnemyCollisionCheck)
        {
            if (attacks.Length >= 1)
            {
                attacks[0].ForceAtttack(0);
            }
            if (attacks.Length >= 2)
            {
                attacks[1].ForceAtttack(0);
            }
        }

        moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
        moveDir.Normalize();


        CharacterState.player.RigidBody.velocity = Vector3.zero;

        // Once inGround is set, velocity stays at zero.
        if (!inGround)
        {
            CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration)) * movementSpeedHorizontal * CharacterState.player.speedFactor
                        + CharacterState.player.currentNormal
                        * movementCurveVertical.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration)) * movementSpeedVertical * CharacterState.player.speedFactor;
        }
        }
    public override void GroundCollision(Collision collision)
    {
        // A grounded contact switches to groundState; a ground collision while CheckGround fails
        // puts the player into a fall instead.
        if (CheckGround())
        {
            inGround = true;
            upDir = CharacterState.player.gravityVector;
            CharacterState.player.currentNormal = CharacterState.player.gravityVector;
            CharacterState.player.SetState(groundState);
        }
        else
        {
            CharacterState.player.SetFall();
        }
    }

    public override void GroundCollisionStay(Collision collision)
    {
        if (CheckGround())
        {
            inGround = true;
            upDir = CharacterState.player.gravityVector;
            CharacterState.player.currentNormal = CharacterState.player.gravityVector;
            CharacterState.player.SetState(groundState);
        }
    }

    public override void EnemyCollision(Collision collision)
    {
        // Fraction of the duration: with 0.8 seconds and a value of 0.25, enemy contact deals
        // damage only after 0.2 seconds.
        if (currentTimeInOperation / (UpgradeValue<float>)(duration) > timeAttackCheck)
        {
            if (attacks.Length >= 1 && attacks[0].CheckEnemyAtCollision(0))
            {
                attacks[0].DoDamage(0);
            }
        }
    }
}
