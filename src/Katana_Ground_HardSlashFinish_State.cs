/*
 * Runs a grounded finishing katana slash that can be entered only while grounded. Entry applies
 * the Katana_Controller boosts. Each active update sets velocity from zero and lets stick input
 * steer moveDir when no enemy was locked on the previous update. It then re-picks the enemy
 * nearest moveDir, turns toward it, and slides forward only during the middle third of the
 * duration. The weapon trail runs between set fractions of the duration. On exit the boosts are
 * removed and the player is sent to walking.
 */
using UnityEngine;

public class Katana_Ground_HardSlashFinish_State : CharacterState
{
	//hard slash finish!
	public float slashMoveSpeed = 3f;

	/// <summary>
	/// A candidate must be within 3 units and strictly less than 45 degrees off moveDir.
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
		// Allows entry only when CheckGround reports ground.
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
			if (!CheckGround() && currentTimeInOperation > ((float)duration / 2f)) {
			}
			
			// Velocity is rebuilt from zero each update, so the slide speed below does not build
			// up.
			CharacterState.player.RigidBody.velocity = Vector3.zero;

			Vector3 userInput = GameInput.GetAxisInput(CharacterState.player.currentNormal);
			
			// target still holds the previous update's pick here, so once an enemy is locked,
			// stick input is ignored until no enemy stays in the cone.
			if (userInput.magnitude > GameInput.comboDeadZone && target == null) {
				moveDir = userInput;
				moveDir.Normalize();
			}

			Collider[] closeEnemies = Physics.OverlapSphere (CharacterState.player.transform.position, targetDistance, (int)CharacterState.player.enemy_LayerMask);
			
			// Clearing before the search means target is null whenever no enemy qualifies this
			// update.
			target = null;
			float newAngle = targetAngle;
			foreach (Collider other in closeEnemies) {
				float angle = Vector3.Angle(other.transform.position - transform.position, moveDir);
				
				if(angle < newAngle && other.gameObject.GetComponent<Enemy_CharacterController>()){
					newAngle = angle;
					target = other.gameObject.GetComponent<Enemy_CharacterController>();
				}
			}

			if (target != null) {
				moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * CharacterState.player.speedFactor, 1f);
			}
			// Flattening against currentNormal keeps the slide along the surface.
			moveDir -= Vector3.Project(moveDir, CharacterState.player.currentNormal);
			moveDir.Normalize();
			
			// Motion happens only between one third and two thirds of the duration. For example,
			// slashMoveSpeed 3 at speedFactor 1.5 gives 4.5 units per second.
			if(currentTimeInOperation < ((float)duration/3f) || currentTimeInOperation > 2f*((float)duration/3f)){
				CharacterState.player.RigidBody.velocity = Vector3.zero;
			}
			else{
				CharacterState.player.RigidBody.velocity += moveDir * slashMoveSpeed * CharacterState.player.speedFactor;
			}


			// One trail per entry, started after a quarter of the duration at the template's pose.
			if(currentTimeInOperation > ((float)duration/4) && !currentTrail && hasSpawnedTrail == false){
				hasSpawnedTrail = true;
				currentTrail = (GameObject)GameObject.Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}
			else if (currentTimeInOperation > ((float)duration/5)*4 && currentTrail){
				// Emission stops after four fifths of the duration.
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
		// Reverses the boost added and the multiplier applied on entry.
		CharacterState.player.damageBoost -= dm;
		CharacterState.player.speedFactor /= sp;
	}
	
	/// <summary>
	/// Sets the end state.
	/// </summary>
	public override void SetEndState()
	{
		// After the finisher the player returns to the walk state.
		CharacterState.player.SetWalk();
	}
}
