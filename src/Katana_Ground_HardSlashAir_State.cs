/*
 * Runs a grounded katana slash that can launch the player and hit enemies into the air. Entry only
 * resets flags and applies the Katana_Controller boosts. Every active update rebuilds velocity
 * from zero, re-targets the nearest enemy ahead of moveDir, and drives the slide. After the first
 * attack's activation point, a progress value f goes from 0 to 1. The AttackHard button is checked
 * once when f first turns positive. That single check decides both whether the player thrusts
 * along gravityVector and whether interruptible enemies already hit get an air-throw modifier. The
 * trail timers and the boost removal on exit match the other katana states.
 */
using UnityEngine;

public class Katana_Ground_HardSlashAir_State : CharacterState
{
	//hard slash air.
	public float slashSpeed = 10f;
	public float slashMoveSpeedGround = 2f;
	public AnimationCurve slashCurve;
	public float heightToThrow = 4f;
	public bool doesAir = true;


	/// <summary>
	/// A candidate must be within 5 units and strictly less than 90 degrees off the current
	/// moveDir.
	/// </summary>
	private float targetDistance = 5f;
	private float targetAngle = 90f;
	private float maximumRotation = 3f;
	private Enemy_CharacterController target;
	/// <summary>
	/// heightChecked and jumpChecked each allow a one-time decision per entry; jumping records
	/// whether the thrust runs.
	/// </summary>
	private bool heightChecked = false;
	private bool jumpChecked = false;
	private bool jumping = false;


	public GameObject trail;
	GameObject currentTrail;

	/// <summary>
	/// Boost values applied on entry, kept for the exact reversal in EndBehaviour.
	/// </summary>
	float sp;
	int dm;
	bool hasSpawnedTrail;
	
	/// <summary>
	/// Sets the behaviour.
	/// </summary>
	public override void SetBehaviour ()
	{
		target = null;
		heightChecked = false;
		jumpChecked = false;
		jumping = false;
		
		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		CharacterState.player.damageBoost += dm;
		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		CharacterState.player.speedFactor *= sp;

		hasSpawnedTrail = false;
	}
	
