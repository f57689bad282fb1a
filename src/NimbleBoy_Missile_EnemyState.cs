/*
 * Makes the enemy hover in place for flyTime, then steer toward the level's target until it comes
 * within minimumDistance. At that point it switches to the enemy's jump-attack state and sets that
 * state's timer to the end of its arc. SetBehaviour turns off movement through canMove and starts
 * in the hover phase. UpdateBehaviour turns directionVector toward a point floorDistance above the
 * target, with rate and speed shaped by curves. EndBehaviour carries the flight direction into
 * moveDir and restores orientation along gravity.
 */
using UnityEngine;

public class NimbleBoy_Missile_EnemyState : EnemyState {

	public float turnRate;
	public float horizontalSpeed;
	
	public AnimationCurve speedCurve;
	public AnimationCurve rotationCurve;
	
	public float flyTime = 0.5f;
	
	private float timeSinceCheck = 0;
	private bool isFlying = true;
	public float minimumDistance = 3;
	private float timeToCheck = 2;
	public float floorDistance = 1;
	public LayerMask groundLayers;
	
	public ParticleSystem flyParticles;
	public ParticleSystem endParticles;
	

	private NimbleBoy_Default_JumpAttack_EnemyState jump;
	public Vector3 directionVector;
	
	public NimbleBoy_Missile_EnemyState()
	{

	}
	
	public override void InitializeBehaviour()		
	{
		// Finds the controller on the parent and the jump-attack state among the enemy's children;
		// the switch in UpdateBehaviour uses that jump state.
		enemy = (Enemy_CharacterController)transform.parent.GetComponent<Enemy_CharacterController>();
		jump = (NimbleBoy_Default_JumpAttack_EnemyState)enemy.GetComponentInChildren<NimbleBoy_Default_JumpAttack_EnemyState>();
	}
	
	public override void SetBehaviour()
	{
		upDir = enemy.gravityVector;
		target = Level_Controller.targetPos;
		moveDir = transform.forward;
		
		enemy.canMove = false;
		// Every entry begins in the hover phase.
		isFlying = false;
		
		timeSinceCheck = 0;
		
		// Flight starts pointing along the gravity up vector, and steering bends it from there.
		directionVector = upDir;
	}
	
	public override void UpdateBehaviour()
	{
		if(activeState)
		{
			if(isFlying)
			{
				target = Level_Controller.targetPos;
				Vector3 directionToTarget = target.position + target.up * floorDistance - transform.position;
				// Both curves are sampled at flight progress (t - flyTime)/(duration - flyTime),
				// which is 0 at takeoff and 1 at duration. Example: flyTime 0.5, duration 2.5 and
				// t 1.5 give 0.5. A max magnitude delta of 1 lets the length change as well, hence
				// the Normalize below.
				Vector3 newDirection = Vector3.RotateTowards(directionVector, directionToTarget, turnRate * Time.deltaTime * rotationCurve.Evaluate((currentTimeInOperation - flyTime) / (duration - flyTime)), 1);
				
				newDirection.Normalize();
				
				directionVector = newDirection;
				
				newDirection = newDirection * horizontalSpeed * speedCurve.Evaluate((currentTimeInOperation - flyTime) / (duration - flyTime));
				enemy.RigidBody.velocity = newDirection;
				upDir = directionVector;
				
				
				// The up vector follows the flight direction, and OrthoNormalize bends
				// -currentNormal into a forward vector perpendicular to it.
				moveDir = -currentNormal;
				
				Vector3.OrthoNormalize(ref upDir, ref moveDir);
				
				// After SetState, the jump state's timer is written to its arcDuration so it
				// starts past its arc, with drag ignored.
				if(directionToTarget.magnitude < minimumDistance)
				{
					endParticles.Play();
					jump.ignoreDrag = true;
					enemy.SetState(jump);
					jump.currentTimeInOperation = jump.arcDuration;
				}
			} 
			else 
			{
				enemy.RigidBody.velocity = new Vector3(0,0,0);
				// The enemy hovers with zero velocity until flyTime has passed, then switches to
				// flying and starts the flight particles.
				if(currentTimeInOperation > flyTime)
				{
					isFlying = true;
					flyParticles.Play();
				}
			}
		}
	}
	
	public override void UpdateAnimation()
	{
		if(activeState)
		{
			if(!isFlying)
			{
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}	
			else if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
			{
				enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / enemy.speedFactor));
			}
		}
	}
	
	public override void GroundCollision(Collision collision)
	{
	}
	
	public override void GroundCollisionStay(Collision collision)
	{
	}
	
	public override void GroundCollisionExit(Collision collision){	
	}
	
	
	public override void EndBehaviour()
	{
		flyParticles.Stop();
		// The final flight direction becomes the facing before up is reset to gravity.
		moveDir = upDir;
		upDir = enemy.gravityVector;
		currentNormal = enemy.gravityVector;
		enemy.RigidBody.velocity = Vector3.zero;
		enemy.canMove = true;
	}
	
	/// <summary>
	/// timeSinceCheck grows only on frames when this is evaluated while on camera, and it resets
	/// only in SetBehaviour. The state therefore scores standardValuation once more than
	/// timeToCheck (2 s) of such evaluation has built up.
	/// </summary>
	public override float ValueState()
	{
		if(enemy && enemy.isInCamera())
		{
			timeSinceCheck += Time.deltaTime;
			if(timeSinceCheck > timeToCheck)
			{
				return standardValuation;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return 0;
		}
	}
}
