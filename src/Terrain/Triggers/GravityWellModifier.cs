using System.Collections.Generic;
using UnExt;
using UnityEngine;

namespace Terrain.Triggers
{
	/// <summary>
	/// Slows enemies near the player on start, more strongly the closer they are, and restores
	/// their speed on end or destroy.
	/// </summary>
	public class GravityWellModifier: Player_Modifier
	{
		[SerializeField] private float slowDownFactor = 0.3f;
		[SerializeField] private float wellRadius = 50.0f;
		private Dictionary<Enemy_CharacterController, float> affectedEnemies = new Dictionary<Enemy_CharacterController, float>();

		public override void DoInit(Player_CharacterController player)
		{
			affectedEnemies = new Dictionary<Enemy_CharacterController, float>();
			// The mask is the bitwise NOT of a layer index, not of a layer bit, so the query is
			// not limited to one layer.
			Collider[] hitColliders = Physics.OverlapSphere(player.transform.position, wellRadius, ~LayerMask.NameToLayer("Enemies"));
			foreach (Collider col in hitColliders)
			{
				Enemy_CharacterController enemy = col.gameObject.GetComponent<Enemy_CharacterController>();
				if(enemy != null && !affectedEnemies.ContainsKey(enemy))
				{
					float distanceToPlayer = player.transform.position.distance(enemy.transform.position);
					float relativeDistance = distanceToPlayer / wellRadius;
					// Linear from slowDownFactor at the player to 1 at the radius: 25 units away
					// with radius 50 gives 0.3 + 0.7 × 0.5 = 0.65.
					float speedFactor = slowDownFactor + (1 - slowDownFactor) * relativeDistance;
					enemy.speedFactor *= speedFactor;
					// Stores the factor so it can be divided back out; an enemy hit by two
					// colliders is slowed only once.
					affectedEnemies.Add(enemy, speedFactor);
				}
			}
		}

		public override void DoUpdate(Player_CharacterController player)
		{
			//Caso especial. Si un enemigo muere dentro del radio del quitaselva no se le notifica al modificador porque ningun elemento de la colección está vigilando su posición
			//Así pues, iteramos sobre los enemigos afectados y si ya están muertos quitamos el efecto. Realizamos el proceso en dos fases para no modificar la colección sobre la que estamos iterando
			HashSet<Enemy_CharacterController> dyingEnemies = new HashSet<Enemy_CharacterController>();
			Enemy_CharacterController enemy;
			float slowDown;
			foreach (var currentlyAffected in affectedEnemies)
			{
				// Dead enemies get their speed restored now and leave the set, so UndoEffect does
				// not divide them again.
				if (currentlyAffected.Key.currentHealth <= 0)
				{
					dyingEnemies.Add(currentlyAffected.Key);
				}
			}
			foreach (Enemy_CharacterController dyingEnemy in dyingEnemies)
			{
				enemy = dyingEnemy;
				slowDown = affectedEnemies[enemy];
				enemy.speedFactor /= slowDown;
				affectedEnemies.Remove(enemy);
			}
		}

		public override void DoEnd(Player_CharacterController player)
		{
			UndoEffect();
		}

		private void OnDestroy()
		{
			UndoEffect();
		}

		/// <summary>
		/// Dividing by the stored factor restores speed only if no other code changed speedFactor
		/// in between; a factor of 0, from slowDownFactor 0 at distance 0, would divide by zero.
		/// </summary>
		private void UndoEffect()
		{
			Enemy_CharacterController enemy;
			float slowDown;
			foreach (var keyValuePair in affectedEnemies)
			{
				enemy = keyValuePair.Key;
				slowDown = keyValuePair.Value;
				enemy.speedFactor /= slowDown;
			}
			affectedEnemies.Clear();
		}
	}
}
