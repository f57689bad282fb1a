/*
 * Drives a telegraphed drill charge. For the first chargeDuration seconds the enemy holds still
 * and turns its heading toward a point near the player, with the height of that point capped by
 * minimumAttackHeight along gravity. After that it is launched along the heading at a speed shaped
 * by chargeCurve, and a trail copy starts. A saw collider switches on and off at set fractions of
 * the state's duration. ValueState offers the state only when the enemy is visible, unobstructed
 * and roughly facing a grounded player within the charge's reach.
 */
using UnityEngine;

public class FlyBoy_DrillCharge_EnemyState : EnemyState
{
	public float chargeDuration = 1.0f;
	public float attackAnimDuration = 0.5f;
	public float chargeSpeed = 20f;
	
	private float rotationSpeed = 75.0f;

	private Vector3 targetPos;
	
	public WeaponTrail trail;
	private WeaponTrail currentTrail;
	public AnimationCurve chargeCurve;
	public Vector3 moveVector;
	
	[Range(0,1)]
	public float drillActivation = 0.2f;
	[Range(0,1)]
	public float drillDeactivation = 1f;
	public FlyBoy_SawCollider drill;
	
	public float minimumAttackHeight = 2.0f;
	
	public float targetAngle = 25.0f;
	
	public override void InitializeBehaviour()
	{
		enemy = transform.parent.GetComponent<Enemy_CharacterController>();
	}
	
	public override void SetBehaviour()
	{
		DeActivateBlockers();
		upDir = enemy.gravityVector;
		target = Level_Controller.targetPos;
		moveDir = transform.forward;
		enemy.canMove = false;
		moveVector = moveDir;
		targetPos = target.position;
	}
	
	
	public override void UpdateBehaviour()
	{
		if (activeState)
		{
			if (currentTimeInOperation < chargeDuration)
			{
			// Aims at the player's position lifted by half of its surface normal.
			targetPos = Level_Controller.player.transform.position + Level_Controller.player.currentNormal/2.0f;
			Vector3 height = Vector3.Project(targetPos - enemy.transform.position,enemy.gravityVector);
			if (height.magnitude > minimumAttackHeight)
			{
			// Keeps only minimumAttackHeight of the separation along gravity: with the default 2,
			// a 5-unit height becomes 2.
			targetPos = targetPos - height + height.normalized * minimumAttackHeight;
			}
			// Converts rotationSpeed from degrees to radians per second, so 75 becomes about 1.31,
			// then scales it by speedFactor and the frame time.
			moveVector = Vector3.RotateTowards(moveVector, targetPos - enemy.transform.position , rotationSpeed / 360f * Mathf.PI * 2 * enemy.speedFactor * Time.deltaTime, 0.0f);
			moveDir = Vector3.RotateTowards(moveDir, targetPos - enemy.transform.position, rotationSpeed / 360f * Mathf.PI * 2 * enemy.speedFactor * Time.deltaTime, 0.0f);
			
			
			moveVector.Normalize();
			moveDir.Normalize();
			
			enemy.RigidBody.velocity = Vector3.zero;
			}
			else
			{
				// Time in the launch phase is normalised to 0..1 before chargeCurve is sampled:
				// with duration 2 and chargeDuration 1, half a second into the launch samples 0.5.
				enemy.RigidBody.velocity = moveVector * chargeSpeed * chargeCurve.Evaluate((currentTimeInOperation-chargeDuration)/(duration - chargeDuration));
				if (!currentTrail)
				{
					// The trail copy is made once and reused on later activations, and it takes
					// the template's parent, position and rotation.
					currentTrail = WeaponTrail.Instantiate(trail);
					currentTrail.transform.parent = trail.transform.parent;
					currentTrail.transform.position = trail.transform.position;
					currentTrail.transform.rotation = trail.transform.rotation;
				}
				if (!currentTrail.emit)
				{
					currentTrail.StartTrail();
				}
			}
			
			// Both drill thresholds are fractions of the total duration: with the defaults 0.2 and
			// 1, the saw is on from 20% of the duration onward.
			float currentDurationFactor = currentTimeInOperation/duration;
			if ((drillActivation < currentDurationFactor) && (currentDurationFactor < drillDeactivation))
			{
				if (!drill.SawActive)
				{
					drill.SawActive=true;
				}
			}
			else if ((currentDurationFactor > drillDeactivation) && (drill.SawActive))
			{
				drill.SawActive=false;
			}
		}
	}
	
	public override void UpdateAnimation()
	{
		if (currentTimeInOperation < chargeDuration)
		{
		// The speed is set so that the clip's full length fits into chargeDuration, or into
		// attackAnimDuration in the branch below.
		enemy.model_animation[animations[0].name].speed = enemy.model_animation[animations[0].name].length / chargeDuration * enemy.speedFactor;
		if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
		{
			enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1f/enemy.speedFactor));
		}
		}
		else
		{
		enemy.model_animation[animations[1].name].speed = enemy.model_animation[animations[1].name].length / attackAnimDuration * enemy.speedFactor;
		if (!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
		{
			enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,0.05f*(1f/enemy.speedFactor));
		}
		}
	}
	
	public override void EndBehaviour()
	{
		// Restores the blockers that SetBehaviour turned off, and stops the trail and the saw so
		// neither stays active after the charge.
		ActivateBlockers();
		if(currentTrail)
		{
			currentTrail.emit = false;
		}
		if (drill.SawActive)
		{
			drill.SawActive=false;
		}
	}
	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && enemy.IsUnobstructed())
		{
			bool orientationOk = false;
			Vector3 targetPos = Level_Controller.player.transform.position + Level_Controller.player.transform.up * 0.5f - transform.position;
			if ((Vector3.Angle(targetPos,enemy.transform.forward)<targetAngle)||(Vector3.Angle(targetPos,enemy.transform.forward)>360.0f - targetAngle))
			{
				// Reach check: the target must be closer than 75% of the distance covered at
				// chargeSpeed over the launch phase.
				if (targetPos.magnitude < 0.75 * chargeSpeed * (duration - chargeDuration))
				{
					if (Level_Controller.player.currentState.CheckGround())
					{
					orientationOk = true;
					}
				}
			}
			if (orientationOk && (!activeState))
			{
			// Returns a random value between half of standardValuation and the full value; the
			// state is not offered while it is already active.
			return Random.Range(standardValuation/2.0f,standardValuation);
			}
			return 0;
		}
		else
		return 0;
	}
}
