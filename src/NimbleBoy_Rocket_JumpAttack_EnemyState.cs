/*
 * Runs a leaping dive attack. The enemy follows a scripted arc for arcDuration, then slides from
 * the apex to a jittered target point along a curve over attackTime, and ends in a ground slam or
 * a fall. SetBehaviour announces the attack to Combat_Director, adds a forced knock-down modifier
 * and computes the start, apex and landing points. UpdateBehaviour moves the rigidbody through
 * those points and spawns weapon trails once the dive is under way. ValueState scores the move
 * only when the player sits inside a height and distance window around the apex it would reach.
 * EndBehaviour removes the modifier and stops the trails.
 */
using UnityEngine;

public class NimbleBoy_Rocket_JumpAttack_EnemyState : EnemyState {


	public float arcDuration = 1;
	public float arcMagnitude = 7;
	private float dragMagnitude = 2;
	
	public float attackDistance = 1.25f;
	public float attackHeight = 14;
	public float attackTime = 2;
	public float attackStartTime = 1;
	
	public float fallAnimDuration = 1;
	
	private Vector3 targetPos;
	private Vector3 originalPos;
	private Vector3 middlePos;
	
	public AnimationCurve arcAnimation;
	public AnimationCurve dragAnimation;
	public AnimationCurve attackAnimation;
	
	public Enemy_Modifier knockDown_Forced_Modifier;
	
	private bool attacking = false;
	private bool inAir;
	
	public GameObject LTrail;
	public GameObject RTrail;
	private GameObject currentTrail_L;
	private GameObject currentTrail_R;
	
	public ParticleSystem endParticles;
	
	public NimbleBoy_Rocket_JumpAttack_EnemyState()
	{

	}
	
	public override void InitializeBehaviour()		
	{
		enemy = (Enemy_CharacterController)transform.parent.GetComponent<Enemy_CharacterController>();	
	}
	
	public override void AwakeBehaviour()
	{
	}
	
	public override void SetBehaviour()
	{
		// The announced length is the full arc plus the dive, scaled by speedFactor. Example: (1 +
		// 2) * 1 = 3.
		Combat_Director.AttackBegan((arcDuration + attackTime) * enemy.speedFactor);
		
		DeActivateBlockers();
		
		currentNormal = enemy.gravityVector;
		target = Level_Controller.targetPos;
		// Aims at a point up to 0.25 units from the target, so successive dives land at slightly
		// different spots.
		targetPos = target.position + Random.insideUnitSphere * 0.25f;
		originalPos = enemy.transform.position;
		
		// Horizontal offset to the target, with the part along gravityVector projected out.
		Vector3 direction = Level_Controller.targetPos.position - enemy.transform.position - Vector3.Project(Level_Controller.targetPos.position - enemy.transform.position, enemy.gravityVector);
		
		// If the target is closer than dragMagnitude horizontally, the jittered point is replaced
		// by one dragMagnitude out along that direction, at the enemy's own height. Example: a
		// target 1 unit away gives a landing point 2 units out.
		if(direction.magnitude < dragMagnitude)
		{
			targetPos = enemy.transform.position + direction.normalized * dragMagnitude;
		}
		
		direction.Normalize();
		
		// Apex estimate: dragMagnitude forward and arcMagnitude up from the start. The dive
		// replaces it with the actual position where the arc ends.
		middlePos = enemy.transform.position + dragMagnitude * direction + arcMagnitude * enemy.gravityVector;
		moveDir = direction;
		
		enemy.AddModifier(knockDown_Forced_Modifier);
		
		inAir = true;
		attacking = false;
	}
	
	public override void UpdateBehaviour()
	{
		if(activeState)
		{
			if(currentTimeInOperation < arcDuration)
			{
				// Position is keyed from the start point by the two curves. Velocity is the gap to
				// that point divided by deltaTime, so at speedFactor 1 the body covers the gap in
				// about one frame.
				Vector3 newPos = originalPos + dragMagnitude * moveDir * dragAnimation.Evaluate(currentTimeInOperation / arcDuration) + arcMagnitude * enemy.gravityVector * arcAnimation.Evaluate(currentTimeInOperation / arcDuration);
				enemy.RigidBody.velocity = (newPos - enemy.transform.position) * enemy.speedFactor / Time.deltaTime;
			}
			else
			{
				// On the first dive frame, the apex is re-anchored to where the arc actually ended
				// so the dive starts without a jump.
				if(inAir)
				{
					inAir = false;
					middlePos = enemy.transform.position;
				}
				
				// Dive progress runs from 0 at the end of the arc to 1 after attackTime. Example:
				// arcDuration 1, attackTime 2 and t 2 give 0.5.
				float time = (currentTimeInOperation - arcDuration) / attackTime;
				
				Vector3 targetDirection = targetPos - middlePos;
				targetDirection.Normalize();
				
				float totalDistance = (targetPos - middlePos).magnitude;
				
				
				// MovePosition lets the attack curve set the path directly. A curve value of 1
				// reaches the landing point, and values above 1 carry past it along the same line.
				Vector3 newPos = middlePos + targetDirection * attackAnimation.Evaluate(time) * totalDistance;
				enemy.RigidBody.MovePosition(newPos);
				
				// Once attackStartTime into the dive has passed, the attacking flag switches the
				// animation. Each trail template is cloned once, under the template's parent with
				// its pose.
				if(currentTimeInOperation - arcDuration > attackStartTime)
				{
					attacking = true;
					
					if(!currentTrail_L)
					{
						currentTrail_L = (GameObject)Instantiate(LTrail);
						
						currentTrail_L.transform.parent = LTrail.transform.parent;
						currentTrail_L.transform.position = LTrail.transform.position;
						currentTrail_L.transform.rotation = LTrail.transform.rotation;
						
						currentTrail_L.GetComponent<WeaponTrail>().StartTrail();
						
					}
					
					if(!currentTrail_R)
					{
						currentTrail_R = (GameObject)Instantiate(RTrail);
						currentTrail_R.transform.parent = RTrail.transform.parent;
						currentTrail_R.transform.position = RTrail.transform.position;
						currentTrail_R.transform.rotation = RTrail.transform.rotation;
						currentTrail_R.GetComponent<WeaponTrail>().StartTrail();
					}
				}
				
				// Landing is resolved a small margin past the end of the curve. On the ground, the
				// state plays the slam particles, calls SetHitStun, damages the player if they are
				// at the collider, then calls SetFall. In the air, it only calls SetFall.
				if(time > 1.05f)
				{
					if(CheckGround())
					{
						endParticles.transform.position = enemy.transform.position;
						endParticles.transform.rotation = transform.rotation;
						endParticles.Simulate(0.0005f, true);
						endParticles.Play();
					
						enemy.SetHitStun();
						if(attacks[0].CheckPlayerAtCollision())
						{
							attacks[0].DoDamage();
						}
						enemy.SetFall();
					}
					else
					{
						enemy.SetFall();
					}
				}
			}
		}
	}
	
