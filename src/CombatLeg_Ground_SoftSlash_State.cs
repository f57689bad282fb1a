/*
 * Runs a two-stroke slash at half the entry speed. The right blade strikes first and the left
 * blade second, and each has its own trail and its own extend and retract timing. It applies and
 * reverts the leg upgrades in the same way as the other leg slash states. It switches to running
 * once duration is reached, and SetEndState picks run or walk according to the static soft-fail
 * flag.
 */
using UnityEngine;

public class CombatLeg_Ground_SoftSlash_State : CharacterState {
	
	float moveSpeed;
	
	public GameObject rightTrail;
	GameObject currentRightTrail;
	
	public GameObject leftTrail;
	GameObject currentLeftTrail;
	
	public Transform leftBlade;
	public Transform rightBlade;
	float bladeRetractSpeed = 0.1f;

	float speedFactorUSed;
	int usedDamageBoost;

	public override void SetBehaviour(){
		// Half the entry speed slows the player but keeps them moving through both strokes.
		moveSpeed = player.RigidBody.velocity.magnitude/2;
		speedFactorUSed = GetComponent<CombatLeg_Controller>().speedFactor;
		// EndBehaviour divides and subtracts the stored amounts, so each SetBehaviour needs one
		// matching EndBehaviour.
		player.speedFactor*=speedFactorUSed;
		usedDamageBoost = GetComponent<CombatLeg_Controller>().damageBoost;
		player.damageBoost+=usedDamageBoost;
	}
	
	public override void UpdateBehaviour(){
		
		if(activeState){
			Vector3.OrthoNormalize(ref player.currentNormal, ref moveDir);
			moveDir.Normalize();

			CheckGround();
			
			player.RigidBody.velocity = moveSpeed*moveDir*player.speedFactor - player.currentNormal*0.3f*player.speedFactor;
			
			// With a duration of 1.2, the right trail starts after 0.24 and stops at 0.48, and the
			// left trail starts after 0.66 and stops at 1.05.
			if(currentTimeInOperation > duration/5f && !currentRightTrail){
				currentRightTrail = Instantiate(rightTrail);
				currentRightTrail.transform.parent = rightTrail.transform.parent;
				currentRightTrail.transform.position = rightTrail.transform.position;
				currentRightTrail.transform.rotation = rightTrail.transform.rotation;
				
				currentRightTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if(currentTimeInOperation >= 0.8f*duration/2f && currentRightTrail){
				currentRightTrail.GetComponent<WeaponTrail>().emit = false;
			}
			
			if(currentTimeInOperation > 1.1*duration/2 && !currentLeftTrail){
				currentLeftTrail = Instantiate(leftTrail);
				currentLeftTrail.transform.parent = leftTrail.transform.parent;
				currentLeftTrail.transform.position = leftTrail.transform.position;
				currentLeftTrail.transform.rotation = leftTrail.transform.rotation;
				
				currentLeftTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if(currentTimeInOperation >= 7f*duration/8f && currentLeftTrail){
				currentLeftTrail.GetComponent<WeaponTrail>().emit = false;
			}
			
			// The right blade extends from duration/6 over 0.1 and retracts from duration/2. With
			// a duration of 1.2, it moves out from 0.2 to 0.3 and back from 0.6 to 0.7.
			if(currentTimeInOperation > duration/6f && currentTimeInOperation < duration/2f){
				
				float animTime = (currentTimeInOperation - duration/6f)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				rightBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
				rightBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);
			}
			else{
				
				// Before duration/6 this is negative, so the blade is held at rest until time
				// reaches duration/6.
				float animTime = (currentTimeInOperation - duration/2f)/bladeRetractSpeed;
				// Past full retraction the value stays at 1, which keeps the blade at rest.
				if(animTime>1){
					animTime = 1;
				}
				if(animTime<0){
					animTime = 1;
				}
				rightBlade.localEulerAngles = new Vector3(180*(1-animTime), 0, 0);
				rightBlade.localScale = new Vector3(1+(1-animTime), 1+(1-animTime), 1+(1-animTime));
			}

			// The left blade extends from 0.6 of duration and retracts from 5/6 of it; with a
			// duration of 1.2, it moves out from 0.72 to 0.82 and back from 1.0 to 1.1. Before 0.6
			// of duration, and exactly at 5/6, neither branch runs and the left blade keeps its
			// last transform.
			if(currentTimeInOperation > (1+ 0.2f)*duration/2 && currentTimeInOperation < duration*5/6){
				
				float animTime = (currentTimeInOperation - (1 + 0.2f)*duration/2)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				if(animTime<0){
					animTime = 0;
				}
				leftBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
				leftBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);
			}
			else if(currentTimeInOperation > duration*5/6){
				
				float animTime = (currentTimeInOperation - duration*5/6)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				leftBlade.localEulerAngles = new Vector3(180*(1-animTime), 0, 0);
				leftBlade.localScale = new Vector3(1+(1-animTime), 1+(1-animTime), 1+(1-animTime));
			}
			
			// Switches to running from inside the update once duration is reached, whatever the
			// soft-fail flag says.
			if(currentTimeInOperation >= duration){
				player.SetRun();
			}
		}
	}
	
	public override void UpdateAnimation(){
		
	}
	
	/// <summary>
	/// A steep contact sets the normal to gravityVector and calls SetKnockDown once for each such
	/// contact.
	/// </summary>
	public override void GroundCollision (Collision collision){
		foreach(ContactPoint contact in collision.contacts){
			
			Vector3 newNormal = GetGroundNormal(contact.point, transform.position+transform.up/2);
			
			if(Vector3.Angle(newNormal, player.gravityVector)<=maxSlope){
				
				player.currentNormal = newNormal;
			}
			else{
				upDir = player.gravityVector;
				player.currentNormal = player.gravityVector;
				player.SetKnockDown();
			}
		}
	}
	
	public override void GroundCollisionStay (Collision collision){
		
		foreach(ContactPoint contact in collision.contacts){
			
			Vector3 newNormal = GetGroundNormal(contact.point, transform.position+transform.up/2);
			
			if(Vector3.Angle(newNormal, player.gravityVector)<=maxSlope){
				
				upDir = player.gravityVector;
				player.currentNormal = newNormal;
			}
			else{
				upDir = player.gravityVector;
				player.currentNormal = player.gravityVector;
			}
		}
	}
	
	public override void GroundCollisionExit (Collision collision){
		// Only the CheckGround call has an effect; the if body is empty.
		if(!CheckGround()){
			
		}
	}
	
	/// <summary>
	/// Stops the trails, resets both blades and reverts the upgrade amounts.
	/// </summary>
	public override void EndBehaviour(){
		if(currentLeftTrail){
			currentLeftTrail.GetComponent<WeaponTrail>().emit = false;
		}
		if(currentRightTrail){
			currentRightTrail.GetComponent<WeaponTrail>().emit = false;
		}
		leftBlade.localEulerAngles = new Vector3(0, 0, 0);
		leftBlade.localScale = new Vector3(1, 1, 1);
		rightBlade.localEulerAngles = new Vector3(0, 0, 0);
		rightBlade.localScale = new Vector3(1, 1, 1);
		player.speedFactor/=speedFactorUSed;
		player.damageBoost-=usedDamageBoost;
	}

	public override void SetEndState ()
	{
		if(CombatLeg_Controller.continueOnFailSoft){
			player.SetRun();
		}
		else{
			player.SetWalk();
		}
	}
}
