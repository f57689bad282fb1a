/*
 * Carronade wind-up state: it fixes an aim direction and target point, holds the player still
 * during the wind-up, then fires one or three shells and hands over to the recoil state.
 * SetBehaviour reads tuning from the Carronade_Controller, uses stick input as the aim if it is
 * strong enough, and snaps onto a nearby enemy. EndBehaviour clones the shell template and passes
 * it the target, speeds and damage.
 */
using UnityEngine;

public class Carronade_Shoot_State : CharacterState
{
    Vector3 target;
    public GameObject shot;
    public float shotDistance = 10f;
    public CharacterState recoilState;
    public bool threeShots;

    public override void SetBehaviour()
    {
        duration = GetComponent<Carronade_Controller>().preShotDuration;
        shotDistance = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().preShotTargetDistance);

        threeShots = (UpgradeValue<bool>)(GetComponent<Carronade_Controller>().doThreeShots);
        
        Vector3 aim = GameInput.GetAxisInput(CharacterState.player.gravityVector);
        // Input of 0.2 or less keeps the previous moveDir.
        if (aim.magnitude > 0.2)
        {
            moveDir = aim;
        }

        float searchAngle = 30f;
        moveDir.Normalize();


        // Fallback target straight along the aim at shotDistance, used when no enemy qualifies.
        target = transform.position + moveDir * shotDistance;
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, shotDistance, CharacterState.player.enemy_LayerMask);

        foreach (Collider hitCollider in hitColliders)
        {
            // An enemy is taken when it lies within 30 degrees, and each one taken narrows the
            // limit to its angle. moveDir is also turned toward that enemy and flattened against
            // the player's normal, so later colliders are measured from the new direction rather
            // than the stick aim. For example, an enemy at 20 degrees becomes the target and the
            // limit drops to 20.
            if (Vector3.Angle(moveDir, hitCollider.gameObject.transform.position - transform.position) < searchAngle)
            {
                searchAngle = Vector3.Angle(moveDir, hitCollider.gameObject.transform.position - transform.position);
                target = hitCollider.gameObject.transform.position;
                moveDir = hitCollider.gameObject.transform.position - transform.position;
                moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
                moveDir.Normalize();
            }
        }
    }

    public override void UpdateBehaviour()
    {
        if (activeState)
        {
            CharacterState.player.RigidBody.velocity = Vector3.zero;
        }
    }

    public override void EndBehaviour()
    {
        // Fields are set right after Instantiate and before SetActive, ahead of the clone's Start,
        // which reads target and horizontalSpeed to plan its flight.
        GameObject tempProjectile = (GameObject) Instantiate(shot, shot.transform.position, shot.transform.rotation);
        Carronade_Cannon_Shot projectileController = tempProjectile.GetComponent<Carronade_Cannon_Shot>();
        projectileController.verticalVector = CharacterState.player.gravityVector;
        projectileController.target = target;
        projectileController.horizontalSpeed = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().shotSpeed);
        projectileController.verticalSpeed = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().shotVerticalSpeed);
        projectileController.dm = (UpgradeValue<int>)(GetComponent<Carronade_Controller>().shotDamage);

        tempProjectile.SetActive(true);


        if (threeShots)
        {
            tempProjectile = (GameObject)Instantiate(shot, shot.transform.position, shot.transform.rotation);
            projectileController = tempProjectile.GetComponent<Carronade_Cannon_Shot>();
            projectileController.verticalVector = CharacterState.player.gravityVector;
            // The side shells aim 2 units to either side of the main target along this object's
            // right axis.
            projectileController.target = target + transform.right * 2;
            projectileController.horizontalSpeed = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().shotSpeed);
            projectileController.verticalSpeed = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().shotVerticalSpeed);
            projectileController.dm = (UpgradeValue<int>)(GetComponent<Carronade_Controller>().shotDamage);

            tempProjectile.SetActive(true);

            tempProjectile = (GameObject)Instantiate(shot, shot.transform.position, shot.transform.rotation);
            projectileController = tempProjectile.GetComponent<Carronade_Cannon_Shot>();
            projectileController.verticalVector = CharacterState.player.gravityVector;
            projectileController.target = target - transform.right * 2;
            projectileController.horizontalSpeed = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().shotSpeed);
            projectileController.verticalSpeed = (UpgradeValue<float>)(GetComponent<Carronade_Controller>().shotVerticalSpeed);
            projectileController.dm = (UpgradeValue<int>)(GetComponent<Carronade_Controller>().shotDamage);
            tempProjectile.SetActive(true);
        }
    }

    public override void SetEndState()
    {
        CharacterState.player.SetState(recoilState);
    }
}
