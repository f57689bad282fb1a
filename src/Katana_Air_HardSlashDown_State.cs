/*
 * This is a downward air slash state. On entry it zeroes velocity and adds the katana's damage
 * boost and speed factor, and EndBehaviour removes both. Each frame it picks the enemy within 5
 * units whose direction is closest to the stick input, steers moveDir toward that enemy within the
 * plane of currentNormal, and sets velocity from the input's magnitude. After the first activation
 * point it adds speed along gravityVector and, once per entry, gives each non-invulnerable enemy
 * already hit an air-throw modifier. Landing deals damage and triggers fall recovery, and enemy
 * contact deals damage at most once every 0.1 seconds while the attack window is open.
 */
using UnityEngine;

public class Katana_Air_HardSlashDown_State : CharacterState {

	private float targetDistance = 5f;
	private float targetAngle = 180f;
	public float slashMoveSpeed;
	private float maximumRotation = 3f;
	
	public float upwardsSpeed = 3f;
	public float modifierLength = 2f;
	public float modifierSpeed = -10f;

	public GameObject trail;
	private GameObject currentTrail;

	private Enemy_CharacterController target;
	
	private bool heightChecked;

	public Enemy_Modifier airThrowModifier;
	public AnimationCurve modifierCurve;

	/// <summary>
	/// The factor and boost applied on entry are stored so that EndBehaviour removes exactly those
	/// amounts.
	/// </summary>
	private float sp;
	private int dm;

	private bool hasSpawnedTrail;

	/// <summary>
	/// This is the minimum number of seconds between two enemy-collision hits, compared against
	/// timeSinceAttack.
	/// </summary>
	private float timeAttackCheck = 0.1f;
	private float timeSinceAttack;

	public override void SetBehaviour() {
		target = null;

		heightChecked = false;

		player.RigidBody.velocity = Vector3.zero;
		
		dm = GetComponent<Katana_Controller>().GetDamageBoost();
		player.damageBoost += dm;
		
		sp = GetComponent<Katana_Controller>().GetSpeedFactor();
		player.speedFactor *= sp;

		timeSinceAttack = 0;

		hasSpawnedTrail = false;
	}
	
	public override void UpdateBehaviour() {
		if(activeState) {
			timeSinceAttack += Time.deltaTime;

			Vector3 inputDir = GameInput.GetAxisInput();
			// Input weaker than 0.05 counts as none, so the velocity set below becomes zero.
			if(inputDir.magnitude < 0.05f) {
				inputDir = Vector3.zero;
			}
			
			Collider[] cols = Physics.OverlapSphere(player.transform.position, targetDistance, player.enemy_LayerMask);
			target = null;
			// Starting at 180 lets any enemy under 180 degrees qualify, and the smallest angle
			// wins.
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
				// Removing the component along currentNormal keeps the steering in the surface
				// plane.
				moveDir -= Vector3.Project(moveDir, player.currentNormal);
			}

			moveDir .Normalize();
			
			// Full stick tilt gives slashMoveSpeed times speedFactor, and no tilt gives zero.
			player.RigidBody.velocity = moveDir * inputDir.magnitude * slashMoveSpeed * player.speedFactor;

			// activationPoints[0] is a fraction of duration: 0.3 with a duration of 1 starts this
			// branch after 0.3 seconds.
			if(currentTimeInOperation / duration > attacks[0].activationPoints[0]) {
				player.RigidBody.velocity = player.RigidBody.velocity + player.gravityVector * upwardsSpeed * player.speedFactor;
				
				// heightChecked makes the modifier pass run only once per entry, and SetBehaviour
				// resets it.
				if(!heightChecked) {
					heightChecked = true;

					foreach(Enemy_CharacterController toAffect in attacks[0].enemiesHit) {
						if(!toAffect.invulnerable) {
							// If the enemy already has a modifier, it is re-set and re-initialized
							// instead of getting a second component. Otherwise a new one is added
							// and registered through AddModifier.
							if(toAffect.GetComponent<Enemy_AirThrow_Modifier>()) {
								toAffect.GetComponent<Enemy_AirThrow_Modifier>().Set(modifierLength, modifierCurve, modifierSpeed);
								toAffect.GetComponent<Enemy_AirThrow_Modifier>().InitializeModifier(toAffect);
							} else {
								toAffect.gameObject.AddComponent<Enemy_AirThrow_Modifier>();
								toAffect.GetComponent<Enemy_AirThrow_Modifier>().Set(modifierLength, modifierCurve, modifierSpeed);
								toAffect.AddModifier(toAffect.GetComponent<Enemy_AirThrow_Modifier>());
							}
						}
					}
				}
			}
			
			// 0.1f * duration/10 is one hundredth of duration. hasSpawnedTrail prevents a second
			// spawn even if currentTrail later becomes null.
			if(currentTimeInOperation > 0.1f * duration/10 && !currentTrail && !hasSpawnedTrail) {
				hasSpawnedTrail = true;
				currentTrail = Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			} else if(currentTimeInOperation > 4.5*duration/5 && currentTrail) {
				currentTrail.GetComponent<WeaponTrail>().emit = false;
			}
		}
	}
	
	public override void UpdateAnimation() {}
	
	public override void GroundCollision(Collision collision) {
		foreach(ContactPoint contact in collision.contacts) {
			if(CheckGround()) {
				Vector3 ground = GetGroundNormal(contact.point, transform.position + transform.up / 2);
				upDir = player.gravityVector;
				player.currentNormal = player.gravityVector;
				
				// Landing deals damage if CheckEnemyAtCollision(1) passes, then hands control to
				// fall recovery.
				if(attacks[0].CheckEnemyAtCollision(1)) {
					attacks[0].DoDamage(1);
				}
				
				player.SetFallRecovery();
			}
		}
	}
	
	/// <summary>
	/// This matches GroundCollision without the damage, so continued contact only triggers
	/// recovery.
	/// </summary>
	public override void GroundCollisionStay(Collision collision) {
		foreach(ContactPoint contact in collision.contacts) {
			if(CheckGround()) {
				Vector3 ground = GetGroundNormal(contact.point, transform.position + transform.up / 2);
				upDir = player.gravityVector;
				player.currentNormal = player.gravityVector;
				
				player.SetFallRecovery();
			}
		}
	}

	public override void EnemyCollision(Collision collision) {
		// Normalized time must lie between the first two activation points, and more than
		// timeAttackCheck seconds must have passed since the last hit. For example, two contacts
		// 0.05 seconds apart give only one hit.
		if(currentTimeInOperation / duration > attacks[0].activationPoints[0] && currentTimeInOperation / duration < attacks[0].activationPoints[1] && timeSinceAttack > timeAttackCheck && attacks[0].CheckEnemyAtCollision(1)) {
			attacks[0].DoDamage(1);
			timeSinceAttack = 0;
		}
	}

	public override void EndBehaviour() {
		if(currentTrail) {
			currentTrail.GetComponent<WeaponTrail>().emit = false;
		}
		
		player.damageBoost -= dm;
		player.speedFactor /= sp;
	}
}
