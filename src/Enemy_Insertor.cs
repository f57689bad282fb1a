/*
 * Data holder tying a spawn point to its enemy, spawner and timing.
 */
using UnityEngine;

public class Enemy_Insertor : MonoBehaviour {
	public GameObject enemy;
	public EnemySpawner spawner;
	public Enemy_CharacterController.SpawnList enemySpawnList;
	public float moveInOutTime = 3f;
}
