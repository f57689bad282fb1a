/*
 * Attaches the character to targetTransfrom while the state runs. On entry it saves the old parent
 * and speedFactor, makes the rigidbody kinematic without interpolation and disables the capsule
 * collider. EndBehaviour undoes each of these steps, so entry and exit must come in pairs.
 */
using UnityEngine;

public class Telly_KinematicState : CharacterState {

    #region Attributes

    #region Exposed Attributes

    [Header ("Required things to set")]
    
    //Target transform which will be set as parent of the character
    public Transform targetTransfrom = null;

    #endregion

	#region Hidden Attributes

    Transform originalParent;
    float sp;

	#endregion

    #endregion

    #region Class Implementations

    public override void SetBehaviour()
    {
        originalParent = Level_Controller.player.transform.parent;
        Level_Controller.player.transform.parent = targetTransfrom;
        // speedFactor divided by itself gives 1 during the state (for example 0.5 / 0.5).
        // EndBehaviour multiplies by sp to restore 0.5.
        sp = player.speedFactor;
        player.speedFactor = player.speedFactor / sp;
        player.RigidBody.interpolation = RigidbodyInterpolation.None;
        player.RigidBody.isKinematic = true;
        player.currentNormal = player.gravityVector;

        animationsSpeeds[0] = 1.0f;
        player.model_animation[animations[0].name].speed = 1.0f;

        // The collider is turned off on entry and again every update, so nothing re-enables it
        // while the state is active.
        player.CapCollider.enabled = false;
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
            //Update Collider
            player.CapCollider.enabled = false;

        }
    }

    public override void EndBehaviour()
    {
        player.CapCollider.enabled = true;

        player.speedFactor = player.speedFactor * sp;
        player.RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        player.RigidBody.isKinematic = false;

        // Restores the parent captured in SetBehaviour.
        Level_Controller.player.transform.parent = originalParent;
    }

    public override void UpdateAnimation()
    {
        base.UpdateAnimation();

        if (!player.model_animation.IsPlaying(animations[0].name))
        {

            // Crossfade time shrinks as speedFactor grows.
            player.model_animation.CrossFade(animations[0].name, crossFadeSpeed * (1 / player.speedFactor));

        }
    }

    

    #endregion
}
