/*
 * Runs a moving two-blade slash that keeps the player's speed at entry. Both blades extend from
 * duration/5, stay out until 0.9 of duration and then retract, and the trails are spawned and
 * stopped on the same marks. SetBehaviour applies the leg upgrades to speedFactor and damageBoost
 * and EndBehaviour reverts them. After 0.9 of duration, input reopens if the first attack hit
 * anything, and SetEndState goes to run or walk according to the static soft-fail flag.
 */
using UnityEngine;

public class CombatLeg_Ground_HardSlash_State : CharacterState {
	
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
		// The current speed is kept, so a running player slides through the slash along the
		// ground.
		moveSpeed = player.RigidBody.velocity.magnitude;
		speedFactorUSed = GetComponent<CombatLeg_Controller>().speedFactor;
		// EndBehaviour reverts this by dividing and subtracting the stored amounts, so
		// SetBehaviour and EndBehaviour must come in pairs.
		player.speedFactor*=speedFactorUSed;
		usedDamageBoost = GetComponent<CombatLeg_Controller>().damageBoost;
		player.damageBoost+=usedDamageBoost;
	}
	
	public override void UpdateBehaviour(){
		
		if(activeState){
			// moveDir is made perpendicular to the normalized ground normal, so the kept speed
			// follows the slope.
			Vector3.OrthoNormalize(ref player.currentNormal, ref moveDir);
			moveDir.Normalize();

			CheckGround();
			
			// The second term presses the player toward the ground by 0.3, scaled by speedFactor.
			player.RigidBody.velocity = moveSpeed*moveDir*player.speedFactor - player.currentNormal*0.3f*player.speedFactor;

			// With a duration of 1, each trail is cloned once just after 0.2 and stops emitting
			// from 0.9.
			if(currentTimeInOperation > duration/5f && !currentRightTrail){
				currentRightTrail = Instantiate(rightTrail);
				currentRightTrail.transform.parent = rightTrail.transform.parent;
				currentRightTrail.transform.position = rightTrail.transform.position;
				currentRightTrail.transform.rotation = rightTrail.transform.rotation;
				
				currentRightTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if(currentTimeInOperation >= 1.8f*duration/2f && currentRightTrail){
				currentRightTrail.GetComponent<WeaponTrail>().emit = false;
			}

			if(currentTimeInOperation > duration/5f && !currentLeftTrail){
				currentLeftTrail = Instantiate(leftTrail);
				currentLeftTrail.transform.parent = leftTrail.transform.parent;
				currentLeftTrail.transform.position = leftTrail.transform.position;
				currentLeftTrail.transform.rotation = leftTrail.transform.rotation;
				
				currentLeftTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if(currentTimeInOperation >= 1.8f*duration/2f && currentLeftTrail){
				currentLeftTrail.GetComponent<WeaponTrail>().emit = false;
			}

			if(currentTimeInOperation > duration/5f && currentTimeInOperation < 1.8f*duration/2f){
				
				// The offset matches the window start, so with a duration of 1 the blades go from
				// rest at 0.2 to fully out at 0.3.
				float animTime = (currentTimeInOperation - duration/5f)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				rightBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
				rightBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);

				animTime = (currentTimeInOperation - duration/5f)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				leftBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
				leftBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);
			}
			else{

				// Before duration/5 this is negative, so blades are held retracted until the
				// window opens.
				float animTime = (currentTimeInOperation - 1.8f*duration/2f)/bladeRetractSpeed;
				// With a duration of 1, retraction runs from 0.9 to 1.0; later values stay clamped
				// at 1, which leaves the blades at rest.
				if(animTime>1 || animTime<0){
					animTime = 1;
				}
				rightBlade.localEulerAngles = new Vector3(180*(1-animTime), 0, 0);
				rightBlade.localScale = new Vector3(1+(1-animTime), 1+(1-animTime), 1+(1-animTime));

				animTime = (currentTimeInOperation - 1.8f*duration/2f)/bladeRetractSpeed;
				if(animTime>1 || animTime<0){
					animTime = 1;
				}
				leftBlade.localEulerAngles = new Vector3(180*(1-animTime), 0, 0);
				leftBlade.localScale = new Vector3(1+(1-animTime), 1+(1-animTime), 1+(1-animTime));
			}
			
			// Only attacks[0] is checked. Input opens when it has at least one enemy hit, at the
			// same mark where the blades begin retracting.
			if(currentTimeInOperation >= 1.8f*duration/2f && attacks[0].enemiesHit.Length > 0){
				canInput = true;
			}
		}
	}
	
	public override void UpdateAnimation(){

	}
	
	/// <summary>
	/// A steep contact sets the normal to gravityVector and knocks the player down once for each
	/// such contact.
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
	
	/// <summary>
	/// Only the CheckGround call has an effect; the if body is empty.
	/// </summary>
	public override void GroundCollisionExit (Collision collision){
		if(!CheckGround()){
			
		}
	}

	/// <summary>
	/// Stops both trails, resets the blades to rest and reverts the upgrade amounts applied in
	/// SetBehaviour.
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
		// Reads the static copy that CombatLeg_Controller.UpdatePart sets, not the upgrade itself.
		if(CombatLeg_Controller.continueOnFailSoft){
			player.SetRun();
		}
		else{
			player.SetWalk();
		}
	}
}
