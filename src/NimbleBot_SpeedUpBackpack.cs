/*
 * Backpack whose shot plays particles, then gives every other enemy caught in a sphere around the
 * particle system its own copy of the enemyMod prefab, parented to that enemy and added as a
 * modifier, before running the base shot.
 */
using UnityEngine;

public class NimbleBot_SpeedUpBackpack : NimbleBot_BackPack {

	//Variables
	public LayerMask explosionLayers;
	public ParticleSystem explosionParticles;
	public float explosionSize = 2.0f;

	public GameObject enemyMod;

	public override void Shoot(Transform direction, Vector3 position)
	{
		explosionParticles.Play();
		
		Collider[] overlapedTargets = Physics.OverlapSphere(explosionParticles.transform.position, explosionSize, explosionLayers);
		foreach (var overlapedTarget in overlapedTargets)
        {	

            Enemy_CharacterController e = CombatSystem.GetEnemyController(overlapedTarget);
            // The backpack's own enemy is skipped, and nothing is spawned when no prefab is set.
            if (e && e != enemy && enemyMod)
            {
                GameObject instance = Instantiate(enemyMod, e.transform.position,Quaternion.identity) as GameObject;
				instance.transform.parent = e.transform;
				e.AddModifier(instance.GetComponent<Enemy_Modifier>());
            }
        }

		base.Shoot(direction, position);

	}

	public override Enemy_CharacterController GetTargetEnemy()
    {
        // Uses the same sphere as Shoot, but returns the first other enemy found, or null when
        // none is in range.
        Collider[] overlapedTargets = Physics.OverlapSphere(explosionParticles.transform.position, explosionSize, explosionLayers);
        foreach (var overlapedTarget in overlapedTargets)
        {

            Enemy_CharacterController e = CombatSystem.GetEnemyController(overlapedTarget);
            if (e && e!=enemy )
                return e;

        }

        return null;
    }

}
