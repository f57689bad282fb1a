/*
 * Ground slam state that holds the lifter in place while turning a move direction toward the
 * player within the surface plane. A weapon trail is cloned from a template after half the
 * duration and stops emitting after 90%, or in EndBehaviour. It scores between 0.8 and 3 only when
 * the enemy is on camera, an attack touches the player, and the state is not already active.
 */
using UnityEngine;

public class Lifter_GroundSlam_EnemyState : EnemyState
{
    public GameObject trail;
    private GameObject currentTrail;

    private float rotationSpeed = 100f;

    public override void InitializeBehaviour()
    {
        // The enemy is taken from the parent object, so this state's GameObject must be a child of
        // the character controller.
        enemy = transform.parent.GetComponent<Enemy_CharacterController>();
    }

    public override void SetBehaviour()
    {


        DeActivateBlockers();

        upDir = enemy.gravityVector;

        // Takes the first Player-tagged object; indexing throws if there is none.
        target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
        moveDir = transform.forward;

    }

    public override void UpdateBehaviour()
    {
        if(activeState)
        {


            Vector3 targetDir = target.position - transform.position;
            // Removing the component along currentNormal leaves the direction to the player lying
            // in the surface plane.
            targetDir -= Vector3.Project(targetDir, currentNormal);

            // The turn rate converts rotationSpeed from degrees to radians: 100 / 360 × 2π is
            // about 1.75 rad per second, scaled by speedFactor and the frame time.
            moveDir = Vector3.RotateTowards(moveDir,
                targetDir, rotationSpeed / 360f * 3.1415927f * 2f * enemy.speedFactor * Time.deltaTime, 0f);



            float angle = (0.3f - Vector3.Angle(moveDir, targetDir) / 360f) * 2f;


            if (angle < 0)
                angle = 0;

            // Velocity is zeroed on every tick, so the body stays in place during the slam.
            enemy.RigidBody.velocity = Vector3.zero;

            // While currentTrail exists the first branch is skipped, so only one copy is made;
            // past 90% of the duration its emission is switched off.
            if (currentTimeInOperation > duration * 0.5f && !currentTrail)
            {
                currentTrail = GameObject.Instantiate(trail);
                // The copy takes the template's parent, position and rotation.
                currentTrail.transform.parent = trail.transform.parent;
                currentTrail.transform.position = trail.transform.position;
                currentTrail.transform.rotation = trail.transform.rotation;

                currentTrail.GetComponent<WeaponTrail>().StartTrail();
            } else if(currentTimeInOperation > duration * 0.9f && currentTrail) {

                currentTrail.GetComponent<WeaponTrail>().emit = false;
            }

        }
    }

    public override float ValueState()
    {
        if (enemy && enemy.isInCamera())
        {

            bool nearPlayer = false;

            foreach (var att in attacks)
            {
                nearPlayer |= att.CheckPlayerAtCollision();
            }

            if (nearPlayer && !activeState)
            {
                return Random.Range(0.8f, 3f);
            }

            return 0;
        }
        return 0;
    }



    public override void EndBehaviour()
    {
        ActivateBlockers();
        // Stops emission in case the state ends before the 90% mark.
        if(currentTrail)
            currentTrail.GetComponent<WeaponTrail>().emit = false;
    }

}
