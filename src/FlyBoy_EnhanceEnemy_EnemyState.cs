/*
 * Lets one enemy buff a nearby ally. ValueState scans a sphere for the closest other enemy within
 * enhanceRadious and stores it as target. While the state is active, the enemy steers toward that
 * ally at a height offset. Within enhanceRadious it plays particles and adds mod to the ally, and
 * beyond that range it removes mod. The enemy falls back to walking when there is no target or
 * when ground blocks the line to the ally. EndBehaviour stops the particles and removes mod from
 * any remaining target.
 */
using UnityEngine;

public class FlyBoy_EnhanceEnemy_EnemyState : EnemyState
{
	public float speed = 5.0f;
	private float rotationSpeed = 250.0f;
	private float idleThreshold = 0.1f;
	public float targetHeight = 1.5f;
	public float heightChangeSpeed = 8.0f;
	
	public float enhanceRadious = 4f;
	public float enhanceTargetRadious = 6f;
	
	public ParticleSystem enhanceParticles;
	public Enemy_Modifier mod;
	public GameObject modifierParticle;
	
	public LayerMask enemyLayers;
	private	static float downwardsSpeed = 0.6f;
	
	public override void InitializeBehaviour()
	{
		enemy = transform.parent.GetComponent<Enemy_CharacterController>();
	}
	
	public override void SetBehaviour()
	{
		upDir = enemy.gravityVector;
		currentNormal = upDir;
		moveDir = transform.forward;
		enemy.canMove = true;
	}
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
			if(target)
			{
				upDir = enemy.gravityVector;
				upDir.Normalize();
				// Aims one unit up the ally's up axis. The aim vector is flattened onto the plane
				// normal to currentNormal, so turning stays in that plane.
				Vector3 flatTarget = target.transform.position + target.transform.up - transform.position;
				flatTarget = flatTarget - Vector3.Project(flatTarget,currentNormal);;
				
				moveDir = Vector3.RotateTowards(moveDir,flatTarget , rotationSpeed / 360f * Mathf.PI * 2 * enemy.speedFactor * Time.deltaTime, 0.0f);
				moveDir = moveDir - Vector3.Project(moveDir, currentNormal);
				moveDir.Normalize();
				
				// Vertical correction toward targetHeight along gravityVector. It is normalised,
				// so only its direction counts, and heightChangeSpeed·dt sets its weight.
				Vector3 heightMove = Vector3.Project(target.transform.position + enemy.gravityVector * targetHeight - enemy.transform.position,enemy.gravityVector);
				heightMove.Normalize();
				
				moveDir = moveDir + heightMove * heightChangeSpeed * Time.deltaTime;
				
				// Speed drops as the heading diverges from the target: 0° gives 1, 90° gives 0.5
				// and 180° gives 0.
				float angleFactor = (0.5f - Vector3.Angle(moveDir,flatTarget) / 360f) * 2f;
				if (angleFactor < 0)
				{
					angleFactor = 0;
				}
				
				Vector3 localDist = enemy.transform.position - target.position - Vector3.Project(enemy.transform.position - target.position, target.up);
				
				float distanceFactor = 1f;
				distanceFactor = 1f;
				enemy.RigidBody.velocity = moveDir * speed * enemy.speedFactor * angleFactor * distanceFactor;
				
				Vector3 dir = target.transform.position + target.transform.up - transform.position;
				
				if (dir.magnitude < enhanceRadious)
				{
					if (!enhanceParticles.isPlaying)
					{
						// The modifier is added only on the frame the particles start, so it is
						// added once each time the enemy comes into range.
						enhanceParticles.Simulate(0.0005f,true);
						enhanceParticles.Play();
						target.GetComponent<Enemy_CharacterController>().AddModifier(mod);
					}
					else
					{
					mod.timeEllapsed = Time.deltaTime;
					}
				}
				if ((target.transform.position+target.transform.up-transform.position).magnitude > enhanceRadious)
				{
					if (enhanceParticles.isPlaying)
					{
						enhanceParticles.Stop();
					}
					// RemoveModifier is called on every update spent out of range, including
					// updates where the modifier was never added.
					target.GetComponent<Enemy_CharacterController>().RemoveModifier(mod);
				}
				
				// If ground blocks the line to the ally, control passes back to walking.
				if (Physics.Linecast(transform.position,target.transform.position + target.transform.up, (int)EnemyState.groundLayerMask))
				{
					enemy.SetWalk();
				}
			}
			else
			{
				enemy.SetWalk();
			}
		}
	}
	
	public override void UpdateAnimation()
	{
		if (activeState)
		{
		
			if (enemy.RigidBody.velocity.magnitude < idleThreshold)
			{
				if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1f/enemy.speedFactor));
				}
			}
			else
			{
				if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,crossFadeSpeed*(1f/enemy.speedFactor));
				}
			}
		}
	}
	
	public override void EndBehaviour()
	{
		if (enhanceParticles)
		{
			enhanceParticles.Stop();
		}
		if (target)
		{
			target.GetComponent<Enemy_CharacterController>().RemoveModifier(mod);
		}
	}
	
	public override float ValueState ()
	{
		
		Collider[] coll = Physics.OverlapSphere(transform.position, enhanceTargetRadious, (int)enemyLayers);
		Enemy_CharacterController holder = null;
		// Because min starts at enhanceRadious, only allies closer than that are chosen, even
		// though the scan reaches enhanceTargetRadious; each closer hit shrinks min further.
		float min = enhanceRadious;
		
		foreach (Collider c in coll)
		{
			Enemy_CharacterController contr = GetEnemyController(c);
			if (contr)
			{
				if (contr!= enemy)
				{
					Vector3 final = contr.transform.position - transform.position;
					
					if (final.magnitude < min)
					{
						holder = contr;
						min = (contr.transform.position - transform.position).magnitude;
					}
				}
			}
		}
		
		if (holder)
		{
			// Valuation sets target as a side effect, so the state follows the ally that was
			// closest at the last valuation.
			target = holder.transform;
			return 2.0f;
		}
		return 0.0f;
	}
	
	private Enemy_CharacterController GetEnemyController(Collider coll)
	{
		// A collider may belong to the enemy's controller or to a collision box of one of its
		// parts; a part resolves to the enemy that owns it.
		if (coll.gameObject.GetComponent<Enemy_CharacterController>())
			return coll.gameObject.GetComponent<Enemy_CharacterController>();
		if (coll.gameObject.GetComponent<Enemy_CollisionBox>())
			return coll.gameObject.GetComponent<Enemy_CollisionBox>().part.GetComponent<EnemyPart>().enemy;
		return null;
	}
}
