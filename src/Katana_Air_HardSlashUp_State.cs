/*
 * This is an upward air slash that uses the same target choice and steering as the down slash, but
 * it has no collision damage and keeps the current velocity on entry. After the first activation
 * point it adds gravity-aligned speed taken from slashCurve. It also gives each non-invulnerable
 * enemy hit an air-throw modifier that lasts for the rest of the state and uses the same curve and
 * speed. The katana's damage boost and speed factor are applied in SetBehaviour and removed in
 * EndBehaviour.
 */
using UnityEngine;

public class Katana_Air_HardSlashUp_State : CharacterState {

	private float targetDistance = 5f;
	private float targetAngle = 180f;
	public float slashMoveSpeed;
	private float maximumRotation = 3f;

	public float slashSpeed = 10f;
	public GameObject trail;
	private GameObject currentTrail;
	
	private Enemy_CharacterController target;
	
	private bool heightChecked;

	public Enemy_Modifier airThrowModifier;
	public AnimationCurve slashCurve;

	private float sp;
	private int dm;

	private bool hasSpawnedTrail;

	public override void SetBehaviour() {
		target = null;
		
		heightChecked = false;

		// The amounts are stored so that EndBehaviour can subtract and divide out exactly what was
		// added.
		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		player.damageBoost += dm;
		
		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		player.speedFactor *= sp;

		hasSpawnedTrail = false;
	}
	
	public override void UpdateBehaviour() {
		if(activeState) {
			Vector3 inputDir = GameInput.GetAxisInput();
			// This dead zone means small stick drift gives zero slash movement.
			if(inputDir.magnitude < 0.05) {
				inputDir = Vector3.zero;
			}
			
			Collider[] cols = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);
			target = null;
			float angle = targetAngle;
			
			foreach(Collider col in cols) {
				float currentAngle = Vector3.Angle(col.transform.position - transform.position, inputDir);
				if(currentAngle < angle && col.gameObject.GetComponent<Enemy_CharacterController>()) {
					angle = currentAngle;
					target = col.gameObject.GetComponent<Enemy_CharacterController>();
				}
			}
			
			if(target != null) {
				moveDir = Vector3.RotateTowards(moveDir, target.transform.position - transform.position, maximumRotation * Time.deltaTime * player.speedFactor, 1);
				moveDir -= Vector3.Project(moveDir, player.currentNormal);
			}

			moveDir .Normalize();
			
			player.RigidBody.velocity = moveDir * inputDir.magnitude * slashMoveSpeed * player.speedFactor;

			if(currentTimeInOperation / duration > attacks[0].activationPoints[0]) {
				// The curve is sampled at the fixed point 1 - activationPoints[0], so this added
				// velocity stays constant for the whole phase. With activation 0.25, curve(0.75) =
				// 0.4 and slashSpeed 10, it adds 6 × gravityVector × speedFactor.
				player.RigidBody.velocity = player.RigidBody.velocity + player.gravityVector * (1 - slashCurve.Evaluate(1 - attacks[0].activationPoints[0])) * slashSpeed * player.speedFactor;
				
				// The modifier pass runs only once per entry, on the enemies hit by that moment.
				if(!heightChecked) {
					heightChecked = true;

					foreach(Enemy_CharacterController toAffect in attacks[0].enemiesHit) {
						if(!toAffect.invulnerable) {
							if(toAffect.GetComponent<Enemy_AirThrow_Modifier>()) {
								// The length (1 - activationPoints[0]) * duration is the time left
								// in the state. For example, 0.25 with a duration of 2 gives 1.5
								// seconds.
								toAffect.GetComponent<Enemy_AirThrow_Modifier>().Set((1 - attacks[0].activationPoints[0]) * duration, slashCurve, slashSpeed);
								toAffect.GetComponent<Enemy_AirThrow_Modifier>().InitializeModifier(toAffect);
							} else {
								toAffect.gameObject.AddComponent<Enemy_AirThrow_Modifier>();
								toAffect.GetComponent<Enemy_AirThrow_Modifier>().Set((1 - attacks[0].activationPoints[0]) * duration, slashCurve, slashSpeed);
								toAffect.AddModifier(toAffect.GetComponent<Enemy_AirThrow_Modifier>());
							}
						}
					}
				}
			}

			// The trail starts after 37.5% of duration (1.5/4) and stops emitting after 70%
			// (3.5/5).
			if(currentTimeInOperation > 1.5f * duration/4 && !currentTrail && !hasSpawnedTrail) {
				hasSpawnedTrail = true;
				currentTrail = Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			} else if(currentTimeInOperation > 3.5*duration/5 && currentTrail) {
				currentTrail.GetComponent<WeaponTrail>().emit = false;
			}
		}
	}
	
	public override void UpdateAnimation() {}
	/// <summary>
	/// All collision handlers are empty, so this state deals no contact damage of its own.
	/// </summary>
	public override void GroundCollision(Collision collision) {}
	public override void GroundCollisionStay(Collision collision) {}
	public override void EnemyCollision(Collision collision) {}
	
	public override void EndBehaviour() {
		if(currentTrail) {
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}
		
		player.damageBoost -= dm;
		player.speedFactor /= sp;
	}
}
