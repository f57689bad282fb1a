/*
 * Plans and spawns a room's enemies. SetUpSpawn runs once: it takes any unset pools from
 * Level_Controller by the room's danger, chooses insertors with the given predicates and fills the
 * ground, air and automatic plans through SelectPoolEnemies. Spawn and SpawnAutomatic then
 * instantiate each planned enemy at its insertor, and they repeat only when respawns is set and
 * the earlier batch is gone. FixedUpdate prunes dead or destroyed enemies from the spawned arrays
 * and, with limitWandering, pulls enemies back toward the spawner.
 */
using QuavoVio.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemySpawner : MonoBehaviour {
	public int dangerLevel;

	[Serializable]
	public class EnemyToSpawn {
		public string enemyName;
		public Enemy_CharacterController.SpawnList enemySpawnList;
		public GameObject enemy;
		public Transform position;
	}

	[Serializable]
	public class EnemySpawn {
		public EnemyToSpawn enemy;
		public Enemy_Insertor_Room insertor;
		public Enemy_CharacterController spawned;
	}

	public bool respawns;
	[HideInInspector]
	public Enemy_CharacterController[] spawned;
	[HideInInspector]
	public Enemy_CharacterController[] spawnedAutomatics;
	public bool hasSpawned;
	[HideInInspector]
	public bool hasSpawnedAutomatic;
	public bool hasSet;
	public int number_groundEnemies;
	public EnemyPool ground_enemies;
	public EnemySpawn[] set_ground_Enemies = new EnemySpawn[0];
	public int number_airEnemies;
	public EnemyPool air_enemies;
	public EnemySpawn[] set_air_Enemies = new EnemySpawn[0];
	public int number_automaticEnemies;
	public EnemyPool automatic_enemies;
	public EnemySpawn[] set_automatic_Enemies = new EnemySpawn[0];
	public Room_Controller roomThisSpawnsTo;
	public float maxSpawnTime;
	public bool killOnDisable;
	public bool limitWandering;
	public float wanderDistance = 10f;

	/// <summary>
	/// The removal loops advance i only when an entry is kept, because Remove shifts the next
	/// element into slot i.
	/// </summary>
	void FixedUpdate() {
		if (AutomaticAlive) {
			int i = 0;
			while (i < spawnedAutomatics.Length) {
				var s = spawnedAutomatics[i];
				if (s == null || s.currentHealth <= 0) {
					var remx = spawnedAutomatics.IndexOf(s);
					spawnedAutomatics = spawnedAutomatics.Remove(remx);
				} else {
					i++;
				}
			}
		}
		if (Alive) {
			int i = 0;
			while (i < spawned.Length) {
				var s = spawned[i];
				if (s == null || s.currentHealth <= 0) {
					var remx = spawned.IndexOf(s);
					spawned = spawned.Remove(remx);
				} else {
					i++;
				}
			}
		}
		// An enemy whose IsUnobstructed is true has its override cleared; otherwise it is sent
		// back to this spawner while the level target is more than wanderDistance from it.
		if (limitWandering) {
			foreach (var s in spawned) {
				if (s != null && s.currentHealth > 0) {
					if (s.IsUnobstructed()) {
						s.externalTarget = null;
					} else {
						if (Vector3.Distance(transform.position, Level_Controller.targetPos.position) > wanderDistance) {
							s.externalTarget = transform;
						}
					}
				}
			}
		}
	}

	public int number_different_groundEnemies = 1;
	public int number_different_airEnemies = 1;
	public int number_different_automaticEnemies = 1;

	/// <summary>
	/// Default selectors pick insertors by their allowsGround, allowsAir and allowsSpecial flags.
	/// </summary>
	public virtual void SetUpSpawn(Room_Controller room) {
		SetUpSpawn(room,
			(i => i.allowsGround),
			(i => i.allowsAir),
			(i => i.allowsSpecial)
		);
	}
	public void SetUpSpawn(Room_Controller room, Predicate<Enemy_Insertor_Room> groundInsertorSelector, Predicate<Enemy_Insertor_Room> airInsertorSelector, Predicate<Enemy_Insertor_Room> specialInsertorSelector) {
		// Guarded by hasSet so the plan is made only once per spawner.
		if (hasSet) {
			return;
		}
		hasSet = true;
		if (!ground_enemies) {
			ground_enemies = Level_Controller._instance.GetGroundEnemyPool(room.GetGivenDanger());
		}
		if (!air_enemies) {
			air_enemies = Level_Controller._instance.GetAirEnemyPool(room.GetGivenDanger());
		}
		if (!automatic_enemies) {
			automatic_enemies = Level_Controller._instance.GetAutomaticEnemyPool(room.GetGivenDanger());
		}

		roomThisSpawnsTo = room;

		if (ground_enemies && number_groundEnemies > 0) {
			var possible = roomThisSpawnsTo.GetInsertors(groundInsertorSelector);
			// Capped by the insertors available so each spawn gets its own: 4 requested with 3
			// ground insertors plans 3.
			var numb = Mathf.Min(number_groundEnemies, possible.Length);
			set_ground_Enemies = SelectPoolEnemies(ground_enemies, possible, numb, number_different_groundEnemies);
		}
		if (air_enemies && number_airEnemies > 0) {
			var possible = roomThisSpawnsTo.GetInsertors(airInsertorSelector);
			var numb = Mathf.Min(number_airEnemies, possible.Length);
			set_air_Enemies = SelectPoolEnemies(air_enemies, possible, numb, number_different_airEnemies);
		}
		if (automatic_enemies && number_automaticEnemies > 0) {
			var possible = roomThisSpawnsTo.GetInsertors(specialInsertorSelector);
			var numb = Mathf.Min(number_automaticEnemies, possible.Length);
			set_automatic_Enemies = SelectPoolEnemies(automatic_enemies, possible, numb, number_different_automaticEnemies);
		}
	}

	/// <summary>
	/// Counts every part planned across all three categories, keyed by part GameObject name, so
	/// unique-part caps span ground, air and automatic enemies; it is also handed to
	/// SelectConfiguration.
	/// </summary>
	Dictionary<string, int> partsCreated = new Dictionary<string, int>();
	private EnemySpawn[] SelectPoolEnemies(EnemyPool pool, Enemy_Insertor_Room[] insertors, int maxEnemies, int different) {
		var spawns = new EnemySpawn[maxEnemies];
		var insertorLeft = insertors.Shuffled();

		EnemyToSpawn etp = null;

		//the number left to spawn
		int leftToSpawn = maxEnemies;
		int differentSpawned = 0;
		int createdDifferent = 0;
		// Group size for the current enemy type; different must be at least 1 because it is a
		// divisor.
		int maxDifferentThis = leftToSpawn / different;

		int createdSpawnLastRound = 0;

		for (int i = 0; i < spawns.Length; i++) {
			// A new type is picked when the group is full or its unique parts are used up. Example
			// with 5 enemies and 2 types: the first pick gets 5/2 = 2, the second (5-2)/1 = 3. If
			// maxEnemies is below different, the size is 0 and every enemy gets a fresh pick.
			if (etp == null || createdSpawnLastRound >= maxDifferentThis || !CanSpawnEnemy(etp)) {
				var pick = pool.Pick();
				etp = new EnemyToSpawn {
					enemyName = pick.uniqueEnemyName,
					enemy = pick.gameObject,
					enemySpawnList = pick.SelectConfiguration(roomThisSpawnsTo.GetGivenDanger(), partsCreated)
				};
				createdSpawnLastRound = 0;
				var diff = Mathf.Max(1, different - createdDifferent);
				maxDifferentThis = (maxEnemies - differentSpawned) / diff;
				createdDifferent++;
			}
			// Parts are counted per planned enemy, so a reused configuration adds its parts again
			// each time.
			AddCreatedParts(etp.enemySpawnList.GetParts(etp.enemy.GetComponent<Enemy_CharacterController>()));
			var spawn = new EnemySpawn {
				enemy = etp,
				insertor = insertorLeft[i]
			};
			// Taking the insertor out of the room keeps later selections from reusing it;
			// SetSpawner is then called on it.
			roomThisSpawnsTo.insertors = roomThisSpawnsTo.insertors.Remove(insertorLeft[i]);
			spawn.insertor.SetSpawner();
			createdSpawnLastRound++;
			differentSpawned++;
			spawns[i] = spawn;
		}
		return spawns;
	}

	/// <summary>
	/// False once any unique part of the configuration has already been planned uniqueInstances
	/// times.
	/// </summary>
	bool CanSpawnEnemy(EnemyToSpawn enemyToSpawn) {
		//this is rather heaviweight, but we can make do
		foreach (var part in enemyToSpawn.enemySpawnList.GetParts(enemyToSpawn.enemy.GetComponent<Enemy_CharacterController>())) {
			if (part.uniquePart && partsCreated.ContainsKey(part.gameObject.name) && partsCreated[part.gameObject.name] >= part.uniqueInstances) {
				return false;
			}
		}
		return true;
	}

	void AddCreatedParts(IEnumerable<EnemyPart> parts) {
		foreach (var part in parts) {
			if (!partsCreated.ContainsKey(part.gameObject.name)) {
				partsCreated.Add(part.gameObject.name, 1);
			} else {
				partsCreated[part.gameObject.name]++;
			}
		}
	}

	/// <summary>
	/// Runs the first time, or again with respawns, only after every earlier automatic enemy has
	/// died; hasSpawnedAutomatic is set only when something is planned.
	/// </summary>
	public virtual void SpawnAutomatic() {
		if (respawns || !hasSpawnedAutomatic) {
			if (!AutomaticAlive) {
				if (set_automatic_Enemies.Length > 0) {
					hasSpawnedAutomatic = true;
					var spaw = new List<Enemy_CharacterController>();
					foreach (var insert in set_automatic_Enemies) {
						var g = (GameObject) Instantiate(insert.enemy.enemy, insert.insertor.transform.position,
								insert.insertor.transform.rotation);
						g.GetComponent<Enemy_CharacterController>().InstantiateEnemy(insert.enemy.enemySpawnList);
						insert.insertor.Spawn(g);
						insert.spawned = g.GetComponent<Enemy_CharacterController>();
						spaw.Add(g.GetComponent<Enemy_CharacterController>());
					}
					spawnedAutomatics = spaw.ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Safe to read before spawning, since hasSpawnedAutomatic becomes true only in the call that
	/// assigns spawnedAutomatics.
	/// </summary>
	protected virtual bool AutomaticAlive {
		get {
			return hasSpawnedAutomatic && spawnedAutomatics.Length > 0;
		}
	}

	public virtual void Spawn() {
		if (respawns || !hasSpawned) {
			if (!Alive) {
				// Set even with nothing planned, so a spawner without respawns tries once.
				hasSpawned = true;
				// Ends as the longest insertor timeToRelease among ground and air spawns;
				// automatic spawns do not count.
				maxSpawnTime = 0;
				var spaw = new List<Enemy_CharacterController>();
				if (set_ground_Enemies.Length > 0) {
					foreach (var insert in set_ground_Enemies) {
						var g = (GameObject) Instantiate(insert.enemy.enemy, insert.insertor.transform.position,
								insert.insertor.transform.rotation);
						g.GetComponent<Enemy_CharacterController>().InstantiateEnemy(insert.enemy.enemySpawnList);
						insert.insertor.Spawn(g);
						spaw.Add(g.GetComponent<Enemy_CharacterController>());
						insert.spawned = g.GetComponent<Enemy_CharacterController>();
						if (insert.insertor.timeToRelease > maxSpawnTime) {
							maxSpawnTime = insert.insertor.timeToRelease;
						}
					}
				}
				if (set_air_Enemies.Length > 0) {
					foreach (var insert in set_air_Enemies) {
						var g = (GameObject) Instantiate(insert.enemy.enemy, insert.insertor.transform.position, insert.insertor.transform.rotation);
						g.GetComponent<Enemy_CharacterController>().InstantiateEnemy(insert.enemy.enemySpawnList);
						insert.insertor.Spawn(g);
						spaw.Add(g.GetComponent<Enemy_CharacterController>());
						insert.spawned = g.GetComponent<Enemy_CharacterController>();
						if (insert.insertor.timeToRelease > maxSpawnTime) {
							maxSpawnTime = insert.insertor.timeToRelease;
						}
					}
				}
				spawned = spaw.ToArray();
			}
		}
	}

	public virtual bool Alive {
		get {
			return hasSpawned && spawned != null && spawned.Length > 0;
		}
	}

	/// <summary>
	/// True once SetUpSpawn planned at least one enemy in any category.
	/// </summary>
	public bool CanSpawn() {
		if (set_automatic_Enemies.Length > 0 || set_air_Enemies.Length > 0 || set_ground_Enemies.Length > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// With killOnDisable, destroys enemies whose parent is this spawner or one of its ancestors,
	/// and clears hasSpawned so Spawn runs again after re-enabling.
	/// </summary>
	void OnDisable() {
		if (killOnDisable) {
			foreach (var sp in spawned) {
				if (sp != null && transform.IsChildOf(sp.transform.parent)) {
					Destroy(sp.gameObject);
				}
			}
			hasSpawned = false;
		}
	}
}
