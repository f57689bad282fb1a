using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hit-box attack for an enemy. Each collision box fires once per use at its activation time.
/// </summary>
public class EnemyAttack : MonoBehaviour
{

	public CombatSystem.Hit_Strength					attack_Strength;
	public CombatSystem.Damage_Type						attack_Type;
	public int											attack_Damage;
	public Vector3[] 									collisionPositions;
	public Vector3[] 									collisionSizes;
	public float[] 										activationPoints;
	protected bool[] 									hasBeenActivated;
	public CollisionBox[] 								collisionBoxes;
	protected Enemy_CharacterController 			enemy;
	public float 										hitShake;
	public bool											shakeOnNoHit;
	public ParticleSystem[]								particles;
	public bool 										damagesEnemies;
	public Enemy_CharacterController[] 					enemiesHit;
	public Vector3[]									enemiesHitPositions;
	public bool											canBeBlocked = true;


	public void AwakeAttack()
	{
		// Positions, sizes and activation points must be parallel arrays of equal length. If they
		// differ, no boxes are created and later calls will fail.
		if (collisionPositions.Length != collisionSizes.Length || activationPoints.Length != collisionSizes.Length)
		{
			Debug.Log("ERROR: Different sizes of locations and sizes given for the collision boxes.");
			return;
		}

		//Fill out the Attack Collision boxes.
		collisionBoxes = new CollisionBox[collisionPositions.Length];
		hasBeenActivated = new bool[collisionPositions.Length];
		for (int i = 0; i < collisionPositions.Length; i ++)
		{
			//Create the box object.
			GameObject box = new GameObject();
			//Set its position/rotation to that of the parent.
			box.transform.position = transform.position;
			box.transform.rotation = transform.rotation;
			//Make it follow its parents movements at all times.
			box.transform.parent = transform;
			//Add the box component.
			collisionBoxes[i] = box.AddComponent<CollisionBox>();
			//Set the appropriate components of the box object.
			collisionBoxes[i].SetBox(collisionPositions[i], collisionSizes[i]);
			//Set the layermask of the collisionBox.
			box.layer = LayerMask.NameToLayer("Enemy_Attacks");
			//Have them initially inactive.
			collisionBoxes[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Call once per attack use. It clears the enemies already hit and re-arms every activation
	/// point.
	/// </summary>
	public void SetAttack(Enemy_CharacterController en)
	{
		enemy = en;
		enemiesHit = new Enemy_CharacterController[0];
		//Put the attacks in their correct locaitons.
		for (int i = 0; i < activationPoints.Length; i ++)
		{
			//Set that this attack has not been activated.
			hasBeenActivated[i] = false;
			//Enabled the associated colliders.
			collisionBoxes[i].gameObject.SetActive(true);
			//Set the checker. (Hackish)
			collisionBoxes[i].SetBox(collisionPositions[i], collisionSizes[i]);
		}
	}

	public void SetAttackEnd(Enemy_CharacterController en)
	{
		//Disable the associated Colliders.
		for (int i = 0; i < activationPoints.Length; i ++)
		{
			//Disable the associated colliders.
			collisionBoxes[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// time is the elapsed attack time. Each box triggers at most once between SetAttack calls,
	/// even if time jumps past several points in one frame.
	/// </summary>
	public virtual void UpdateAttack(float time)
	{
		//Don't do anything if time is before correct time.
		if (time > 0)
		{
			//Go through the activation points, and check if is lower than current time, and hasn't been activated.
			for (int i = 0; i < activationPoints.Length; i ++)
			{
				//Check if that activation point has been active
				if (time >= activationPoints[i] && !hasBeenActivated[i])
				{
					hasBeenActivated[i] = true;
					//Check each of the colliders for collisions.
					if (CheckPlayerAtCollision(i))
					{
						DoDamage(i);
					}
					//Check whether or not this attack also hits enemies.
					if (damagesEnemies && CheckEnemyAtCollision(i))
					{
						DoDamageEnemy(i);
					}
					//Check whether or not to shake regardless of a hit.
					if (shakeOnNoHit)
					{
						// This shakes on every activation when set, even if a hit also happens.
						Level_Controller.ShakeCam(hitShake, transform.position);
					}
					//Shoot out all the attached particles.
					foreach (ParticleSystem par in particles)
					{
						par.Play();
					}
				}
			}
		}
	}

	//Checks the Enemy Collisions.
	public bool CheckEnemyAtCollision(int box)
	{
		//Returns true if it collides with atleast one.
		if (collisionBoxes[box].CollidesWithEnemy())
		{
			return true;
		}
		return false;
	}

	public void CheckMovablesAtCollision(int box)
	{
		//Check for the movable elements.
		Movable_Element[] movables = collisionBoxes[box].GetmovablesInContact();
		if (movables != null)
		{
			foreach (Movable_Element m in movables)
			{
				m.Hit(collisionBoxes[box].transform.position, attack_Damage + enemy.damageBoost, attack_Strength, attack_Type);
			}
		}
	}
	//Checks the Player Collisions.
	public bool CheckPlayerAtCollision()
	{
		//Returns true if it collides with atleast one.
		if (collisionBoxes != null)
		{
			foreach (CollisionBox b in collisionBoxes)
			{
				if (b.CollidesWithPlayer())
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool CheckPlayerAtCollision(int box)
	{
		//Returns true if it collides with atleast one.
		if (collisionBoxes [box].CollidesWithPlayer())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Temporarily scales each box by factor for the test. Scale is reset to one afterwards, even
	/// when a hit returns early.
	/// </summary>
	public bool CheckPlayerAtCollision(float factor)
	{
		//Returns true if it collides with atleast one.
		foreach (CollisionBox b in collisionBoxes)
		{
			//Make the colliders bigger temporarily.
			b.transform.localScale = Vector3.one * factor;
			if (b.CollidesWithPlayer())
			{
				//restore the box.
				b.transform.localScale = Vector3.one;
				return true;
			}
			//restore the box.
			b.transform.localScale = Vector3.one;
		}
		return false;
	}

	//Possible damage methods for subclasses.
	public virtual void DoDamage(int box = 0)
	{
		Player_CharacterController temp = collisionBoxes[box].GetPlayerInContact();
		if (temp)
		{
			HitBlocker blocker = collisionBoxes[box].GetCloserBlockerInContact(collisionBoxes[box].transform.position, temp);
			// If the blocker declines the block, or the attack cannot be blocked, damage falls
			// through to the else branch.
			if (blocker && canBeBlocked && blocker.DoBlock(enemy, attack_Strength))
			{
				//Only do damage if the player is closer to the attack than the blocker.
				if ((collisionBoxes[box].transform.position - temp.transform.position - Vector3.Project(collisionBoxes[box].transform.position - temp.transform.position, temp.transform.up)).magnitude <
				    (collisionBoxes[box].transform.position - blocker.transform.position - Vector3.Project(collisionBoxes[box].transform.position - blocker.transform.position, temp.transform.up)).magnitude)
				{
					int att = enemy.currentState.AttackHit(Level_Controller.player);
					temp.currentState.HitByEnemy(enemy);
                    CombatSystem.DoPlayerDamage(temp, attack_Damage + enemy.damageBoost + att, attack_Strength, attack_Type, collisionBoxes[box].transform.position, true);
				}
			}
			else
			{
				int att = enemy.currentState.AttackHit(Level_Controller.player);
				temp.currentState.HitByEnemy(enemy);
                CombatSystem.DoPlayerDamage(temp, attack_Damage + enemy.damageBoost + att, attack_Strength, attack_Type, collisionBoxes[box].transform.position, true);
			}
		}
	}

	public void DoDamageEnemy(int box)
	{
		//Get potentially hit enemies.
		Collider[] enemies = collisionBoxes[box].GetEnemiesInContact();
		//Track the used blocker.
		HitBlocker block = null;
		//Track the hit enemies.
		List<Collider> tempList = new List<Collider>();
		//Track the blocker found for each hit collider.
		Dictionary<Collider, HitBlocker> targetBlockers = new Dictionary<Collider, HitBlocker>();
		// Starts from the enemies already hit during this attack, so an enemy hit by an earlier
		// box is not hit again.
		List<Enemy_CharacterController> tempList2 = new List<Enemy_CharacterController>(enemiesHit);

		//Check for whether or not to hit the enemy.
		if (enemies != null)
		{
			foreach (Collider e in enemies)
			{
				//Check for duplicate colliders from the attack.
				bool avoid = false;
				foreach (Enemy_CharacterController temp in tempList2)
				{
					// The attacking enemy is only skipped when the list is non-empty, because this
					// check sits inside the loop over that list.
					if (temp == CombatSystem.GetEnemyController(e) || temp == enemy)
					{
						avoid = true;
					}
				}
				if (avoid)
				{
					continue;
				}
				//Check for potential blockers to the enemy, and record it, if it is in the way.
				Ray ray = new Ray(enemy.transform.position + enemy.transform.up, e.bounds.center - enemy.transform.position - enemy.transform.up);

				block = collisionBoxes[box].GetCloserBlockerInContact(enemy.transform.position, CombatSystem.GetEnemyController(e));
				if (block == null)
				{
					tempList.Add(e);
					targetBlockers[e] = null;
					Enemy_CharacterController t = CombatSystem.GetEnemyController(e);
					if (t)
					{
						tempList2.Add(CombatSystem.GetEnemyController(e));
					}
				}
				else
				{
					bool hit = false;
					//Check to see if the hit box hits the blocker along the way.
					float lastHit = 100;
					RaycastHit halReturn;
					if (block.GetComponent<Collider>().Raycast(ray, out halReturn, (e.transform.position - enemy.transform.position - enemy.transform.up).magnitude))
					{
						if (Vector3.Distance(halReturn.point, enemy.transform.position + enemy.transform.up) < lastHit)
						{
							lastHit = Vector3.Distance(halReturn.point, enemy.transform.position + enemy.transform.up);
							hit = true;
						}
					}
					if (!hit)
					{
						tempList.Add(e);
						targetBlockers[e] = block;
						Enemy_CharacterController t = CombatSystem.GetEnemyController(e);
						if (t)
						{
							tempList2.Add(t);
						}
					}
				}
			}
		}
		// The accumulated list is saved so that later boxes of the same attack skip these targets.
		enemiesHit = tempList2.ToArray();

		enemiesHitPositions = new Vector3[enemiesHit.Length];
		for (int i = 0; i < enemiesHit.Length; i ++)
		{
			if (enemiesHit[i] != null)
			{
				enemiesHitPositions[i] = enemiesHit[i].transform.position;
			}
		}

		//Do the actual doing damage segement.
		foreach (Collider e in tempList)
		{
			Enemy_CharacterController enemyTemp = CombatSystem.GetEnemyController(e);
			// Each target uses only the blocker that was found for its own collider.
			HitBlocker targetBlock;
			targetBlockers.TryGetValue(e, out targetBlock);
			if (targetBlock && targetBlock.DoBlock(enemy, attack_Strength) && hitShake > 0)
			{
				//If the block nullifies the attack, then play shake and collision stuff.
				Level_Controller.ShakeCam(hitShake, transform.position);
			}
			else if (enemyTemp)
			{
				//Do damage
				int att = enemy.currentState.AttackHit(enemyTemp);
				// The push direction runs from the player's mid-height to the target's mid-height,
				// not from the attacking enemy.
				Vector3 dashPush = enemyTemp.transform.position + enemyTemp.transform.up * .5f - Level_Controller.player.transform.position - Level_Controller.player.transform.up * .5f;
				// Capturing the alive state before damage lets a kill caused by this hit be
				// counted exactly once.
				bool hadHealthAfter = enemyTemp.IsAlive;
				CombatSystem.DoEnemyDamageWithoutPause(enemyTemp, attack_Damage + enemy.damageBoost + att,
				                         attack_Strength, attack_Type, dashPush, e.transform.position + e.transform.up * .5f - dashPush.normalized/2f);
				
				if (hadHealthAfter && !enemyTemp.IsAlive)
				{
					GameFlow.Unlocks.Unlock_System.IncrementUnlock("ENEMIES_FRIENDLY_KILLED", true);
				}
				
				//Some enemies are going to be incapacitated. It is their job.
				enemyTemp.AttackedBy(enemy.currentState.uniqueName);
				//Check for shaking.
				if (hitShake > 0)
				{
					Level_Controller.ShakeCam(hitShake, e.transform.position + e.transform.up * .5f - dashPush.normalized/2f);
				}
				//Link this to the player's state.
				Level_Controller.player.currentState.AttackAfterHit(enemyTemp);
			}
		}
	}


	public HitBlocker GetBlocker (Collider coll)
	{
		return coll.gameObject.GetComponent<HitBlocker>();
	}
}
