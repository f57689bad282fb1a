/*
 * Builds a vertical stack of space modules, starting with a base, then random continuations and
 * finally a top module, and keeps only the current one active. When the current module reports it
 * is finished, the next module is switched on and slid down into place from 500 units above, or
 * from the tether's highest point for the top module. When the player enters that module, it
 * becomes current and the old one drops away, shrinking as it goes. Populate has to run before
 * Start, because HeightSupervisor reads totalHeight to track the player's progress and to swap
 * skyboxes at equal height steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Terrain.Particles;

namespace GameFlow.Level3
{
	public class SpaceLift : MonoBehaviour
	{
		[SerializeField]
		private SpaceModule_Controller basePrefab;

		[SerializeField]
		private SpaceModule_Controller topPrefab;
		[SerializeField]
		private Tether tetherPrefab;
		private Tether tether;
		private float totalHeight;

		public int ModulesCreated { get { return modules.Count; } }

		private List<SpaceModule_Controller> modules = new List<SpaceModule_Controller>();

		public SpaceModule_Controller Base { get; private set; }
		public SpaceModule_Controller Top { get; private set; }
		private SpaceModule_Controller currentModule;
		public SpaceModule_Controller CurrentModule
		{
			get
			{
				return currentModule;
			}
			// Detaches both handlers from the old module but attaches only ModuleFinished to the
			// new one. OnEntered is attached in StartModuleChange, to the module being brought in.
			private set
			{
				if (currentModule != null)
				{
					currentModule.OnEntered -= OnModuleReached;
					currentModule.ModuleFinished -= StartModuleChange;
				}
				currentModule = value;
				currentModule.ModuleFinished += StartModuleChange;
			}
		}

		/// <summary>
		/// Module after the current one in build order, or null when the current module is last or
		/// absent from the list.
		/// </summary>
		private SpaceModule_Controller NextModule
		{
			get
			{
				SpaceModule_Controller next = null;
				for (int c = 0; c < modules.Count; c++)
				{
					if (CurrentModule == modules[c])
					{
						next = c >= modules.Count - 1 ? null : modules[c + 1];
						break;
					}
				}
				return next;
			}
		}

		/// <summary>
		/// Rooms of all modules, flattened in build order.
		/// </summary>
		public IEnumerable<RadialRoom_Controller> Rooms
		{
			get
			{
				IEnumerable <RadialRoom_Controller> allRooms = modules.SelectMany(module => module.Rooms,
				                                                (module, room) => room);
				return allRooms;
			}
		}

		void Start()
		{
			tether = (Tether)Instantiate(tetherPrefab, transform.position, transform.rotation);
			StartCoroutine(HeightSupervisor());
		}

		public void Populate(int modulesToCreate, int baseDifficulty, int difficultyPerRoom)
		{
			var baseModule = SpaceModule_Controller.BuildModule(basePrefab, baseDifficulty, difficultyPerRoom);
			// Names get a two-digit build index, e.g. "00_" for the base.
			baseModule.name = string.Format("{0:00}_{1}", modules.Count, baseModule.name);
			modules.Add(baseModule);
			Base = baseModule;

			var prevModule = baseModule;
			// The top module is added after this loop, so a full run holds one more module than
			// modulesToCreate: with 4, the stack is the base, three continuations and the top. A
			// null continuation ends the loop early, and the top is attached to whatever was built
			// last.
			while (modules.Count < modulesToCreate)
			{
				var prefab = prevModule.GetRandomContinuation();
				if (prefab == null)
				{
					Debug.LogWarning("Null continuation module");
					break;
				}
				var currentModule = SpawnModule(prefab, prevModule, difficultyPerRoom);
				modules.Add(currentModule);
				prevModule = currentModule;
			}

			var topModule = SpawnModule(topPrefab, prevModule, difficultyPerRoom);
			modules.Add(topModule);
			Top = topModule;
			// Connected corridors of the top module start hidden.
			foreach (var room in Top.Rooms)
			{
				foreach (var radialDoor in room.Doors)
				{
					if (radialDoor.IsConnected)
						radialDoor.corridor.gameObject.SetActive(false);
				}
			}

			Debug.Log("Finished construction of modules");
			// The top module's Y is the height used for progress and skybox steps.
			totalHeight = modules[modules.Count - 1].transform.position.y;
			CurrentModule = Base;

			foreach (var module in modules)
			{
				module.gameObject.SetActive(module == CurrentModule);
			}
		}

		private SpaceModule_Controller SpawnModule(SpaceModule_Controller prefab, SpaceModule_Controller prevModule, int difficultyPerRoom)
		{
			var prevRoom = prevModule.TopRoom;
			// Difficulty continues from the previous top room: its given danger plus its base
			// danger plus one room's step.
			var nextModule = SpaceModule_Controller.BuildModule(prefab, prevRoom.GetGivenDanger() + prevRoom.BaseDanger + difficultyPerRoom, difficultyPerRoom);
			nextModule.name = string.Format("{0:00}_{1}", modules.Count, nextModule.name);
			var connectorDoor = prevModule.ConnectModule(nextModule);
			// Placed on the lift axis, at the height of the door that joins it to the previous
			// module.
			nextModule.transform.position = new Vector3(0, connectorDoor.transform.position.y, 0);

			Debug.Log("Prev module:" + prevModule, prevModule.gameObject);
			Debug.Log("Next module: " + nextModule, nextModule.gameObject);

			return nextModule;
		}

		private void OnModuleReached(SpaceModule_Controller newCurrentModule)
		{
			SpaceModule_Controller prevModule = CurrentModule;
			CurrentModule = newCurrentModule;
			// The first assignment has no module to send away.
			if (prevModule == null)
				return;

			foreach (var bound in bounds)
			{
				bound.transform.position = CurrentModule.transform.position;
			}

			// The old module is sent 500 units down along the lift's own down direction.
			StartCoroutine(TakeModuleAway(prevModule, prevModule.transform.position - transform.up * 500));
		}

		/// <summary>
		/// The argument is not used; the next module is taken from build order.
		/// </summary>
		private void StartModuleChange(SpaceModule_Controller prevModule)
		{
			var nextModule = NextModule;
			if (nextModule == null)
				return;

			var endPos = nextModule.transform.position;
			// Triggers stay off while the module moves, so it cannot report entry before it has
			// arrived.
			nextModule.DeActivateTriggers();
			nextModule.gameObject.SetActive(true);
			nextModule.OnEntered += OnModuleReached;
			if (nextModule != Top)
				nextModule.transform.position += nextModule.transform.up * 500;
			else
			{
				Debug.Log("Loading the last module!");
				tether.Stop();
				// The tether is parented to the top module so it rides along. BringModule releases
				// it on arrival.
				nextModule.transform.position = tether.HighestPosition;
				tether.transform.parent = nextModule.transform;

			}
			StartCoroutine(BringModule(nextModule, endPos));
		}

		private IEnumerator BringModule(SpaceModule_Controller module, Vector3 endPos)
		{
			//Calcular dirección
			var dir = (endPos - module.transform.position).normalized;
			module.BaseRoom.UnloadGeometry();

			while ((module.transform.position - endPos).sqrMagnitude > 0.1)
			{
				var delta = module.transform.position - endPos;
				var dst = delta.magnitude;
				// Speed comes from the curve at the remaining distance, scaled by maxModuleSpeed.
				// The step is capped at that distance, so the module never passes endPos. The loop
				// stops within about 0.32 units (square of 0.1) and then snaps.
				var speed = moduleLockSpeed.Evaluate(dst) * maxModuleSpeed;
				var amt = speed * Time.deltaTime;
				if (amt > dst)
					amt = dst;
				module.transform.position += dir * amt;
				yield return null;
			}
			module.transform.position = endPos;
			Level_Controller.ShakeCam(0.3f, endPos);
			module.ActivateTriggers();
			foreach (var radialDoor in module.BaseRoom.Doors)
			{
				if (radialDoor.IsConnected && radialDoor.connectsTo.room == CurrentModule.TopRoom)
				{
					break;
				}
			}

			module.BaseRoom.LoadGeometry();
			if (tether.transform.parent == module.transform)
			{
				tether.transform.parent = null;
			}
		}

		private IEnumerator TakeModuleAway(SpaceModule_Controller module, Vector3 endPos)
		{
			// Respawn points in the departing module are switched off first.
			var spawns = module.GetComponentsInChildren<Player_AscendingRespawnPoint>();
			foreach (var point in spawns)
				point.enabled = false;

			foreach (var radialDoor in module.TopRoom.Doors)
			{
				if (radialDoor.IsConnected && radialDoor.connectsTo.room == CurrentModule.BaseRoom)
				{
					// The corridor into the new current module is moved under it, so it stays
					// behind when this module leaves.
					radialDoor.corridor.transform.parent = CurrentModule.transform;
					break;
				}
			}

			Level_Controller.ShakeCam(0.3f, CurrentModule.BaseRoom.transform.position);

			var dir = (endPos - module.transform.position).normalized;
			var startPos = module.transform.position;

			var totalDelta = startPos - endPos;
			var totalDistance = totalDelta.magnitude;
			var distanceTravelled = 0f;
			// The first quarter of the trip keeps full scale. The rest scales down linearly from 1
			// to 0. With 500 units, scaling starts at 125, and at 312.5 the ratio is 1 - 187.5 /
			// 375 = 0.5.
			var unscaledDistance = totalDistance*0.25f;
			var scaledDistance = totalDistance - unscaledDistance;
			
			while (distanceTravelled < unscaledDistance)
			{
				// Here the curve is read at the distance already covered, not the distance
				// remaining.
				var speed = moduleLockSpeed.Evaluate(distanceTravelled) * maxModuleSpeed;
				var amt = speed * Time.deltaTime;
				distanceTravelled += amt;
				if (amt > (module.transform.position-endPos).magnitude)
					break;
				module.transform.position += dir * amt;
				yield return null;
			}

			// Geometry and colliders are dropped once the full-scale stretch is over.
			module.TopRoom.UnloadGeometry();
			foreach (var collider in module.GetComponentsInChildren<Collider>())
				collider.enabled = false;

			while (distanceTravelled < totalDistance)
			{
				var ratio = 1 - (distanceTravelled - unscaledDistance)/scaledDistance;
				var speed = moduleLockSpeed.Evaluate(distanceTravelled) * maxModuleSpeed;
				var amt = speed * Time.deltaTime;
				distanceTravelled += amt;
				if (amt > (module.transform.position - endPos).magnitude)
					break;
				module.transform.position += dir*amt;
				module.transform.localScale = new Vector3(ratio, ratio, ratio);
				yield return null;
			}
			module.gameObject.SetActive(false);
		}

		private float ratio;
		public float Ratio { get { return ratio; } private set { ratio = value; } }

		[SerializeField]
		private SkyboxReplacer[] skyboxes;

		/// <summary>
		/// Runs once a second. Skybox 0 is applied at once, and skybox i is applied when the
		/// player's highest Y reaches i / count of totalHeight. With 3 skyboxes and height 900, the
		/// steps are 300 and 600, and at most one step happens per tick. Until a step is reached,
		/// the cloud spawner gets the player's current height ratio, not the highest one. The loop
		/// ends when the highest Y reaches totalHeight.
		/// </summary>
		private IEnumerator HeightSupervisor()
		{
			skyboxes[0].ExecuteReplacement(this);
			var maxHeight = 0f;
			var i = 1;
			Ratio = 0f;
			while (maxHeight < totalHeight)
			{
				maxHeight = Mathf.Max(maxHeight, Level_Controller.player.transform.position.y);
				Ratio = maxHeight/totalHeight;
				if (i < skyboxes.Length)
				{
					if (maxHeight < (i * totalHeight) / skyboxes.Length)
					{
						var heightRatio = Level_Controller.player.transform.position.y/totalHeight;
						cloudSpawner.HeightRatio = heightRatio;
					}
					else
					{
						skyboxes[i].ExecuteReplacement(this);
						i++;
					}
				}
				yield return new WaitForSeconds(1);
			}
		}

		public void DisableElements()
		{
			tether.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}

		[SerializeField]
		private Level_Boundary[] bounds;

		[SerializeField]
		private CloudSpawner cloudSpawner;

		[SerializeField]
		private float maxModuleSpeed = 50f;
		[SerializeField]
		private AnimationCurve moduleLockSpeed;

		[System.Serializable]
		public class SkyboxReplacer
		{
			[SerializeField]
			private Material skybox;
			[SerializeField]
			private GameObject distraction;
			[SerializeField]
			private float changeTime;

			public void ExecuteReplacement(MonoBehaviour caller)
			{
				// The coroutine runs on the caller, so it stops if the caller is disabled or
				// destroyed.
				caller.StartCoroutine(Replace());
			}

			private IEnumerator Replace()
			{
				if (distraction != null)
					Instantiate(distraction);
				// The distraction appears first, and the skybox changes changeTime seconds later.
				yield return new WaitForSeconds(changeTime);
				RenderSettings.skybox = skybox;
			}
		} 
	}
}
