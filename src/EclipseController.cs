/*
 * Replaces the player controller's state entry with a filter: state types in one mask are turned
 * into walking, and types in another are rewritten in place from the companion controller's air or
 * ground attack override before the base controller sets them. The rewrite copies animations,
 * movement curves, targeting and the first attack's collision data into the requested state, so
 * the change persists on that state object. Weapon parts without a head slot are re-rigged so
 * their right-hand model hangs under a new empty object used as the head.
 */
using UnityEngine;

public class EclipseController : Player_CharacterController {
    protected Dog_Controller eclipseController;
    [EnumFlagsAttribute]
    [SerializeField]
    public CharacterState.StateType statesToIgnore;
    [EnumFlagsAttribute]
    [SerializeField]
    public CharacterState.StateType statesToOverride;
    public override void Initialize()
    {
        base.Initialize();
        // Assumes the part character is a Dog_Controller; any other type makes the cast throw.
        eclipseController = (Dog_Controller)part_character;
    }

    /// <summary>
    /// An ignored state type switches to walk and returns, so the requested state is not set.
    /// </summary>
    public override void SetState(CharacterState state)
    {
        if (FlagsHelper.IsSet(statesToIgnore, state.stateType))
        {
            SetWalk();
            return;
        }

        // The air override is preferred whenever its CheckSet passes; if neither passes, the state
        // is set unchanged.
        if (FlagsHelper.IsSet(statesToOverride, state.stateType))
        {
            if (eclipseController.attackAirOverride.CheckSet())
            {
                SubstituteStateParams(eclipseController.attackAirOverride, state);
            } else if (eclipseController.attackGroundOverride.CheckSet())
            {
                SubstituteStateParams(eclipseController.attackGroundOverride, state);
            }
            base.SetState(state);
        } else
        {
            base.SetState(state);
        }
    }

    /// <summary>
    /// origin must have at least one attack whenever toSet has one, because its first attack is
    /// read.
    /// </summary>
    private void SubstituteStateParams(CharacterAttackState origin, CharacterState toSet)
    {
        toSet.animations = origin.animations;
        toSet.animationLoops = origin.animationLoops;
        toSet.animationsSpeeds = origin.animationsSpeeds;
        // A cancel point of 1 keeps input closed until the end of the state.
        toSet.cancelPoint = 1f;
        if (toSet is CharacterAttackState)
        {
            CharacterAttackState casted = (CharacterAttackState)toSet;
            if (casted != null)
            {
                // The duration is capped at 1.
                if (casted.duration > 1)
                {
                    casted.duration.Base = 1f;
                }
                casted.movementCurveHorizontal = origin.movementCurveHorizontal;
                casted.movementCurveVertical = origin.movementCurveVertical;
                casted.movementSpeedHorizontal = origin.movementSpeedHorizontal;
                casted.movementSpeedVertical = origin.movementSpeedVertical;
                casted.targetAngle = origin.targetAngle;
                casted.targetDistance = origin.targetDistance;
                for (int i = 0; i < casted.trailActivationPoints.Length; i++)
                {
                    casted.trailActivationPoints[i] = origin.trailActivationPoints[0];
                }
                casted.weaponAnimations = new AnimationClip[0];
                casted.weaponAnimator = null;
                casted.weaponTransforms = new CharacterAttackState.transformPair[0];

                // Only the first attack is kept; it takes origin's collision geometry and becomes
                // unblockable, then AwakeAttack reinitializes it with the new data.
                if (casted.attacks.Length > 0)
                {
                    Player_Attack atk = casted.attacks[0];
                    atk.collisionPositions = origin.attacks[0].collisionPositions;
                    atk.collisionSizes = origin.attacks[0].collisionSizes;
                    atk.activationPoints = origin.attacks[0].activationPoints;
                    atk.attack_Strength = CombatSystem.Hit_Strength.UNBLOCKABLE;
                    casted.attacks = new Player_Attack[1];
                    casted.attacks[0] = atk;
                    atk.AwakeAttack();
                }
            }
        }
    }

    public override void SetNewPart(CollectiblePart part, Weapon_Places weapon_Place)
    {
        // A new empty object takes over the right-hand model at a fixed local pose and is
        // registered as the head, so the base controller places it in the head slot.
        if (part is CollectibleWeapon && !part.part_head)
        {
            GameObject nullParent = new GameObject();
            part.part_rightHand.parent = nullParent.transform;
            if (part is CollectibleWeapon)
            {
                part.part_rightHand.localEulerAngles = new Vector3(50f, 90f, 270f);
                part.part_rightHand.localPosition = new Vector3(-0.18f, -0.1f, -0.06f);
            }
            part.part_head = nullParent.transform;
            part.part_rightHand = null;
            part.disableOthers = false;
        }
        base.SetNewPart(part, weapon_Place);
    }
}
