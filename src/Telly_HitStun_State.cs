/*
 * Hit stun state that pushes the player back against moveDir, slerps velocity toward zero on each
 * update, and ends by switching to fall.
 */
using UnityEngine;

public class Telly_HitStun_State : CharacterState {
    public float pushBackSpeed = 1f;
    public float speed_Interpolator = 0.1f;

    public override void SetBehaviour() {
        player.RigidBody.velocity = -moveDir * pushBackSpeed;

        //50% chance of being knocked to the LEFT instead of the right
        if(Random.value < .5f) {
            AnimationClip tmp = animations[0];
            animations[0] = animations[1];
            animations[1] = tmp;
        }

    }

    public override void UpdateBehaviour() {
        // Speed is cut by speed_Interpolator times speedFactor on each update; e.g. at 0.1, speed
        // drops to 90% per update.
        player.RigidBody.velocity = Vector3.Slerp(player.RigidBody.velocity, Vector3.zero, speed_Interpolator * player.speedFactor);
    }

    public override void SetEndState() {
        player.SetFall();
    }
}
