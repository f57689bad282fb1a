/*
 * Boss controller for the worm. Each AI tick it scores states and switches to the best one. It
 * counts finished wipe, ring and up-down attacks until a launch resets them, and it deals contact
 * damage. It also swaps between solid running colliders and detachable broken pieces, which are
 * exposed together with a light while the static canBeHit flag lets the explodable parts take
 * hits. AfterStartSetup must run before the collider switches, because they restore pieces from
 * the transforms it saves.
 */
using UnityEngine;

public class BossWorm_Enemy : Enemy_CharacterController
{
	public Transform tail;

	public Transform spine1;

	public Transform spine2;

	public Transform spine3;

	public Transform spine4;

	public Transform head;

	public Collider[] collidersRunning;

	public GameObject[] collidersBroken;

	/// <summary>
	/// Local position, rotation and parent of each broken piece, by the same index as
	/// collidersBroken, so unparented pieces can be put back.
	/// </summary>
	private Vector3[] brokenCollidersPositions;

	private Vector3[] brokenCollidersRotations;

	private Transform[] brokenCollidersParents;

	[HideInInspector]
	public int counterUpDown;

	[HideInInspector]
	public int counterWipe;

	[HideInInspector]
	public int counterRing;

	public GameObject light;

	public int contactDamageAmmount;

	/// <summary>
	/// Shared across instances; BossWorm_Explodable ignores hits while it is false.
	/// </summary>
	public static bool canBeHit = false;

	public void DoneUpDown()
	{
		this.counterUpDown++;
	}

	public void DoneWipe()
	{
		this.counterWipe++;
	}

	public void DoneRing()
	{
		this.counterRing++;
	}

	/// <summary>
	/// Called when a launch starts, resetting all three attack counters.
	/// </summary>
	public void DoneLaunch()
	{
		this.counterUpDown = 0;
		this.counterWipe = 0;
		this.counterRing = 0;
	}

	public override void AfterStartSetup()
	{
		this.brokenCollidersPositions = new Vector3[this.collidersBroken.Length];
		this.brokenCollidersRotations = new Vector3[this.collidersBroken.Length];
		this.brokenCollidersParents = new Transform[this.collidersBroken.Length];
		for (int i = 0; i < this.collidersBroken.Length; i++)
		{
			this.brokenCollidersPositions[i] = this.collidersBroken[i].transform.localPosition;
			this.brokenCollidersRotations[i] = this.collidersBroken[i].transform.localEulerAngles;
			this.brokenCollidersParents[i] = this.collidersBroken[i].transform.parent;
		}
	}

	protected override void ProcessAI()
	{
		// The attack timer builds up only while walking and while the player is targetable; any
		// other state, or an untargetable player, resets it.
		if (this.currentState.type == EnemyState.StateType.WALK && !Level_Controller.player.untargetable)
		{
			base.attackTimer += Time.deltaTime * this.speedFactor;
		}
		else
		{
			base.attackTimer = 0f;
		}
		EnemyState bestState = this.currentState;
		float bestValue = this.currentState.ValueState();
		float value = bestValue;
		// A move state wins only with a strictly higher score, so ties keep the current state.
		foreach (EnemyState moveState in this.moveStates)
		{
			value = moveState.ValueState();
			if (value > bestValue)
			{
				bestState = moveState;
				bestValue = value;
			}
		}
		float bestMoveValue = bestValue;
		// Attack states count only once the timer passes timeBetweenAttacks, and they must beat
		// the best move score. For example, with the current state at 1, the best move at 3 and an
		// attack at 5, the attack is chosen.
		if (base.attackTimer > this.timeBetweenAttacks)
		{
			foreach (EnemyState attackState in this.attackStates)
			{
				value = attackState.ValueState();
				if (value > bestValue)
				{
					bestState = attackState;
					bestValue = value;
				}
			}
		}
		// A higher value after the attack pass means an attack won, so the timer restarts.
		if (bestValue > bestMoveValue)
		{
			this.attackTimer = 0f;
		}
		if (bestState != this.currentState)
		{
			this.SetState(bestState);
		}
	}

	public void DamagePlayer(Collision coll)
	{
		Vector3 position = Level_Controller.player.transform.position;
		// Without a collision, damage is placed at the player's position; otherwise it goes at the
		// first contact point.
		if (coll != null)
		{
			position = coll.contacts[0].point;
		}
		CombatSystem.DoPlayerDamage(Level_Controller.player, this.contactDamageAmmount, CombatSystem.Hit_Strength.UNBLOCKABLE, CombatSystem.Damage_Type.PHYSICAL, position, true);
	}

	public void DamageEnemy(Collision coll)
	{
		Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(coll.collider);
		bool isAlive = enemyController.IsAlive;
		CombatSystem.DoEnemyDamageWithoutPause(enemyController, this.contactDamageAmmount, CombatSystem.Hit_Strength.UNBLOCKABLE, CombatSystem.Damage_Type.PHYSICAL, (coll.gameObject.transform.position - coll.contacts[0].point).normalized, coll.contacts[0].point);
		// The unlock counter rises only when this hit is what killed the enemy.
		if (isAlive && !enemyController.IsAlive)
		{
			GameFlow.Unlocks.Unlock_System.IncrementUnlock("ENEMIES_FRIENDLY_KILLED", true);
		}
	}

	public void ActivateExternalColliders()
	{
		for (int i = 0; i < this.collidersBroken.Length; i++)
		{
			this.collidersBroken[i].SetActive(false);
			this.collidersBroken[i].transform.parent = this.brokenCollidersParents[i];
			this.collidersBroken[i].transform.localPosition = this.brokenCollidersPositions[i];
			this.collidersBroken[i].transform.localEulerAngles = this.brokenCollidersRotations[i];
		}
		foreach (Collider runningCollider in this.collidersRunning)
		{
			runningCollider.enabled = true;
		}
		BossWorm_Enemy.canBeHit = false;
		this.light.SetActive(false);
	}

	/// <summary>
	/// Unparents the broken pieces into world space so they can be knocked off, and turns on
	/// vulnerability and the light.
	/// </summary>
	public void DeActivateExternalColliders()
	{
		for (int i = 0; i < this.collidersBroken.Length; i++)
		{
			this.collidersBroken[i].SetActive(true);
			this.collidersBroken[i].transform.parent = null;
		}
		foreach (Collider runningCollider in this.collidersRunning)
		{
			runningCollider.enabled = false;
		}
		BossWorm_Enemy.canBeHit = true;
		this.light.SetActive(true);
	}

	/// <summary>
	/// Resets the pieces like ActivateExternalColliders but also disables the running colliders,
	/// leaving no collision at all; the light is left as it is.
	/// </summary>
	public void DeActivateAllColliders()
	{
		for (int i = 0; i < this.collidersBroken.Length; i++)
		{
			this.collidersBroken[i].SetActive(false);
			this.collidersBroken[i].transform.parent = this.brokenCollidersParents[i];
			this.collidersBroken[i].transform.localPosition = this.brokenCollidersPositions[i];
			this.collidersBroken[i].transform.localEulerAngles = this.brokenCollidersRotations[i];
		}
		foreach (Collider runningCollider in this.collidersRunning)
		{
			runningCollider.enabled = false;
		}
		BossWorm_Enemy.canBeHit = false;
	}
}
