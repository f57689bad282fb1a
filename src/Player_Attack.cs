using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hit-box attack of a player state. Each collision box fires once per use, when the state's
/// progress (a fraction of its duration) reaches the box's activation point, and hurts the enemies,
/// enemy shots and movable elements inside it. An enemy is hit at most once per use, and a blocker
/// of that enemy standing between the player and it stops the hit.
/// </summary>
public class Player_Attack : MonoBehaviour
{
	/// <summary>
	/// Raised by a state's AttackHit while the hit being dealt lands in the enemy's back; cleared
	/// before each hit asks for it.
	/// </summary>
	public static bool isBackstabHit;

	public CombatSystem.Hit_Strength attack_Strength = CombatSystem.Hit_Strength.SOFT;
	public CombatSystem.Damage_Type attack_Type;
	public int attack_Damage = 1;
	public Vector3[] collisionPositions = new Vector3[0];
	public Vector3[] collisionSizes = new Vector3[0];
	public float[] activationPoints = new float[0];
	public float hitShake;
	public ParticleSystem[] particles = new ParticleSystem[0];
	public Enemy_CharacterController[] enemiesHit = new Enemy_CharacterController[0];

	protected CollisionBox[] collisionBoxes = new CollisionBox[0];
	protected bool[] hasBeenActivated = new bool[0];
	protected Player_CharacterController player;
	private List<Enemy_Shot> shotsHit = new List<Enemy_Shot>();
	private List<Movable_Element> movablesHit = new List<Movable_Element>();
	private List<Enemy_CharacterController> enemiesBlocked = new List<Enemy_CharacterController>();

	/// <summary>
	/// Builds one trigger box per position, as children of this object, inactive until SetAttack.
	/// Calling it again (after the arrays changed) replaces the old boxes.
	/// </summary>
	public void AwakeAttack()
	{
		if (collisionPositions.Length != collisionSizes.Length || activationPoints.Length != collisionSizes.Length)
		{
			Debug.Log("ERROR: Different sizes of locations, sizes and activation points given for the collision boxes of " + name);
			return;
		}

		foreach (CollisionBox old in collisionBoxes)
		{
			if (old)
			{
				Destroy(old.gameObject);
			}
		}

		collisionBoxes = new CollisionBox[collisionPositions.Length];
		hasBeenActivated = new bool[collisionPositions.Length];
		for (int i = 0; i < collisionPositions.Length; i++)
		{
			GameObject box = new GameObject(name + "_AttackBox" + i);
			box.transform.position = transform.position;
			box.transform.rotation = transform.rotation;
			box.transform.parent = transform;
			collisionBoxes[i] = box.AddComponent<CollisionBox>();
			collisionBoxes[i].SetBox(collisionPositions[i], collisionSizes[i]);
			box.SetActive(false);
		}
	}

