/*
 * Splits one room's enemy spawning across several sub-spawners, each limited to the insertors
 * inside its own radius. SetUpSpawn runs once and gives every sub-spawner three filters built from
 * its position and areaActive. SpawnAutomatic forwards to each sub-spawner, and the two alive
 * checks read the sub-spawners' spawn state. In the editor, the gizmo draws each area and
 * colour-codes the insertors inside it.
 */
using System;
using UnExt;
using UnityEngine;

public class Enemy_Spawner_MultiArea : EnemySpawner {
	[Serializable]
	public class AreaSpawner {
		public EnemySpawner spawner;
		/// <summary>
		/// Radius in world units, compared squared against the insertor offset: a value of 5 admits
		/// offsets whose squared distance is under 25.
		/// </summary>
		public float areaActive;
	}
	public AreaSpawner[] spawners;
	
	public override void SetUpSpawn(Room_Controller room) {
		// hasSet turns repeated calls into no-ops, so sub-spawners receive their filters only
		// once.
		if (hasSet)
			return;
		hasSet = true;
		
		foreach (AreaSpawner s in spawners) {
			// Each filter keeps an insertor only if it allows the matching enemy kind and lies
			// strictly inside this area.
			Predicate<Enemy_Insertor_Room> predicateGround = i => 
				i.allowsGround && (i.transform.position - s.spawner.transform.position).sqrDistance() < s.areaActive * s.areaActive;
			Predicate<Enemy_Insertor_Room> predicateAir = i => 
				i.allowsAir && (i.transform.position - s.spawner.transform.position).sqrDistance() < s.areaActive * s.areaActive;
			Predicate<Enemy_Insertor_Room> predicateSpecial = i => 
				i.allowsSpecial && (i.transform.position - s.spawner.transform.position).sqrDistance() < s.areaActive * s.areaActive;
			
			s.spawner.SetUpSpawn(room, predicateGround, predicateAir, predicateSpecial);
		}
	}
	
	public override void SpawnAutomatic() {
		foreach (AreaSpawner s in spawners) {
			s.spawner.SpawnAutomatic();
		}
	}
	
	protected override bool AutomaticAlive { 
		get {
			// The result becomes true as soon as any single sub-spawner has spawned automatically
			// with a non-empty spawnedAutomatics array.
			bool allHaveSpawnedInAutomatic = false;
			foreach (AreaSpawner s in spawners) {
				if (s.spawner.hasSpawnedAutomatic && s.spawner.spawnedAutomatics.Length > 0) {
					allHaveSpawnedInAutomatic = true;
				}
			}
			return allHaveSpawnedInAutomatic;
		}
	}
	
	public override bool Alive { 
		get {
			// True when any one sub-spawner has spawned and holds a non-null, non-empty spawned
			// array.
			bool allHaveSpawned = false;
			foreach (AreaSpawner s in spawners) {
				if (s.spawner.hasSpawned && s.spawner.spawned != null && s.spawner.spawned.Length > 0) {
					allHaveSpawned = true;
				}
			}
			return allHaveSpawned;
		}
	}
	
	public override void Spawn() {}
	
	private void OnDrawGizmosSelected() {
		Color originalColor = Gizmos.color;
		for (int i = 0; i < spawners.Length; i++) {
			EnemySpawner spawner = spawners[i].spawner;
			float radius 		 = spawners[i].areaActive;
			Enemy_Insertor_Room[] insertors = FindObjectsOfType<Enemy_Insertor_Room>();

			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(spawner.transform.position, radius);
			
			foreach (Enemy_Insertor_Room insertor in insertors) {
				// Colours add up from black, so an insertor allowing ground and air is drawn
				// yellow and one allowing all three kinds is white; insertors outside the radius
				// are not drawn.
				Color c = Color.black;
				if ((insertor.transform.position - spawner.transform.position).sqrDistance() < radius * radius) {
					if (insertor.allowsGround)
						c += Color.red;
					if (insertor.allowsAir)
						c += Color.green;
					if (insertor.allowsSpecial)
						c += Color.blue;
					Gizmos.color = c;
					Gizmos.DrawWireSphere(insertor.transform.position, 1);
				}
			}
		}
		Gizmos.color = originalColor;
	}
}
