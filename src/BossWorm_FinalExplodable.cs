/*
 * Last explodable of the worm. It accepts hits only after every listed previous part is gone. Its
 * explosion knocks down a nearby player, rolls one weighted collectible, breaks off attached parts
 * and sends the boss into death. While it blinks before the blast, it holds the boss's current
 * state timer at zero.
 */
using System;
using UnityEngine;

public class BossWorm_FinalExplodable : BossWorm_Explodable
{
	public BossWorm_Enemy boss;

	public GameObject[] previous;

	public override void Hit(Vector3 position, int damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type)
	{
		bool allDestroyed = true;
		// Destroyed Unity objects compare equal to null, so a non-null entry is a part that still
		// exists; an empty list allows hits at once.
		foreach (GameObject previousPart in this.previous)
		{
			if (previousPart != null)
			{
				allDestroyed = false;
			}
		}
		if (allDestroyed)
		{
			base.Hit(position, damage, strength, type);
		}
	}

	protected override void Explode()
	{
		this.explodingBeforeParticles.Stop();
		this.explodingBeforeParticles.transform.parent = null;
		this.destroy = true;
		this.explodingParticles.Play();
		this.explodingParticles.transform.parent = null;
		if (Vector3.Distance(Level_Controller.player.transform.position, base.transform.position) < this.explosionRadious)
		{
			// The knockdown direction points from the player toward the explosion.
			Level_Controller.player.currentState.moveDir = (base.transform.position - Level_Controller.player.transform.position).normalized;
			Level_Controller.player.SetKnockDown();
		}
		int totalWeight = 0;
		foreach (Movable_Element.SpawnableCollectible spawnableCollectible in this.spawnables)
		{
			totalWeight += spawnableCollectible.weight;
		}
		int accumulatedWeight = 0;
		// Weighted loot roll: the total weight is scaled by a random value in [0,1]. For example,
		// with weights 2 and 3, the first entry covers rolls in [0,2) and the second covers
		// [2,5).
		totalWeight = (int)(UnityEngine.Random.value * (float)totalWeight);
		for (int i = 0; i < this.spawnables.Length; i++)
		{
			accumulatedWeight += this.spawnables[i].weight;
			// The inclusive lower bound means a roll that lands exactly on a boundary,
			// including 0, spawns the entry that starts there.
			if (accumulatedWeight > totalWeight && accumulatedWeight - this.spawnables[i].weight <= totalWeight && this.spawnables[i].collectible)
			{
				UnityEngine.Object.Instantiate(this.spawnables[i].collectible, base.transform.position, base.transform.rotation);
			}
		}
		foreach (BossWorm_ExplodablePart part in this.partsToDettach)
		{
			part.Break(base.transform.position);
		}
		this.boss.SetDeath();
	}

	private void FixedUpdate()
	{
		// Once Explode has set destroy, the next FixedUpdate removes the object; the !destroy
		// check below prevents a second explosion in between.
		if (this.destroy)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (this.exploding)
		{
			this.boss.currentState.currentTimeInOperation = 0f;
			this.explodingTimer += Time.deltaTime;
			// The inner sine shrinks from 1 to 0 over the countdown, so t swings between -1 and 1
			// numberBlinks times. Lerp clamps negative t to white.
			float t = Mathf.Sin(6.28318548f * Mathf.Sin(1.57079637f * (1f - this.explodingTimer / this.explodeTime)) * (float)this.numberBlinks);
			base.GetComponent<Renderer>().material.color = Color.Lerp(Color.white, Color.red, t);
			if (this.explodingTimer > this.explodeTime && !this.destroy)
			{
				this.Explode();
			}
		}
	}
}