	/// <summary>
	/// Call once per use: forgets the targets already hit, re-arms every activation point and sizes
	/// the boxes from the current arrays (states may have changed them just before).
	/// </summary>
	public void SetAttack(Player_CharacterController p)
	{
		player = p;
		enemiesHit = new Enemy_CharacterController[0];
		shotsHit.Clear();
		movablesHit.Clear();
		enemiesBlocked.Clear();
		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			hasBeenActivated[i] = false;
			collisionBoxes[i].gameObject.SetActive(true);
			collisionBoxes[i].SetBox(collisionPositions[i], collisionSizes[i]);
		}
	}

	public void SetAttackEnd(Player_CharacterController p)
	{
		foreach (CollisionBox box in collisionBoxes)
		{
			box.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// time is the state's progress as a fraction of its duration; each box fires once when it
	/// passes the box's activation point.
	/// </summary>
	public virtual void UpdateAttack(float time)
	{
		if (time <= 0)
		{
			return;
		}
		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			if (time >= activationPoints[i] && !hasBeenActivated[i])
			{
				ForceAtttack(i);
				foreach (ParticleSystem par in particles)
				{
					par.Play();
				}
			}
		}
	}

	/// <summary>
	/// Fires one box now, whatever its activation point. Targets already hit during this use are
	/// left alone, so it may be called every frame.
	/// </summary>
	public void ForceAtttack(int box)
	{
		hasBeenActivated[box] = true;
		if (CheckEnemyAtCollision(box))
		{
			DoDamage(box);
		}
		HitShots(box);
		HitMovables(box);
	}

	public bool CheckEnemyAtCollision(int box)
	{
		return collisionBoxes[box].gameObject.activeInHierarchy && collisionBoxes[box].CollidesWithEnemy();
	}

	public void DoDamage()
	{
		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			DoDamage(i);
		}
	}

	/// <summary>
	/// Hurts every enemy in the box not yet hit during this use. Damage is the attack's plus the
	/// player's boost plus what the current state's AttackHit adds.
	/// </summary>
	public void DoDamage(int box)
	{
		Collider[] colliders = collisionBoxes[box].GetEnemiesInContact();
		if (colliders == null || player == null)
		{
			return;
		}
		List<Enemy_CharacterController> hit = new List<Enemy_CharacterController>(enemiesHit);
		Vector3 chest = player.transform.position + player.transform.up;
		foreach (Collider e in colliders)
		{
			Enemy_CharacterController enemy = CombatSystem.GetEnemyController(e);
			if (!enemy || hit.Contains(enemy) || enemiesBlocked.Contains(enemy))
			{
				continue;
			}
			hit.Add(enemy);

			// A blocker of this enemy only stops the hit when the line from the player's chest to
			// the enemy passes through it; an UNBLOCKABLE hit goes past blockers.
			HitBlocker blocker = collisionBoxes[box].GetCloserBlockerInContact(player.transform.position, enemy);
			if (blocker && attack_Strength < CombatSystem.Hit_Strength.UNBLOCKABLE)
			{
				Ray ray = new Ray(chest, e.bounds.center - chest);
				RaycastHit blockHit;
				Collider blockCollider = blocker.GetComponent<Collider>();
				if (blockCollider && blockCollider.Raycast(ray, out blockHit, (e.bounds.center - chest).magnitude)
					&& blocker.DoBlock(player, attack_Strength))
				{
					// Blocked targets are not struck: they stay out of enemiesHit.
					hit.Remove(enemy);
					enemiesBlocked.Add(enemy);
					player.currentState.AttackBlocked();
					if (hitShake > 0)
					{
						Level_Controller.ShakeCam(hitShake, blocker.transform.position);
					}
					continue;
				}
			}

			isBackstabHit = false;
			int att = player.currentState.AttackHit(enemy);
			Vector3 push = enemy.transform.position + enemy.transform.up * .5f - player.transform.position - player.transform.up * .5f;
			Vector3 position = e.transform.position + e.transform.up * .5f - push.normalized / 2f;
			CombatSystem.DoEnemyDamageWithPause(enemy, attack_Damage + player.damageBoost + att, attack_Strength, attack_Type, push, position);
			player.currentState.AttackAfterHit(enemy);
			if (hitShake > 0)
			{
				Level_Controller.ShakeCam(hitShake, position);
			}
		}
		enemiesHit = hit.ToArray();
	}

	private void HitShots(int box)
	{
		Enemy_Shot[] shots = collisionBoxes[box].GetShotsInContact();
		if (shots == null || player == null)
		{
			return;
		}
		foreach (Enemy_Shot shot in shots)
		{
			if (shotsHit.Contains(shot))
			{
				continue;
			}
			shotsHit.Add(shot);
			int att = player.currentState.AttackHit(shot);
			shot.HitByAttack(collisionBoxes[box].transform.position, attack_Damage + player.damageBoost + att, attack_Strength, attack_Type);
		}
	}

	private void HitMovables(int box)
	{
		Movable_Element[] movables = collisionBoxes[box].GetmovablesInContact();
		if (movables == null || player == null)
		{
			return;
		}
		foreach (Movable_Element m in movables)
		{
			if (!movablesHit.Contains(m))
			{
				movablesHit.Add(m);
				m.Hit(collisionBoxes[box].transform.position, attack_Damage + player.damageBoost, attack_Strength, attack_Type);
			}
		}
	}
}
