/*
 * Downward slash that sets the player's normal to the gravity vector, moves along the movement
 * curves until it touches ground, then switches to groundState. After timeEnemyCollisionCheck
 * seconds it forces the first collision of the first Player_Attack and deals damage through it.
 * SetAttacks and ResetAttacks are empty, so the hitboxes keep their authored values, while the
 * inherited SetAttack and EndAttack still apply the boosts and reset the stick visuals.
 */
using UnityEngine;

public class BladeonaStick_AirGroundSlash_State : BladeOnAStick_StandardAttack_State {
    public CharacterState groundState;
    public float timeEnemyCollisionCheck = 0.25f;

    /// <summary>
    /// Once set, the velocity stays zero. It is reset by each SetAttack.
    /// </summary>
    private bool inGround = false;

    public override void SetAttack() {
        base.SetAttack();

        inGround = false;
    }

    public override void UpdateMovement() {
        // Done every frame so that both the horizontal projection and the vertical velocity term
        // use the gravity vector.
        CharacterState.player.currentNormal = CharacterState.player.gravityVector;

        if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * duration) {
            CharacterState.player.SetFall();
        }
        if (target != null) {
            moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
        }
        // Compared in seconds, not as a fraction of the duration. Relies on attacks having at
        // least one entry.
        if (currentTimeInOperation > timeEnemyCollisionCheck) {
            attacks[0].ForceAtttack(0);
        }
        moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
        moveDir.Normalize();

        CharacterState.player.RigidBody.velocity = Vector3.zero;
        if (!inGround) {
            CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / duration) * movementSpeedHorizontal * CharacterState.player.speedFactor
            + CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / duration) * movementSpeedVertical * CharacterState.player.speedFactor;
        }
    }

    public override void GroundCollision(Collision collision) {
        // Ground contact that passes CheckGround lands into groundState. Any other ground contact
        // switches to fall.
        if (CheckGround()) {
            inGround = true;
            upDir = CharacterState.player.gravityVector;
            CharacterState.player.currentNormal = CharacterState.player.gravityVector;
            CharacterState.player.SetState(groundState);
        } else {
            CharacterState.player.SetFall();
        }
    }

    /// <summary>
    /// Repeats the landing check while contact lasts, without the fall branch.
    /// </summary>
    public override void GroundCollisionStay(Collision collision) {
        if (CheckGround()) {
            inGround = true;
            upDir = CharacterState.player.gravityVector;
            CharacterState.player.currentNormal = CharacterState.player.gravityVector;
            CharacterState.player.SetState(groundState);
        }
    }

    public override void EnemyCollision(Collision collision) {
        // Damage is applied only after the same time threshold, and only if an enemy is found at
        // the first collision.
        if (currentTimeInOperation > timeEnemyCollisionCheck && attacks[0].CheckEnemyAtCollision(0)) {
            attacks[0].DoDamage(0);
        }
    }

    /// <summary>
    /// Empty, so the authored hitboxes are used unchanged. ResetAttacks is empty too, because
    /// storedAttacks is never filled.
    /// </summary>
    protected override void SetAttacks() {

    }

    protected override void ResetAttacks() {

    }
}