	/// <summary>
	/// Updates the behaviour.
	/// </summary>
	public override void UpdateBehaviour ()
	{
		if (activeState) {

			// Velocity starts from zero every update, so the additions below never build up across
			// frames.
			CharacterState.player.RigidBody.velocity = Vector3.zero;
			Collider[] closeEnemies = Physics.OverlapSphere (CharacterState.player.transform.position, targetDistance, (int)CharacterState.player.enemy_LayerMask);
			
			target = null;
			float newAngle = targetAngle;
			foreach (Collider other in closeEnemies) {
				// Targets are measured against moveDir, not stick input, so the slash only homes
				// toward enemies roughly ahead.
				float angle = Vector3.Angle(other.transform.position - transform.position, moveDir);
				
				if(angle < newAngle && other.gameObject.GetComponent<Enemy_CharacterController>()){
					newAngle = angle;
					target = other.gameObject.GetComponent<Enemy_CharacterController>();
				}
			}

			if (target != null) {
				moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
			}
			// The part along currentNormal is removed whether or not a target was found.
			moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
			moveDir.Normalize();

			// Forward slide until two thirds of the duration, e.g. 2 units per second at
			// speedFactor 1.
			if(currentTimeInOperation > 2f*((float)duration/3f)){
				CharacterState.player.RigidBody.velocity = Vector3.zero;
			}
			else{
				CharacterState.player.RigidBody.velocity += moveDir * slashMoveSpeedGround * CharacterState.player.speedFactor;
			}

			
			float f = 0f;
			// f is normalized progress after the activation point a: with a 0.4 and elapsed
			// fraction 0.7, f = 0.3/0.6 = 0.5.
			if(currentTimeInOperation/(float)duration > attacks[0].activationPoints[0]) {
				f = (currentTimeInOperation/(float)duration - attacks[0].activationPoints[0])/
					(1f - attacks[0].activationPoints[0]);
			}
				
			moveDir.Normalize();
			// Before the activation point all motion is cancelled, including the slide above.
			if(f <= 0f) {
				CharacterState.player.RigidBody.velocity = Vector3.zero;
			}
			else if(GameInput.IsPressed(new InputButton[1]{InputButton.AttackHard}) && !jumpChecked && doesAir){ 
				// On the first frame with f above 0, holding AttackHard with doesAir enables the
				// thrust. This frame only decides and adds no velocity.
				jumpChecked = true;
				jumping = true;
			}
			else if(!jumpChecked){
				// Without the button that first frame, jumping stays false for the rest of the
				// state.
				jumpChecked = true;
				jumping = false;
			}
			else if(jumpChecked && jumping){
				// Thrust along gravityVector fades as slashCurve rises. At f 0.5 with a curve
				// value of 0.25, speedFactor 1 and slashSpeed 10, the added speed is 7.5.
				CharacterState.player.RigidBody.velocity += CharacterState.player.gravityVector * (1f - slashCurve.Evaluate(f)) * CharacterState.player.speedFactor * slashSpeed;
			}
			
			// Set even when the button is not held, so there is one chance per entry to launch
			// enemies.
			if(!heightChecked && f > 0f && doesAir){
				heightChecked = true;
				if(GameInput.IsPressed(new InputButton[1]{InputButton.AttackHard})){
					foreach(Enemy_CharacterController ecc in attacks[0].enemiesHit){
						// Only interruptible enemies already hit are launched. Their modifier
						// lasts the rest of the state, (1 - a) * duration, e.g. 0.6 for a 0.4 and
						// duration 1, and uses the same curve and speed as the player's thrust.
						if(ecc.interruptible){
							if(ecc.GetComponent<Enemy_AirThrow_Modifier>()){
								ecc.GetComponent<Enemy_AirThrow_Modifier>().Set((1f - attacks[0].activationPoints[0]) * duration, slashCurve, slashSpeed);
								ecc.GetComponent<Enemy_AirThrow_Modifier>().InitializeModifier(ecc);
							}
							else{
								ecc.gameObject.AddComponent<Enemy_AirThrow_Modifier>();
								ecc.GetComponent<Enemy_AirThrow_Modifier>().Set((1f - attacks[0].activationPoints[0]) * duration, slashCurve, slashSpeed);
								ecc.AddModifier(ecc.GetComponent<Enemy_AirThrow_Modifier>());
							}
						}
					}
				}
			}
				
			// Trail spawns once after 37.5 percent of the duration.
			if(currentTimeInOperation > ((float)duration/4)*1.5f && !currentTrail && hasSpawnedTrail == false){
				hasSpawnedTrail = true;
				currentTrail = (GameObject)GameObject.Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if (currentTimeInOperation > ((float)duration/5)*3.5f && currentTrail){
				// Emission stops after 70 percent of the duration.
				currentTrail.GetComponent<WeaponTrail>().emit = false;
			}
			
		}
	}
	
	/// <summary>
	/// Updates the animation.
	/// </summary>
	public override void UpdateAnimation ()
	{
	}
	
	/// <summary>
	/// Check colliders.
	/// </summary>
	/// <param name="collision">Collision.</param>
	public override void GroundCollision (Collision collision)
	{
	}
	
	/// <summary>
	/// Stay colliders.
	/// </summary>
	/// <param name="collision">Collision.</param>
	public override void GroundCollisionStay (Collision collision)
	{
	}
	
	/// <summary>
	/// Ends the behaviour.
	/// </summary>
	public override void EndBehaviour(){
		// Stops any trail, then reverses the entry boosts with the stored values.
		if(currentTrail){
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}
		CharacterState.player.damageBoost -= dm;
		CharacterState.player.speedFactor /= sp;
	}
}
