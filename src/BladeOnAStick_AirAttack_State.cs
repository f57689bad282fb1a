/*
 * Runs an airborne blade-on-a-stick attack that, for its duration, adds the weapon's damage boost
 * to the player, multiplies the player's speed factor, lengthens and strengthens each
 * Player_Attack hitbox, animates the stick and blade, and holds airborne enemies that it hits at
 * an offset. SetAttack applies the boosts and calls SetAttacks, which saves each hitbox before
 * changing it. EndAttack must then run ResetAttacks and undo the boosts with the same cached dm
 * and sp, so SetAttack and EndAttack have to be called as a pair. AttackHit attaches or refreshes
 * an Enemy_SnapToPosition_Modifier that holds the enemy until the attack ends plus enemyAirDelay.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * This should be the bigger attack, most of this should be done once
 * except modifiers & attack info
 */
public class BladeOnAStick_AirAttack_State : CharacterAttackState {
    /// <summary>
    /// Hitbox values saved before SetAttacks changes a Player_Attack, so that ResetAttacks can
    /// write them back.
    /// </summary>
    private struct AttackInfo {
        public CombatSystem.Hit_Strength strength;
        public Vector3[] positions;
        public Vector3[] sizes;
    }

    /// <summary>
    /// Snap modifiers of the enemies hit during this attack. It is recreated on each SetAttack, and
    /// each modifier is stored at most once.
    /// </summary>
    private List<Enemy_SnapToPosition_Modifier> enemiesInAttack;
    public bool hasToBeFirst;

    /// <summary>
    /// Extra seconds an enemy stays snapped after the attack's remaining time has run out.
    /// </summary>
    public float enemyAirDelay = 0.2f;

    /// <summary>
    /// Multiplies both the hitbox extension in SetAttacks and the animated stick extension in
    /// UpdateAnimation.
    /// </summary>
    public float stickLengthAdd = 1f; // Exactly the normal value
    public float scaleFactorAdd = 1f; // Exactly the normal value

    /// <summary>
    /// Offset in the enemy's own local space (through TransformDirection) where a hit enemy is
    /// held, plus a random jitter of up to one unit.
    /// </summary>
    public Vector3 enemyPosition;
    public AnimationCurve stickLength;
    public AnimationCurve bladeScale;

    public bool isStrong;

    /// <summary>
    /// sp, dm and st are cached per attack so that EndAttack undoes exactly what SetAttack applied.
    /// </summary>
    private float sp;
    private int dm;
    private CombatSystem.Hit_Strength st;

    private AttackInfo[] storedAttacks;

    public override void SetAttack() {
        enemiesInAttack = new List<Enemy_SnapToPosition_Modifier>();
        // The damage boost is added and the speed factor is multiplied. EndAttack subtracts and
        // divides by these same cached values.
        dm = GetComponent<BladeOnAStick_Controller>().GetDamageBoost();
        CharacterState.player.damageBoost = CharacterState.player.damageBoost + dm;
        sp = GetComponent<BladeOnAStick_Controller>().GetSpeedFactor();
        CharacterState.player.speedFactor = CharacterState.player.speedFactor * sp;
        // isStrong picks which of the controller's strengths is used as the minimum strength for
        // this attack.
        if (!isStrong)
            st = GetComponent<BladeOnAStick_Controller>().hitSoftStrength;
        else
            st = GetComponent<BladeOnAStick_Controller>().hitHardStrength;

        // Must run after st is set, because SetAttacks raises each attack's strength to at least
        // st.
        SetAttacks();
    }

    public override void UpdateAnimation() {
        if (activeState) {
            BladeOnAStick_Controller controller = gameObject.GetComponent<BladeOnAStick_Controller>();

            float stickLength = controller.GetStickLength();

            // Normalized time t = currentTimeInOperation / duration drives both curves. For
            // example, with stick length 0.9, a curve value of 0.5 and stickLengthAdd 1, the blade
            // sits at y 0.45, the stick moves to y 0.225, and with realStickLength 2 its Y scale
            // becomes 1 + 0.45 / 2 = 1.225.
            float extension = this.stickLength.Evaluate(currentTimeInOperation / duration) * stickLengthAdd;
            float length = stickLength * extension;
            controller.blade.transform.localPosition = new Vector3(0, length, 0);

            controller.bladeTip.transform.localScale = Vector3.one * (1 + bladeScale.Evaluate(currentTimeInOperation / duration) * scaleFactorAdd);

            // Moves the stick by half the blade's offset while stretching it by length /
            // realStickLength.
            controller.stick.transform.localPosition = new Vector3(0, length / 2, 0);
            controller.stick.transform.localScale = new Vector3(1, 1 + length / controller.realStickLength, 1);

        }
    }

    protected virtual void SetAttacks() {
        // storedAttacks uses the same indices as attacks, which ResetAttacks relies on.
        storedAttacks = new AttackInfo[attacks.Length];
        for (int i = 0; i < attacks.Length; i++) {
            Player_Attack a = attacks[i];
            storedAttacks[i] = new AttackInfo();
            storedAttacks[i].strength = a.attack_Strength;

            storedAttacks[i].positions = new Vector3[a.collisionPositions.Length];
            storedAttacks[i].sizes = new Vector3[a.collisionSizes.Length];

            // Only raises the strength. A hitbox that is already stronger than st keeps its own
            // strength.
            if (a.attack_Strength < st) {
                a.attack_Strength = st;
            }

            float length = GetComponent<BladeOnAStick_Controller>().GetStickLength() * stickLengthAdd;
            for (int j = 0; j < a.collisionPositions.Length; j++) {
                storedAttacks[i].positions[j] = a.collisionPositions[j];

                // Each box moves along the direction of its own size vector by length and grows by
                // the same vector. For example, size (0,2,0) with length 0.9 gives position
                // +(0,0.9,0) and size (0,2.9,0). The original values are saved first.
                a.collisionPositions[j] = a.collisionPositions[j] + a.collisionSizes[j].normalized * length;

                storedAttacks[i].sizes[j] = a.collisionSizes[j];

                a.collisionSizes[j] = a.collisionSizes[j] + a.collisionSizes[j].normalized * length;
            }
            a.enabled = true;
        }
    }

