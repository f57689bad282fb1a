/*
 * Player state that drops the player onto ground found along the reverse of the current surface
 * normal, teleporting three quarters of the way through its duration. At the same moment, nearby
 * airborne enemies can be moved to ground along the same direction, each with particle effects and
 * hit stun. CheckSet finds and stores the landing point, so the state can only start where ground
 * is within distance.
 */
using UnityEngine;

public class Collapser_Teleport_State : CharacterState {
    public GameObject outParticles;
    public GameObject inParticles;
    public float distance = 10f;
    public UpgradeBool stallOnEnd = new UpgradeBool(true, false);
    public UpgradeBool moveEnemies = new UpgradeBool(false, false, true);
    public UpgradeFloat enemyMoveDistance = new UpgradeFloat(0f, 0f, 1f, 3f);
    private Vector3 positionToSet;
    private bool hasTeleported;

    public override void SetBehaviour () {
        // Cleared on each entry so the teleport happens once per use.
        hasTeleported = false;
    }

    public override void UpdateBehaviour () {
        if (activeState) {
            player.RigidBody.velocity = Vector3.zero;
            // With duration 1 the teleport happens on the first update after 0.75 s; the player's
            // velocity is held at zero throughout.
            if (!hasTeleported && currentTimeInOperation > (float) duration * 0.75f) {
                hasTeleported = true;

				// A move distance of zero skips the enemy block entirely; otherwise it is the
				// search radius.
				if ((float) enemyMoveDistance != 0f) {
					Collider[] cols = Physics.OverlapSphere(transform.position, enemyMoveDistance, player.enemy_LayerMask);

					for (int i = 0; i < cols.Length; i++) {
						// Only enemies not standing on ground are moved.
						if (cols[i].GetComponent<Enemy_CharacterController> () && !cols[i].GetComponent<Enemy_CharacterController> ().currentState.CheckGround ()) {
							GameObject part = (GameObject) Instantiate (outParticles, cols[i].transform.position, cols[i].transform.rotation);
							part.GetComponent<ParticleSystem> ().Simulate (0.0005f, true);
							part.GetComponent<ParticleSystem> ().Play ();
							part.AddComponent<Particle_Eliminator> ();

							RaycastHit hit;
							// Enemies are cast along the player's normal, not their own, and land
							// on the ground hit or move the full distance when none is found.
							if (Physics.Raycast(cols[i].transform.position, -player.currentNormal, out hit, distance, player.groundLayerMask)) {
								cols[i].transform.position = hit.point;
								cols[i].transform.rotation = Quaternion.LookRotation (cols[i].transform.forward, hit.normal);
							} else {
								cols[i].transform.position = cols[i].transform.position - player.currentNormal * distance;
								cols[i].transform.rotation = Quaternion.LookRotation (cols[i].transform.forward, hit.normal);
							}

							cols[i].GetComponent<Enemy_CharacterController> ().SetHitStun ();

							part = (GameObject) Instantiate (inParticles, cols[i].transform.position, cols[i].transform.rotation);
							part.GetComponent<ParticleSystem> ().Simulate (0.0005f, true);
							part.GetComponent<ParticleSystem> ().Play ();
							part.AddComponent<Particle_Eliminator> ();
						}
					}
				}
                        
                player.transform.position = positionToSet;
                inParticles.GetComponent<ParticleSystem> ().Simulate (0.0005f, true);
                inParticles.GetComponent<ParticleSystem> ().Play ();
            }
        }
    }

    public override bool CheckSet () {
        RaycastHit hit;
        if (Physics.Raycast (transform.position, -player.currentNormal, out hit, distance, player.groundLayerMask)) {
            positionToSet = hit.point;
            return true;
        }

        return false;
    }

    public override void SetEndState () {
        // stallOnEnd chooses fall recovery over a plain walk when the state ends.
        if (stallOnEnd) {
            player.SetFallRecovery ();
        } else {
            player.SetWalk ();
        }
    }
}
