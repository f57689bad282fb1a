/*
 * Runs a stationary two-blade slash. The leg blades extend, hold and retract on fixed fractions of
 * duration while two trail effects are spawned and then stopped. SetBehaviour scales the player's
 * speedFactor and damageBoost by the leg upgrades, EndBehaviour undoes exactly those amounts, and
 * SetEndState sends the player to running.
 */
using UnityEngine;

public class CombatLeg_Ground_HardSlashContinue_State : CharacterState {
	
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
		// With zero speed the velocity has no forward part, only the push along -currentNormal.
		moveSpeed = 0;
		// The amounts are stored so EndBehaviour divides and subtracts the same values; each
		// SetBehaviour needs a matching EndBehaviour, or the player's values stay altered.
		speedFactorUSed = GetComponent<CombatLeg_Controller>().speedFactor;
		player.speedFactor*=speedFactorUSed;
		usedDamageBoost = GetComponent<CombatLeg_Controller>().damageBoost;
		player.damageBoost+=usedDamageBoost;
	}
	
	public override void UpdateBehaviour(){
		
		if(activeState){
			// OrthoNormalize normalizes currentNormal and makes moveDir perpendicular to it, so
			// any movement follows the ground surface.
			Vector3.OrthoNormalize(ref player.currentNormal, ref moveDir);
			moveDir.Normalize();

			CheckGround();
			
			player.RigidBody.velocity = moveSpeed*moveDir*player.speedFactor - player.currentNormal*0.3f*player.speedFactor;

			// Each trail is cloned once from its template after duration/5 and given the
			// template's parent, position and rotation. From 0.9 times duration it stops emitting,
			// and the else branch acts only once the clone exists.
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

			if(currentTimeInOperation > duration/5f && currentTimeInOperation < 1.3f*duration/2f){
				
				// The offset counts from duration/6, not from the window start at duration/5. With
				// a duration of 1, the blades start at (0.2 - 0.167)/0.1 = 0.33 of their travel
				// and are fully out by about 0.27.
				float animTime = (currentTimeInOperation - duration/6f)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				rightBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
				rightBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);

				animTime = (currentTimeInOperation - duration/6f)/bladeRetractSpeed;
				if(animTime>1){
					animTime = 1;
				}
				leftBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
				leftBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);
				
			}
			else{

				// Before the window opens this value is negative, so the blades are held at rest
				// until the window starts.
				float animTime = (currentTimeInOperation - 1.3f*duration/2f)/bladeRetractSpeed;
				// With a duration of 1, retraction runs from 0.65 to 0.75; after that animTime
				// stays at 1 and the blades sit at rest.
				if(animTime>1 || animTime<0){
					animTime = 1;
				}
				rightBlade.localEulerAngles = new Vector3(180*(1-animTime), 0, 0);
				rightBlade.localScale = new Vector3(1+(1-animTime), 1+(1-animTime), 1+(1-animTime));


				animTime = (currentTimeInOperation - 1.3f*duration/2f)/bladeRetractSpeed;
				if(animTime>1 || animTime<0){
					animTime = 1;
				}
				leftBlade.localEulerAngles = new Vector3(180*(1-animTime), 0, 0);
				leftBlade.localScale = new Vector3(1+(1-animTime), 1+(1-animTime), 1+(1-animTime));
			}
		}
	}
	
	public override void UpdateAnimation(){

	}
	
	/// <summary>
	/// A contact steeper than maxSlope from gravityVector resets the normal to gravityVector and
	/// knocks the player down; each steep contact in the list calls SetKnockDown.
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
	
	/// <summary>
	/// Uses the same slope test as GroundCollision but without the knock-down; the last contact in
	/// the list decides currentNormal.
	/// </summary>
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
	/// Only the CheckGround call has an effect, because the if body is empty.
	/// </summary>
	public override void GroundCollisionExit (Collision collision){
		if(!CheckGround()){
			
		}
	}

	/// <summary>
	/// Stops the trails emitting without destroying them, returns both blades to rest, then reverts
	/// the upgrade amounts.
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
		player.SetRun();
	}
}
