/*
 * Freezes the character in place. It locks the speed factor on entry and releases it on exit.
 * Velocity is zeroed every update. Unless infinite is set, duration becomes clip length ×
 * animationLoops (for example, a 2 s clip with 1.5 loops gives 3 s).
 */
using UnityEngine;

public class Telly_NullState : CharacterState {

    #region Attributes

    #region Exposed Attributes
    public bool infinite;

    #endregion

    #endregion

    #region Unity Scripting Functions

    #endregion

    #region Class Implementations

    public override void SetBehaviour() {
        //Special in this state, cant not accelate
        player.SpeedFactorLock();

        // Velocity is cleared here and again on every update, so outside forces cannot move the
        // character.
        player.RigidBody.velocity = Vector3.zero;

        if (!infinite)
        {
            duration = new UpgradeFloat(animations[0].length * animationLoops);

            animationsSpeeds[0] = 1.0f;
            player.model_animation[animations[0].name].speed = 1.0f;
        }

        player.currentNormal = player.gravityVector;
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
           
            player.RigidBody.velocity = Vector3.zero;
        }
    }

    public override void EndBehaviour() {
        // Pairs with SpeedFactorLock from SetBehaviour.
        player.SpeedFactorRelease();
    }

    public override void UpdateAnimation()
    {
        base.UpdateAnimation();

        if (!player.model_animation.IsPlaying(animations[0].name))
        {

            player.model_animation.CrossFade(animations[0].name, crossFadeSpeed * (1 / player.speedFactor));

        }
    }
    #endregion
}
