/*
 * Shrinks the enemy position object to a tenth of its saved scale when an enemy is instantiated,
 * regrows it each spawning update in proportion to the spawn timer, and restores the saved scale
 * when spawning ends. Any assigned particles play at the start.
 */
using UnityEngine;




public class Enemy_Teleport_Insertor : Enemy_Insertor_Room {

    Vector3 originalScale;
    public ParticleSystem spawnParticles;

    protected override void InstantiateEnemy() {
        originalScale = enemyPosition.transform.localScale;

        base.InstantiateEnemy ();

        enemyPosition.transform.localScale = Vector3.one * 0.1f;
        if (spawnParticles) {
            spawnParticles.Play ();
        }
    }

    protected override void UpdateSpawningEnemy() {
        base.UpdateSpawningEnemy ();

        Vector3 scale = enemySpawning.transform.localScale;
        if (timeToRelease < 0.01f) {
            Debug.LogWarning ("Time to release " + timeToRelease + " is too low.", gameObject);
            scale = originalScale;
        } else {
            // The ratio is clamped below at 0.1. For example, timer 0.5 and timeToRelease 2 give
            // 0.25 of the original scale.
            scale = originalScale * Mathf.Max (0.1f, timer / timeToRelease);
        }
        enemyPosition.transform.localScale = scale;
    }

    protected override void EndSpawningEnemy() {
        base.EndSpawningEnemy ();

        enemyPosition.transform.localScale = originalScale;
    }



}