    /// <summary>
    /// Loops over the current collisionPositions lengths, so the arrays must keep the sizes they
    /// had when SetAttacks saved them.
    /// </summary>
    private void ResetAttacks() {
        for (int i = 0; i < attacks.Length; i++) {
            Player_Attack a = attacks[i];
            a.attack_Strength = storedAttacks[i].strength;
            for (int j = 0; j < a.collisionPositions.Length; j++) {
                a.collisionPositions[j] = storedAttacks[i].positions[j];
                a.collisionSizes[j] = storedAttacks[i].sizes[j];
            }
        }
    }

    public override void UpdateMovement() {
        // Only after the cancelPoint fraction of the duration: leaving the ground switches to fall
        // when goesIntoFall is set, and touching ground switches to walk.
        if (!CheckGround() && goesIntoFall && currentTimeInOperation > cancelPoint * duration) {
            CharacterState.player.SetFall();
        } else if (CheckGround() && currentTimeInOperation > cancelPoint * duration) {
            CharacterState.player.SetWalk();
        }
        // Turns toward the target by at most maximumRotation radians per second, scaled by the
        // speed factor.
        if (target != null) {
            moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
        }
        // Removes the part along currentNormal so moveDir stays tangential. The vertical motion
        // comes only from the currentNormal term below.
        moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
        moveDir.Normalize();

        CharacterState.player.RigidBody.velocity = Vector3.zero;
        CharacterState.player.RigidBody.velocity = moveDir * movementCurveHorizontal.Evaluate(currentTimeInOperation / duration) * movementSpeedHorizontal * CharacterState.player.speedFactor
            + CharacterState.player.currentNormal * movementCurveVertical.Evaluate(currentTimeInOperation / duration) * movementSpeedVertical * CharacterState.player.speedFactor;
    }

    public override void EndBehaviour() {
        // If the target is within targetDistance when the attack ends, moveDir is pointed at it
        // before the base end logic runs.
        if (target != null && Vector3.Distance(target.transform.position, transform.position) < targetDistance) {
            moveDir = target.transform.position - transform.position;
        }
        base.EndBehaviour();
    }

    public override int AttackHit(Enemy_CharacterController enemy) {
        // Only vulnerable, airborne, launchable enemies are snapped. Every hit still goes on to
        // statePart.AttackHit.
        if (!enemy.invulnerable && !enemy.currentState.CheckGround() && enemy.canBeLaunchedIntoAir) {
            if (enemy.GetComponent<Enemy_SnapToPosition_Modifier>()) {
                // Hold time is the remaining attack time plus enemyAirDelay. For example, duration
                // 0.6, elapsed 0.4 and delay 0.2 give 0.4 seconds.
                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().Set(duration - currentTimeInOperation + enemyAirDelay);

                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().InitializeModifier(enemy);
                if (!enemiesInAttack.Contains(enemy.GetComponent<Enemy_SnapToPosition_Modifier>())) {
                    enemiesInAttack.Add(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
                }

                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().position = enemy.transform.position + enemy.transform.TransformDirection(enemyPosition)+Random.insideUnitSphere;

                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().upDirection = CharacterState.player.currentNormal;
            } else {
                // An enemy without the modifier gets a new one, registered through AddModifier
                // instead of InitializeModifier.
                enemy.gameObject.AddComponent<Enemy_SnapToPosition_Modifier>();
                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().Set(duration - currentTimeInOperation + enemyAirDelay);
                enemy.AddModifier(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());

                if (!enemiesInAttack.Contains(enemy.GetComponent<Enemy_SnapToPosition_Modifier>())) {
                    enemiesInAttack.Add(enemy.GetComponent<Enemy_SnapToPosition_Modifier>());
                }

                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().position = enemy.transform.position + enemy.transform.TransformDirection(enemyPosition) + Random.insideUnitSphere;
                enemy.GetComponent<Enemy_SnapToPosition_Modifier>().upDirection = CharacterState.player.currentNormal;
            }
        }
        return statePart.AttackHit(enemy);
    }

    public override void EndAttack() {
        // Restores the hitboxes, returns the stick, blade and tip to their rest transforms, then
        // undoes the boosts.
        ResetAttacks();

        BladeOnAStick_Controller controller = gameObject.GetComponent<BladeOnAStick_Controller>();
        controller.blade.transform.localPosition = new Vector3(0, 0, 0);

        controller.bladeTip.transform.localScale = Vector3.one;

        controller.stick.transform.localPosition = new Vector3(0, 0, 0);
        controller.stick.transform.localScale = Vector3.one;

        CharacterState.player.damageBoost = CharacterState.player.damageBoost - dm;
        CharacterState.player.speedFactor = CharacterState.player.speedFactor / sp;
        base.EndAttack();
    }
}
