/*
 * Drives a charged hammer dash in three phases. While the hard-attack button is held on the
 * ground, the player is pinned in place and charge time builds up. On release the player is
 * launched along moveDir for as long as the charge lasts. The player then eases through a recovery
 * curve before switching to walking or falling. SetAttack resets the counters and fits the five
 * clips to their phase durations. UpdateMovement moves between phases using isCharging,
 * timecharged and timeInCharge, and UpdateAnimation and the collision handlers read the same
 * fields to choose clips, deal damage and deflect or knock down the player.
 */
using UnityEngine;

public class RocketHammer_ChargeAttack_State: BladeOnAStick_StandardAttack_State

{
	#region Constructor
	public RocketHammer_ChargeAttack_State()
	{
		
	}
	#endregion	
	#region Attributes
	/// <summary>
	/// Upper bound on timecharged: charging ends once the charge passes it, and SetAttack also
	/// derives the second charge clip's duration from it.
	/// </summary>
	public UpgradeFloat maxTimeToCharge;
	/// <summary>
	/// Rate at which the launch uses up the stored charge; a larger value gives a shorter dash for
	/// the same charge.
	/// </summary>
	public UpgradeFloat chargeFactor;
	/// <summary>
	/// Stored charge in seconds. Once charging ends it marks where the launch ends and the recovery
	/// starts.
	/// </summary>
	private float timecharged;
	/// <summary>
	/// Time elapsed since the launch; below timecharged means launching, above it means recovering.
	/// </summary>
	private float timeInCharge;
	private bool isCharging;
	public ParticleSystem startParticles;
	/// <summary>
	/// Speed pushing the player along -currentNormal into the ground, while charging and during the
	/// launch.
	/// </summary>
	public float movementDown =2.0f;
	public float minimumCharge =0.5f;
	
	/// <summary>
	/// A contact whose normal is more than this many degrees from -moveDir counts as glancing, and
	/// the dash slides along it instead of being stopped.
	/// </summary>
	private float knockdownAngle = 45.0f;
	
	/// <summary>
	/// Phase durations in seconds; SetAttack sets each clip's speed so that one play of the clip
	/// fills its phase.
	/// </summary>
	public float timeInitialChargeAnimation = 0.25f;
	public float timeSecondChargeAnimation = 0.25f;
	public float timeLaunchAnimation = 0.25f;
	public float timeFlyAnimation = 0.25f;
	public float timeRecoveryAnimation = 0.25f;
	
	#endregion
	
	#region Methods
	public override void SetAttack()
	{
		base.SetAttack();
		// Charge starts at minimumCharge, so releasing at once still gives a launch of 0.5 seconds
		// with the default value before chargeFactor is applied.
		timecharged = minimumCharge;
		timeInCharge = 0;
		isCharging = true;

		// The hold clip fills the rest of the charge window: with maxTimeToCharge 2, wind-up 0.25
		// and minimumCharge 0.5 it lasts 1.25 seconds.
		timeSecondChargeAnimation = maxTimeToCharge - timeInitialChargeAnimation - minimumCharge;
		
		// Speed is clip length over phase duration: a 1-second clip given 0.25 seconds plays at
		// speed 4, times speedFactor.
		player.model_animation[animations[0].name].speed = player.model_animation[animations[0].name].length/timeInitialChargeAnimation*player.speedFactor;
		player.model_animation[animations[1].name].speed = player.model_animation[animations[1].name].length/timeSecondChargeAnimation*player.speedFactor;
		player.model_animation[animations[2].name].speed = player.model_animation[animations[2].name].length/timeLaunchAnimation*player.speedFactor;
		player.model_animation[animations[3].name].speed = player.model_animation[animations[3].name].length/timeFlyAnimation*player.speedFactor;
		player.model_animation[animations[4].name].speed = player.model_animation[animations[4].name].length/timeRecoveryAnimation*player.speedFactor;
		
		// Keeps the same per-clip speeds, scaled by speedFactor, in animationsSpeeds at matching
		// indices.
		animationsSpeeds[0] = player.model_animation[animations[0].name].speed*player.speedFactor;
		animationsSpeeds[1] = player.model_animation[animations[1].name].speed*player.speedFactor;
		animationsSpeeds[2] = player.model_animation[animations[2].name].speed*player.speedFactor;
		animationsSpeeds[3] = player.model_animation[animations[3].name].speed*player.speedFactor;
		animationsSpeeds[4] = player.model_animation[animations[4].name].speed*player.speedFactor;
	}

