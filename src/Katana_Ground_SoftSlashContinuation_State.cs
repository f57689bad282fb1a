/*
 * Runs the follow-up soft slash on the ground and can be entered only when grounded. Entry applies
 * the Katana_Controller boosts. Each active update clears velocity, lets stick input set moveDir
 * while no enemy was locked on the previous update, and homes on the enemy nearest moveDir. It
 * slides forward in an early window, from an eighth of the duration to 40 percent. The trail
 * spawns at the start of that window and stops emitting at 60 percent. On exit the boosts are
 * removed and the player walks.
 */
using UnityEngine;

public class Katana_Ground_SoftSlashContinuation_State : CharacterState
{
	//soft slash continuation.
	public float slashMoveSpeed = 3f;

	/// <summary>
	/// Search radius of 3 units and a 45-degree cone around moveDir.
	/// </summary>
	private float targetDistance = 3f;
	private float targetAngle = 45f;
	private float maximumRotation = 3f;
	private Enemy_CharacterController target;

	public GameObject trail;
	GameObject currentTrail;

	float sp;
	int dm;
	bool hasSpawnedTrail;
	
	/// <summary>
	/// Check the set state.
	/// </summary>
	public override bool CheckSet()
	{
		// Entry is allowed only while CheckGround reports ground.
		return CheckGround();
	}
	
	/// <summary>
	/// Sets the behaviour.
	/// </summary>
	public override void SetBehaviour ()
	{
		target = null;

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
			// Reset first so the slide added later is the only velocity this update.
			CharacterState.player.RigidBody.velocity = Vector3.zero;

			if (!CheckGround() && currentTimeInOperation > ((float)duration / 2f)) {
			}
			
			Vector3 userInput = GameInput.GetAxisInput(CharacterState.player.currentNormal);
			
			// Because target is the previous update's pick, input only redirects the slash while
			// nothing is locked on.
			if (userInput.magnitude > GameInput.comboDeadZone && target == null) {
				moveDir = userInput;
				moveDir.Normalize();
			}
			
			Collider[] closeEnemies = Physics.OverlapSphere (CharacterState.player.transform.position, targetDistance, (int)CharacterState.player.enemy_LayerMask);
			
			target = null;
			float newAngle = targetAngle;
			foreach (Collider other in closeEnemies) {
				// Angles are taken from moveDir after any input change, so the cone follows the
				// newest direction.
				float angle = Vector3.Angle(other.transform.position - transform.position, moveDir);
				
				if(angle < newAngle && other.gameObject.GetComponent<Enemy_CharacterController>()){
					newAngle = angle;
					target = other.gameObject.GetComponent<Enemy_CharacterController>();
				}
			}

			if (target != null) {
				moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
			}
			moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
			moveDir.Normalize();
			
			// The slide window is from duration/8 to 0.8 * duration/2, i.e. 12.5 to 40 percent;
			// with duration 1 that is 0.125 to 0.4.
			if(currentTimeInOperation < ((float)duration/8f) || currentTimeInOperation > 0.8f*((float)duration/2f)){
				CharacterState.player.RigidBody.velocity = Vector3.zero;
			}
			else{
				CharacterState.player.RigidBody.velocity += moveDir * slashMoveSpeed * CharacterState.player.speedFactor;
			}


			// The trail starts at the same moment the slide begins, once per entry.
			if(currentTimeInOperation > ((float)duration/8) && !currentTrail && hasSpawnedTrail == false){
				hasSpawnedTrail = true;
				currentTrail = (GameObject)GameObject.Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if (currentTimeInOperation > 0.6f * duration && currentTrail){
				// Emission stops after 60 percent of the duration.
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
		// Removes the stored boost and divides out the stored speed factor.
		CharacterState.player.damageBoost -= dm;
		CharacterState.player.speedFactor /= sp;
	}
	
	/// <summary>
	/// Sets the end state.
	/// </summary>
	public override void SetEndState()
	{
		// Returns the player to the walk state when the slash ends.
		CharacterState.player.SetWalk();
	}
}