	public override void UpdateAnimation()
	{
		if(activeState)
		{
			// Each clip's speed fits animationLoops passes into its phase: arcDuration in the air,
			// fallAnimDuration before the attacking flag is set, and attackStartTime after it.
			if(inAir)
			{
				animationsSpeeds[0] = (animationLoops * animations[0].length) / arcDuration;
				enemy.model_animation[animations[0].name].speed = animationsSpeeds[0] * enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}
			else if(!attacking)
			{
				animationsSpeeds[1] = (animationLoops * animations[1].length) / fallAnimDuration;
				enemy.model_animation[animations[1].name].speed = animationsSpeeds[1] * enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}
			else
			{
				animationsSpeeds[2] = (animationLoops * animations[2].length) / attackStartTime;
				enemy.model_animation[animations[2].name].speed = animationsSpeeds[2] * enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[2].name, crossFadeSpeed * (1 / enemy.speedFactor));
				}
			}
		}
	}
	
	
	public override void GroundCollision(Collision collision)
	{
		// Contacts on the first frame are ignored, so ground touched at launch does not end the
		// attack. A walkable contact ends it with particles and SetFall, and a steep one with
		// SetKnockDown; with several contacts, each contact runs its own branch.
		if(currentTimeInOperation > Time.deltaTime)
		{
			Vector3 temporaryNormal = GetGroundNormal(transform.position, transform.position + transform.up / 2);
			
			foreach(ContactPoint contact in collision.contacts)
			{
				if(Vector3.Angle(contact.normal , enemy.gravityVector) <= maxSlope)
				{
					upDir = temporaryNormal;
					currentNormal = temporaryNormal;
					endParticles.Simulate(0.0005f, true);
					endParticles.Play();
					enemy.SetFall();
				}
				else
				{
					upDir = enemy.gravityVector;
					currentNormal = enemy.gravityVector;
				
					enemy.SetKnockDown();
				}
			}	
		}
	}
	
	public override void GroundCollisionStay(Collision collision)
	{
	}
	
	public override float ValueState()
	{
		if(enemy && enemy.isInCamera())
		{
			// Repeats SetBehaviour's apex calculation using the parent's up instead of
			// gravityVector. The player point is then the target position plus one unit along its
			// up.
			Vector3 direction = Level_Controller.targetPos.position - transform.parent.position - Vector3.Project(Level_Controller.targetPos.position - transform.parent.position, transform.parent.up);
			direction.Normalize();
			
			
			Vector3 middlePos = transform.parent.position + dragMagnitude * direction + arcMagnitude * transform.parent.up ;
			
			Vector3 playerPos = Level_Controller.targetPos.position + Level_Controller.targetPos.up;

			
			// checkHeight is the player's offset from the apex across the dive direction, and
			// checkDistance is the horizontal offset.
			Vector3 checkHeight = playerPos - middlePos - Vector3.Project(playerPos - middlePos, direction);
			Vector3 checkDistance = playerPos - middlePos - Vector3.Project(playerPos - middlePos, transform.parent.up);
			
			// Both checks must pass. With the defaults, the player must be within 14 units of the
			// dive line and within 1.25 units horizontally of the apex to score a random value
			// between half and full standardValuation.
			if(checkHeight.magnitude <= attackHeight && checkDistance.magnitude <= attackDistance)
			{
				return Random.Range(standardValuation/2, standardValuation);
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
	
	/// <summary>
	/// Contact damages the player only after the arc, during the dive.
	/// </summary>
	public override void PlayerCollision(Collision collision){
	
		if(currentTimeInOperation > arcDuration && attacks[0].CheckPlayerAtCollision())
		{
			attacks[0].DoDamage();
		}

	}
	
	public override void EndBehaviour()
	{
		enemy.RemoveModifier(knockDown_Forced_Modifier);
		ActivateBlockers();
		
		// Trails only stop emitting and their references are kept, so while a clone still exists,
		// later dives do not create another.
		if(currentTrail_L)
		{
			currentTrail_L.GetComponent<WeaponTrail>().emit = false;
			
		}
		
		if(currentTrail_R)
		{
			currentTrail_R.GetComponent<WeaponTrail>().emit = false;
		}
	}
	
}
