/*
 * Recoil state after a carronade shot: it sets the player's up direction and normal to the gravity
 * vector. It takes its duration, vertical speed and negated horizontal speed from the
 * Carronade_Controller on the same object.
 */
using UnityEngine;

public class Carronade_Recoil_State : CharacterAttackState
{
    public override void SetAttack()
    {
        upDir = CharacterState.player.gravityVector;
        CharacterState.player.currentNormal = CharacterState.player.gravityVector;
        moveDir.Normalize();
        movementSpeedVertical = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().recoilUpSpeed);
        movementSpeedHorizontal = -(UpgradeValue<float>)(GetComponent<Carronade_Controller>().recoilBackSpeed);
        duration = GetComponent<Carronade_Controller>().recoilDuration;
    }
}
