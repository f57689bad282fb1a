/*
 * Death state that holds the enemy still, fires its Bomb_Explosion once after timeToExplosion,
 * then destroys the enemy after timeToDestroy. Ending the state early destroys the enemy at once.
 */
using UnityEngine;

public class NimbleBoy_BombHeadDeath_EnemyState : EnemyState {

	public GameObject explosion;
	private bool hasExploded;
	public float timeToDestroy = 2.0f;
	public float timeToExplosion = 1.7f;

	public override void SetBehaviour ()
	{
		DeActivateBlockers();
		
		currentNormal = enemy.gravityVector;
		hasExploded = false;
		
	}

	private void DoDeath(){
		Destroy(enemy.gameObject);
	}

	public override void UpdateBehaviour ()
	{
		
		if(activeState)
		{	
			enemy.RigidBody.velocity = Vector3.zero;  
			
			// hasExploded is reset in SetBehaviour and allows one blast per activation.
			// Unparenting the explosion first keeps it alive when the enemy object is destroyed.
			// The blast is placed half the surface normal above the enemy.
			if(currentTimeInOperation>timeToExplosion && !hasExploded){
				
				hasExploded = true;
				explosion.transform.parent =null;
				explosion.transform.position = enemy.transform.position + currentNormal/2;
				explosion.transform.localScale = new Vector3(1,1,1);
				explosion.GetComponent<Bomb_Explosion>().Explode();
				
			}
			
			if(currentTimeInOperation > timeToDestroy)
			{
				DoDeath();
			}
			
		}

		
		
	}
	
	public override void UpdateAnimation ()
	{
		
		
	}
	
	public override void GroundCollision (Collision collision)
	{
		
	}
	
	public override void GroundCollisionStay (Collision collision)
	{
		
	}
	
	public override float ValueState ()
	{
		return -1;
	}

	public override void EndBehaviour ()
	{
		ActivateBlockers();
		DoDeath();
	}
	
}
