/*
 * Runs an airborne katana slash in the same steps as Katana_Air_SoftSlashContinue_State, with two
 * differences. It searches for targets more widely, at 5 units and 180 degrees. Its trail stops at
 * half the duration instead of about 83 percent. The entry boosts, the one-frame steer toward the
 * chosen enemy, the velocity driven by input, the rise past the activation point and the single
 * air-throw pass on hit enemies all follow the same order, and EndBehaviour undoes the boosts.
 */
using UnityEngine;

public class Katana_Air_SoftSlash_State : CharacterState
{
	//soft slash.
	float inputMagnitude;
	private float slashMoveSpeed = 2f;

	private float targetDistance = 5f;
	/// <summary>
	/// Vector3.Angle never exceeds 180, so any enemy in range that is not exactly opposite the
	/// stick direction can be picked.
	/// </summary>
	private float targetAngle = 180f;
	private float maximumRotation = 3f;
	private Enemy_CharacterController target;
	/// <summary>
	/// Cleared on entry and set on the first update past the activation point, so modifiers are
	/// handed out once per slash.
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
	/// Stored on entry so the exit can reverse the exact boost and multiplier applied.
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

		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		CharacterState.player.damageBoost += dm;
		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		CharacterState.player.speedFactor *= sp;

		hasSpawnedTrail = false;
		
		Vector3 userInput = GameInput.GetAxisInput();
		
		// Below 0.05 the input is zeroed, so inputMagnitude is 0 and only the upward push moves
		// the player.
		if (userInput.magnitude < 0.05f) {
			userInput = Vector3.zero;
		}
		
		Collider[] closeEnemies = Physics.OverlapSphere (CharacterState.player.transform.position, targetDistance, (int)CharacterState.player.enemy_LayerMask);
		
		target = null;
		// Starting the best angle at targetAngle means the first candidate must be strictly under
		// 180 degrees.
		float newAngle = targetAngle;
		foreach (Collider other in closeEnemies) {
			float angle = Vector3.Angle(other.transform.position - transform.position, userInput);
			
			if(angle < newAngle && other.gameObject.GetComponent<Enemy_CharacterController>()){
				newAngle = angle;
				target = other.gameObject.GetComponent<Enemy_CharacterController>();
			}
		}
		
		if (target != null) {
			// Applied once with deltaTime, so the turn toward the target is small, e.g. 0.06
			// radians at 0.02 seconds and speedFactor 1.
			moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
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

			// Replaces velocity each update. Half stick at speedFactor 1 gives 1 unit per second.
			CharacterState.player.RigidBody.velocity = moveDir * inputMagnitude * slashMoveSpeed * CharacterState.player.speedFactor;

			// Compares elapsed fraction with the first activation point; for example, 0.5 of the
			// duration past a point of 0.3 triggers the rise.
			if(currentTimeInOperation/(float)duration > attacks[0].activationPoints[0]) {
				
				CharacterState.player.RigidBody.velocity += CharacterState.player.currentNormal * upwardsSpeed * CharacterState.player.speedFactor;
				
				if(!heightChecked){
					heightChecked = true;
					// Only enemies already in enemiesHit at that moment are affected, and
					// invulnerable ones are skipped.
					foreach(Enemy_CharacterController ecc in attacks[0].enemiesHit){
						if(!ecc.invulnerable){
							if(ecc.GetComponent<Enemy_AirThrow_Modifier>()){
								ecc.GetComponent<Enemy_AirThrow_Modifier>().Set(modifierLength, modifierCurve, modifierSpeed);
								ecc.GetComponent<Enemy_AirThrow_Modifier>().InitializeModifier(ecc);
							}
							else{
								// A new modifier is configured after AddComponent and then
								// registered, while an existing one is re-initialised instead.
								ecc.gameObject.AddComponent<Enemy_AirThrow_Modifier>();
								ecc.GetComponent<Enemy_AirThrow_Modifier>().Set(modifierLength, modifierCurve, modifierSpeed);
								ecc.AddModifier(ecc.GetComponent<Enemy_AirThrow_Modifier>());
							}
						}
					}
				}
				
				
			}
			// One trail per entry, spawned after a sixth of the duration at the template's pose.
			if(currentTimeInOperation > (duration/6) && !currentTrail && hasSpawnedTrail == false){
				hasSpawnedTrail = true;
				currentTrail = (GameObject)GameObject.Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if (currentTimeInOperation > duration / 2f && currentTrail){
				// Emission stops at half the duration.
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
		if(currentTrail){
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}

		// Must mirror SetBehaviour: the stored dm is subtracted and the stored sp divided out.
		CharacterState.player.damageBoost -= dm;
		CharacterState.player.speedFactor /= sp;
	}
}
