/*
 * Ground version of the blade attack, with the same flow as the air attack: SetAttack applies and
 * caches the boosts, SetAttacks saves and extends the hitboxes, UpdateAnimation stretches the
 * stick, and EndAttack restores everything. Here hitboxes move along the direction of their own
 * position and grow by twice the stick length, ground collisions do nothing, and SetEndState
 * chooses fall or walk from goesIntoFall. SetAttacks and ResetAttacks are virtual and are
 * overridden together by a subclass.
 */
using UnityEngine;

public class BladeOnAStick_StandardAttack_State : CharacterAttackState {
    private struct AttackInfo {
        public CombatSystem.Hit_Strength strength;
        public Vector3[] positions;
        public Vector3[] sizes;
    }

    public float stickLengthAdd = 1f; // Exactly the normal value
    public float scaleFactorAdd = 1f; // Exactly the normal value

    public bool isStrong;
    public AnimationCurve stickLength;
    public AnimationCurve bladeScale;

    private float sp;
    private int dm;
    /// <summary>
    /// Cached so that EndAttack removes exactly the boost and speed factor that SetAttack applied.
    /// </summary>
    private CombatSystem.Hit_Strength st;

    private AttackInfo[] storedAttacks;

    public override void SetAttack() {
        dm = GetComponent<BladeOnAStick_Controller>().GetDamageBoost();
        CharacterState.player.damageBoost = CharacterState.player.damageBoost + dm;
        sp = GetComponent<BladeOnAStick_Controller>().GetSpeedFactor();
        CharacterState.player.speedFactor = CharacterState.player.speedFactor * sp;

        // isStrong chooses hitHardStrength over hitSoftStrength as the minimum strength.
        if (!isStrong)
            st = GetComponent<BladeOnAStick_Controller>().hitSoftStrength;
        else
            st = GetComponent<BladeOnAStick_Controller>().hitHardStrength;

        SetAttacks();
    }

    protected virtual void SetAttacks() {
        storedAttacks = new AttackInfo[attacks.Length];
        for (int i = 0; i < attacks.Length; i++) {
            Player_Attack a = attacks[i];
            storedAttacks[i] = new AttackInfo();
            storedAttacks[i].strength = a.attack_Strength;

            storedAttacks[i].positions = new Vector3[a.collisionPositions.Length];
            storedAttacks[i].sizes = new Vector3[a.collisionSizes.Length];

            // Only raises the strength. Stronger hitboxes keep their own value.
            if (a.attack_Strength < st) {
                a.attack_Strength = st;
            }

            float length = GetComponent<BladeOnAStick_Controller>().GetStickLength() * stickLengthAdd;
            for (int j = 0; j < a.collisionPositions.Length; j++) {
                storedAttacks[i].positions[j] = a.collisionPositions[j];

                // Example: position (0,0,1), size (1,1,1) and length 0.9 give position (0,0,1.9),
                // and each size component becomes about 1 + 0.577 × 1.8 ≈ 2.04. A box at the
                // origin has a zero direction and does not move.
                Vector3 vecPos = a.collisionPositions[j];
                Vector3 dirPos = vecPos.normalized;

                a.collisionPositions[j] = a.collisionPositions[j] + dirPos * length;

                storedAttacks[i].sizes[j] = a.collisionSizes[j];
                Vector3 dirSize = a.collisionSizes[j].normalized;

                a.collisionSizes[j] = a.collisionSizes[j] + dirSize * length * 2;
            }
            a.enabled = true;
        }
    }

    /// <summary>
    /// Virtual so that a subclass that skips SetAttacks can skip this as well, because
    /// storedAttacks is only filled by SetAttacks.
    /// </summary>
    protected virtual void ResetAttacks() {
        for (int i = 0; i < attacks.Length; i++) {
            Player_Attack a = attacks[i];
            a.attack_Strength = storedAttacks[i].strength;
            for (int j = 0; j < a.collisionPositions.Length; j++) {
                a.collisionPositions[j] = storedAttacks[i].positions[j];
                a.collisionSizes[j] = storedAttacks[i].sizes[j];
            }
        }
    }

    public override void UpdateAnimation() {
        if (activeState) {
            BladeOnAStick_Controller controller = gameObject.GetComponent<BladeOnAStick_Controller>();

            float stickLength = controller.GetStickLength();

            float extension = this.stickLength.Evaluate(currentTimeInOperation / duration) * stickLengthAdd;
            float length = stickLength * extension;
            controller.blade.transform.localPosition = new Vector3(0, length, 0);

            controller.bladeTip.transform.localScale = Vector3.one * (1 + bladeScale.Evaluate(currentTimeInOperation / duration) * scaleFactorAdd);

            controller.stick.transform.localPosition = new Vector3(0, length / 2, 0);
            controller.stick.transform.localScale = new Vector3(1, 1 + length / controller.realStickLength, 1);

        }
    }

    /// <summary>
    /// Ground contact has no effect during this attack.
    /// </summary>
    public override void GroundCollision(Collision collision) {
    }
    public override void GroundCollisionStay(Collision collision) {
    }

    public override void EndAttack() {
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

    /// <summary>
    /// goesIntoFall false leads to fall, and true leads to walk.
    /// </summary>
    public override void SetEndState() {
        if (!goesIntoFall) {
            CharacterState.player.SetFall();
        } else {
            CharacterState.player.SetWalk();
        }
    }
}
