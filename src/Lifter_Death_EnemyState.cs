/*
 * Death state that deactivates blockers on entry and then waits timeToDeath seconds of operation
 * time. It then removes the rigidbody, disables the controller and positioner, and runs DoDeath on
 * each Enemy_Death_Part under the model. Finally it plays a detached explosion and destroys the
 * enemy object; it scores a fixed -1.
 */
using UnityEngine;

public class Lifter_Death_EnemyState : Lifter_AdvancedAttack
{
    private bool dead = false;
    public ParticleSystem bigExplosion;

    public float timeToDeath = 2.0f;

    public override void AwakeBehaviour()
    {
        // If this state is awakened again after the enemy has already died, the enemy object is
        // destroyed at once.
        if (activeState && dead)
        {
            Destroy(enemy.gameObject);
        }
    }

    public override void SetBehaviour()
    {
        DeActivateBlockers();
    }

    public override void UpdateBehaviour()
    {
        if (activeState && currentTimeInOperation > timeToDeath)
        {
            Destroy(enemy.RigidBody);
            dead = true;
            enemy.enabled = false;
            enemy.GetComponent<Lifter_Positioner>().enabled = false;
            Enemy_Death_Part[] parts = enemy.model.GetComponentsInChildren<Enemy_Death_Part>();
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].DoDeath(enemy.transform.position);
            }
            // Detaching the explosion keeps it alive when the enemy GameObject and all its
            // children are destroyed a few lines later.
            bigExplosion.transform.parent = null;
            bigExplosion.Simulate(0.0005f);
            bigExplosion.Play();

            Destroy(enemy.gameObject);
        }
    }
    public override float ValueState()
    {
        return -1f;
    }

    public override void EndBehaviour()
    {
    }


}
