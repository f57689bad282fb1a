/*
 * Base for Boss1_2 attack states. Boss1_2_Enemy.ProcessAI scores each state through ValueState,
 * and the state it picks then runs SetTarget, UpdateDraw and LateUpdateDraw. SetTarget picks a
 * flat target direction inside a cone around the static Boss1_2_Enemy.forwardDir. LateUpdateDraw
 * turns moveDir toward that direction, and UpdateDrawRotation turns the body to match. EndState
 * clears modifiers, particles and attacks before SetNextState.
 */
using UnityEngine;

/// <summary>
/// Boss1 2 superclass for all the attacks
/// </summary>
public class Boss1_2_AttackState : Enemy_AdvancedAttack
{
	public float attackDistanceMin = 5.0f;
	public float attackDistanceMax = 9.0f;
	public bool canBeUsed = true;
	public bool alwaysTargetForwards;
	public bool stopParticles = true;
	
	public override float ValueState ()
	{
		// The state scores a random value only while the target is inside a distance band scaled
		// by the x scale; at scale 2 the defaults give 10 to 18 units. Elsewhere, or when
		// canBeUsed is false, it returns 0, which ProcessAI never picks.
		if(canBeUsed && enemy)
		{
			if (Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position) < attackDistanceMax*enemy.transform.localScale.x)
			{
				if (Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position) > attackDistanceMin*enemy.transform.localScale.x)
					return Random.Range(0,standardValuation);
			}
		}
		return 0;
	}
	
	
	
	protected override void SetTarget ()
	{
		
		target = null;
		
		if (isTracking)
		{
			enemy.EvaluatePathfinding(Time.deltaTime);
			target = Level_Controller.targetPos;
			if(target&&!alwaysTargetForwards)
			{
				Vector3 dir = target.position-transform.position;
				// Removing the vertical part keeps turning in the horizontal plane.
				dir-= Vector3.Project(dir,Vector3.up);
				// Outside the maxAngle cone, targetDir keeps its previous value instead of
				// following the target.
				if (Vector3.Angle (Boss1_2_Enemy.forwardDir,dir)<Boss1_2_Enemy.maxAngle)
				{
					targetDir=dir;
				}
			}
			else
			if(target&& alwaysTargetForwards)
			{
				targetDir = Boss1_2_Enemy.forwardDir;
			}
		}
	}
	
	public virtual void UpdateDraw ()
	{
		if (activeState)
		{
			// animations and animationsSpeeds are read as parallel arrays indexed together.
			for (int i = 0; i< animations.Length;i++)
			{
				enemy.model_animation[animations[i].name].speed = animationsSpeeds[i]*enemy.speedFactor;
			}
			UpdateHealthFeedback ();
			UpdateAnimation ();
		}
	}
	
	public override void LateUpdateDraw ()
	{
		upDir =Vector3.up;
		enemy.model.position = enemy.transform.position;
		
		if (activeState)
		{
			previousRot = enemy.model.rotation;
			if (isTracking)
			{
				// Each frame turns at most targettingRotationSpeed*deltaTime*speedFactor radians.
				// The next two lines flatten the result onto the surface of currentNormal as a
				// unit vector.
				moveDir = Vector3.RotateTowards(moveDir,targetDir, targettingRotationSpeed*Time.deltaTime*enemy.speedFactor,1);
			}
			
			moveDir -=Vector3.Project(moveDir,currentNormal);
			moveDir.Normalize();	
			UpdateDrawRotation ();
		}
	}
	
	public override void EndState ()
	{
		foreach (Enemy_StateInvulnerability_Modifier invulnerability in enemy.GetComponents<Enemy_StateInvulnerability_Modifier>())
		{
			enemy.RemoveModifier(invulnerability);
		}
		
		foreach(Enemy_StateUninterruptibility_Modifier uninterruptibility in enemy.GetComponents<Enemy_StateUninterruptibility_Modifier>())
		{
			enemy.RemoveModifier (uninterruptibility);
		}
		
		if(stopParticles)
		{
			foreach(ParticleSystem particle in particles)
			{
				if (particle)
				{
					particle.Stop();
					if (autoPlaceParticles)
					{
						particle.transform.parent = null;
					}
				}
			}
		}
		foreach (EnemyAttack atak in attacks)
		{
			atak.SetAttackEnd(enemy);
			atak.enabled = false;
		}
		PlayEndSound ();
		EndBehaviour ();
	}
	
	protected virtual void UpdateDrawRotation ()
	{
		Vector3 newDir = moveDir;
		Vector3 newUp = upDir;
		
		// upDir was just reset to world up, so a tilted body eases back upright.
		if (Vector3.Angle(upDir,transform.up)>0&&activeState)
		{
			newUp= Vector3.Slerp(enemy.transform.up,upDir,directionInterpolation*Time.deltaTime);
		}
		
		if (moveDir.magnitude > moveThreshold&&activeState)
		{
			newUp.Normalize();
			newDir.Normalize();
			// OrthoNormalize makes the facing perpendicular to up, so LookRotation gets a
			// consistent basis.
			Vector3.OrthoNormalize(ref newUp,ref newDir);
			enemy.transform.rotation = Quaternion.Lerp(enemy.transform.rotation,Quaternion.LookRotation(newDir,newUp),directionInterpolation*Time.deltaTime);
		}
	}
	
	protected override void UpdateRotation ()
	{
		
	}
	
	public override void UpdateMovement ()
	{
	}
	
	public override void SetNextState ()
	{
		if(nextState == null)
		{
			enemy.SetWalk();
		}
		else
		{
			enemy.SetState(nextState);
		}
	}
}
