/*
 * A cinematic that tells the spawner's room to spawn its enemies, then ends after one frame.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Spawn_Cinematic : Cinematic {

    public EnemySpawner enemySpawner;

    public override IEnumerator PlayCinematic()
    {
        enemySpawner.roomThisSpawnsTo.SpawnEnemies();
        yield return null;
    }
}
