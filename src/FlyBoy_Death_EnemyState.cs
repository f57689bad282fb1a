/*
 * Plays out an enemy's death. On entry it moves the enemy to a non-attackable layer, stops the
 * listed particle systems and pushes the enemy directly away from the player. Each update then
 * damps that push, darkens and fades the material over timeToDissapear, and destroys the object
 * once timeToDestroy has passed. Its valuation is fixed at -1.
 */
using UnityEngine;

public class FlyBoy_Death_EnemyState : EnemyState
{
	private float timeToDestroy = 4.0f;
	public float timeToDissapear = 2.0f;
	private float amm = 1f;
	public float pushBackSpeed = 1.0f;
	public float pushBackDrag  = 10.0f;
	public float recoverCrossFade = 0.6f;
	public float recoverLenght = 1.0f;
	
	public Color originalColor;
	public bool dying = false;
	
	public Transform hitGroundParticles;
	private float currentPushback;
	
	public ParticleSystem[] particlesToStop;
	
	public override void SetBehaviour ()
	{
		enemy.gameObject.layer = LayerMask.NameToLayer("Non_AttackableEnemies");
		dying = false;
		amm=1f;
		DeActivateBlockers();
		currentPushback = pushBackSpeed;
		// Needs at least one object tagged Player; negating this direction makes the velocity a
		// knockback away from the player.
		moveDir = GameObject.FindGameObjectsWithTag("Player")[0].transform.position - transform.position;
		moveDir.Normalize();
		enemy.RigidBody.velocity = -moveDir * currentPushback * enemy.speedFactor;
		if (particlesToStop != null)
		{
			foreach (ParticleSystem particles in particlesToStop)
			{
				if (particles !=null)
				{
					if (particles.isPlaying)
					{
						particles.Stop();
					}
				}
			}
		}
    }
	
	private void DoDeath()
	{
		Destroy(enemy.gameObject);
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
			// amm falls from 1 to 0 over timeToDissapear, so with the default 2 it is 0.5 at 1
			// second; below zero it is clamped and the collider is switched off.
			amm = 1f - currentTimeInOperation / timeToDissapear;
			if (amm<0)
			{
				amm=0;
				enemy.CapCollider.enabled = false;
			}
			
			if (currentTimeInOperation > timeToDestroy)
			{
				// The dying flag limits the Destroy call to a single call.
				if (!dying)
				{
					dying = true;
					DoDeath();
				}
			}
			enemy.ProjectorSize = Mathf.Lerp(enemy.ProjectorSize,0,1-amm);
		}
		
		if (activeState)
		{
			// Each step removes pushBackDrag·dt of the current speed: with drag 10, dt 0.02 and
			// speedFactor 1, the speed loses 20% per step.
			currentPushback -= currentPushback * pushBackDrag * Time.deltaTime * enemy.speedFactor;
			if (currentPushback < 0)
			{
				currentPushback = 0;
			}
			enemy.RigidBody.velocity = -moveDir * currentPushback * enemy.speedFactor;
		}
	}
	
	public override void UpdateAnimation()
	{
		if (activeState)
		{
			Color newCol = Color.Lerp(Color.white, Color.black, 1-amm);
			newCol.a = amm;
			enemy.SetMaterialColor(newCol);
			enemy.SetMaterialDecompose(amm);
		}
	}
	
	public override void GroundCollision (Collision collision)
	{
	}
	
	public override void GroundCollisionStay (Collision collision)
	{
	}
	
	public override float ValueState ()
	{
		return -1f;
	}
	
	public override void EndBehaviour()
	{
		
	}
}
