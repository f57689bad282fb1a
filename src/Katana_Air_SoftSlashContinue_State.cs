/*
 * Runs one airborne katana slash as a character state. On entry it applies the Katana_Controller
 * damage and speed boosts to the shared player. It also picks the enemy closest to the stick
 * direction and nudges moveDir toward it. Each active update then sets the player's rigidbody
 * velocity. Past the first attack's activation point the player also rises along currentNormal,
 * and each enemy already hit that is not invulnerable gets an air-throw modifier, once. A weapon
 * trail starts and stops on timers, and EndBehaviour reverses the boosts.
 */
using UnityEngine;

public class Katana_Air_SoftSlashContinue_State : CharacterState
{
	//soft slash.
	float inputMagnitude;
	private float slashMoveSpeed = 2f;

	/// <summary>
	/// An enemy can be picked only if it is within 3 units and strictly less than 45 degrees from
	/// the stick direction.
	/// </summary>
	private float targetDistance = 3f;
	private float targetAngle = 45f;
	/// <summary>
	/// Turn rate in radians per second for RotateTowards. SetBehaviour applies it for one frame
	/// only, so with deltaTime 0.02 and speedFactor 1, moveDir turns at most 0.06 radians toward
	/// the target.
	/// </summary>
	private float maximumRotation = 3f;
	private Enemy_CharacterController target;
	/// <summary>
	/// Lets the air-throw pass run only on the first update past the activation point; it is
	/// cleared on every entry.
	/// </summary>
	private bool heightChecked = false;

	public float upwardsSpeed = 3f;

	public Enemy_Modifier airThrowModifier;
	public float modifierLength = 0.6f;
	public AnimationCurve modifierCurve;
	public float modifierSpeed = 4f;

	public GameObject trail;
	GameObject currentTrail;

	/// <summary>
	/// sp and dm keep the amounts applied on entry so EndBehaviour can remove exactly those.
	/// </summary>
	float sp;
	int dm;
	bool hasSpawnedTrail;


	public override int AttackHit(Enemy_CharacterController enemy){
		return statePart.AttackHit(enemy);
	}
	
	/// <summary>
	/// Sets the behaviour.
	/// </summary>
	public override void SetBehaviour ()
	{
		target = null;
		heightChecked = false;

		// The damage boost is added here and the speed factor multiplied, and EndBehaviour undoes
		// both with the stored values. For example, speedFactor 1 and sp 1.5 give 1.5 during the
		// slash and 1 again after, so entry and exit must stay paired.
		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		CharacterState.player.damageBoost += dm;
		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		CharacterState.player.speedFactor *= sp;

		hasSpawnedTrail = false;
		
		Vector3 userInput = GameInput.GetAxisInput();
		
		// A tiny stick deflection counts as no input, which also makes inputMagnitude 0 and
		// removes horizontal drift.
		if (userInput.magnitude < 0.05f) {
			userInput = Vector3.zero;
		}
		
		// Keeps the enemy whose direction is closest to the stick. Colliders without an
		// Enemy_CharacterController are skipped, and on a tie the first one found is kept.
		Collider[] closeEnemies = Physics.OverlapSphere (CharacterState.player.transform.position, targetDistance, (int)CharacterState.player.enemy_LayerMask);
		
		target = null;
		float newAngle = targetAngle;
		foreach (Collider other in closeEnemies) {
			float angle = Vector3.Angle(other.transform.position - transform.position, userInput);
			
			if(angle < newAngle && other.gameObject.GetComponent<Enemy_CharacterController>()){
				newAngle = angle;
				target = other.gameObject.GetComponent<Enemy_CharacterController>();
			}
		}
		
		if (target != null) {
			moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
			// Removing the part along currentNormal keeps the steering in the ground plane before
			// normalizing.
			moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
		}
		
		moveDir.Normalize();
		
		inputMagnitude = userInput.magnitude;
	}
	
	/// <summary>
	/// Updates the behaviour.
	/// </summary>
	public override void UpdateBehaviour ()
	{
		if (activeState) {

			// Velocity is overwritten each update. Full stick at speedFactor 1 gives 2 units per
			// second along moveDir.
			CharacterState.player.RigidBody.velocity = moveDir * inputMagnitude * slashMoveSpeed * CharacterState.player.speedFactor;

			// Once the state's elapsed fraction passes the activation point, rise speed along
			// currentNormal is added on top, 3 at speedFactor 1.
			if(currentTimeInOperation/(float)duration > attacks[0].activationPoints[0]) {

				CharacterState.player.RigidBody.velocity += CharacterState.player.currentNormal * upwardsSpeed * CharacterState.player.speedFactor;
				
				if(!heightChecked){
					heightChecked = true;
					foreach(Enemy_CharacterController ecc in attacks[0].enemiesHit){
						if(!ecc.invulnerable){
							// An enemy that already has the modifier is reconfigured and
							// reinitialised. Otherwise one is added, configured and registered
							// through AddModifier.
							if(ecc.GetComponent<Enemy_AirThrow_Modifier>()){
								ecc.GetComponent<Enemy_AirThrow_Modifier>().Set(modifierLength, modifierCurve, modifierSpeed);
								ecc.GetComponent<Enemy_AirThrow_Modifier>().InitializeModifier(ecc);
							}
							else{
								ecc.gameObject.AddComponent<Enemy_AirThrow_Modifier>();
								ecc.GetComponent<Enemy_AirThrow_Modifier>().Set(modifierLength, modifierCurve, modifierSpeed);
								ecc.AddModifier(ecc.GetComponent<Enemy_AirThrow_Modifier>());
							}
						}
					}
				}
			}
			// hasSpawnedTrail allows one spawn per entry. The copy takes the template's parent,
			// position and rotation.
			if(currentTimeInOperation > (duration/6) && !currentTrail && hasSpawnedTrail == false){
				hasSpawnedTrail = true;
				currentTrail = (GameObject)GameObject.Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if (currentTimeInOperation > duration/1.2 && currentTrail){
				// Emission stops after duration/1.2, about 83 percent of the state.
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
		// Stops the trail if the state ends early, then removes the boosts applied in
		// SetBehaviour.
		if(currentTrail){
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}

		CharacterState.player.damageBoost -= dm;
		CharacterState.player.speedFactor /= sp;
	}
}