	public override void UpdateMovement()
	{ 
		// Resets the surface normal each frame; during the launch GroundCollision may replace it
		// with a walkable ground normal.
		player.currentNormal = player.gravityVector;
		if(isCharging)
		{
			// Charging may end on button release, on exceeding the maximum charge or on leaving
			// the ground, but only after the wind-up time has passed, so a quick tap still plays
			// the whole first clip.
			if(!GameInput.IsPressed(InputButton.AttackHard) || timecharged > maxTimeToCharge || !CheckGround())
			{
				if(currentTimeInOperation >= timeInitialChargeAnimation)
				{
					startParticles.Play();
					isCharging = false;
				}
			}
		}
		
		if(isCharging)
		{
			// Charge accrues only after the wind-up, so the wind-up time does not lengthen the
			// dash.
			if(currentTimeInOperation > timeInitialChargeAnimation)
			{
				timecharged += Time.deltaTime*player.speedFactor;	
			}
			// While charging, all motion except the downward push is cancelled.
			player.RigidBody.velocity = Vector3.zero - player.currentNormal*movementDown;
				
		}else
		{
			// Launch phase. With a charge of 1.0 and a chargeFactor of 2, it lasts 0.5 seconds of
			// speed-scaled time.
			if(timeInCharge < timecharged)
			{
				timeInCharge += Time.deltaTime*player.speedFactor*chargeFactor;
				player.RigidBody.velocity = moveDir*movementSpeedHorizontal*player.speedFactor+
					player.currentNormal*movementSpeedVertical*player.speedFactor-player.currentNormal*movementDown;
				// Forces the hitbox on every launch frame so that EnemyCollision can register
				// hits.
				attacks[0].ForceAtttack(0);
			}else
			{			
				// Recovery advances without chargeFactor; (timeInCharge - timecharged) /
				// timeRecoveryAnimation runs from 0 to 1 and is used as the curve input.
				timeInCharge += Time.deltaTime*player.speedFactor;
				// The vertical term is scaled by timecharged * 4, so a charge of 0.5 doubles the
				// curve's lift and a charge of 1.0 quadruples it.
				player.RigidBody.velocity = moveDir*movementCurveHorizontal.Evaluate((timeInCharge-timecharged)/timeRecoveryAnimation)*movementSpeedHorizontal*player.speedFactor
				+player.currentNormal*movementCurveVertical.Evaluate((timeInCharge-timecharged)/timeRecoveryAnimation)*movementSpeedVertical*player.speedFactor*timecharged*4;
				
				// Past 80% of recovery (1 / 1.25), being off the ground switches to falling;
				// otherwise the state ends in walking once recovery is complete.
				if((timeInCharge-timecharged) > timeRecoveryAnimation/1.25 && !CheckGround())
					player.SetFall();
				else if((timeInCharge-timecharged) >= timeRecoveryAnimation)
					player.SetWalk();
			}
		}
		
		CheckGround();
		
		
		// Flattens moveDir onto the current surface plane and renormalises it, including after the
		// collision handlers bend it.
		moveDir -= Vector3.Project(moveDir,player.currentNormal);
		moveDir.Normalize();
		
	}

	public override void UpdateAnimation()
	{
		if(activeState)
		{
			// After the wind-up, while still charging, cross-fades into the hold clip unless it is
			// already playing.
			if(currentTimeInOperation > timeInitialChargeAnimation && isCharging && !player.model_animation.IsPlaying(animations[1].name))
			{
				player.model_animation.CrossFade(animations[1].name,0.1f);
			}else if(!isCharging)
			{
				// The IsPlaying guards limit each branch to the frame its clip starts, so the
				// trail restart and camera shake fire once per phase rather than every frame.
				if(timeInCharge < timeLaunchAnimation && !player.model_animation.IsPlaying(animations[2].name))
				{
					player.model_animation.CrossFade(animations[2].name,0.1f);
					
					AttackTrailParticles[0].Stop();
					AttackTrailParticles[0].Play();
					AttackTrailParticles[0].enableEmission = true;
					
					Level_Controller.ShakeCam(0.2f,transform.position);
				}else if(timeInCharge > timeLaunchAnimation && timeInCharge < timecharged && !player.model_animation.IsPlaying(animations[3].name))
				{
					player.model_animation.Play(animations[3].name);
					AttackTrailParticles[0].Stop();
					AttackTrailParticles[0].Play();
					AttackTrailParticles[0].enableEmission = true;
					
					Level_Controller.ShakeCam(0.2f,transform.position);
				}else if(timeInCharge > timecharged && !player.model_animation.IsPlaying(animations[4].name))
				{
					player.model_animation.CrossFade(animations[4].name,0.1f);
					AttackTrailParticles[0].enableEmission = false;
				}
			}
		}
	}
	
	
	
	public override void EnemyCollision(Collision collision)
	{
		// Hits count only after charging has ended, and only when attack 0 reports an enemy for
		// hitbox 0.
		if(!isCharging && attacks[0].CheckEnemyAtCollision(0))
		{
			attacks[0].DoDamage(0);
		}
	}
		
	#region Unused

	protected override void SetAttacks()
	{

	}
	protected override void ResetAttacks()
	{

	}
	#endregion
	#region Collision
	public override void GroundCollision(Collision collision)
	{
		// Deflection and knockdown apply only during the launch phase.
		if(timeInCharge < timecharged && !isCharging)
		{
		foreach (ContactPoint contact in collision.contacts)
		{
			Vector3 groundNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
			// Glancing contacts bend moveDir along the ground. Head-on contacts re-seat the normal
			// if the slope is within maxSlope, and knock the player down if it is steeper.
			if(Vector3.Angle(contact.normal,-moveDir) > knockdownAngle)
			{
				moveDir = moveDir - Vector3.Project(moveDir,groundNormal);
			}
			else
			{
				if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
				{
					player.currentNormal = groundNormal;
				}
				else
				{
					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;
					player.SetKnockDown();
				}
			}
		}
		}
	}

	public override void GroundCollisionStay(Collision collision)
	{
		if(timeInCharge < timecharged && !isCharging)
		{
		foreach (ContactPoint contact in collision.contacts)
		{
				
			Vector3 groundNormal = GetGroundNormal(contact.point,transform.position+transform.up/2);
			
			if(Vector3.Angle(contact.normal,-moveDir) > knockdownAngle)
			{
				moveDir = moveDir - Vector3.Project(moveDir,groundNormal);
			}
			else
			{
				if(Vector3.Angle(groundNormal,player.gravityVector) <= maxSlope)
				{
					player.currentNormal = groundNormal;
				}
				else
				{
					upDir = player.gravityVector;
					player.currentNormal = player.gravityVector;
					player.SetKnockDown();	
				}
			}
		}
		}
	}
	public override void EndAttack()
	{
		// Turns off trail emission before the base cleanup, whichever phase the attack ends in.
		AttackTrailParticles[0].enableEmission = false;
		base.EndAttack();
	}
	#endregion
	#endregion
}
