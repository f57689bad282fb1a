/*
 * Equippable part that, once the player enters hit stun or knockdown, knocks down nearby enemies,
 * plays particles and squashes the duck model for bounceTime seconds. A bouncing flag keeps this
 * from re-triggering until the bounce ends.
 */
using UnityEngine;

public class RubberDuck_Controller : CollectiblePart {

    private bool bouncing;
    private float bounceTimer;

    public GameObject duck;

    public ParticleSystem particles;

    /// <summary>
    /// bounceRadius is the knockdown sphere's radius and bounceTime the bounce length in
    /// speed-scaled seconds.
    /// </summary>
    public float bounceRadius = 3, bounceTime = 3;
    
    protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[0];
        }
    }

    public override void UpdatePart() {
        base.UpdatePart();

        if (!isCollectible) {
            Player_CharacterController player = Level_Controller.player;

            if (!bouncing) {
                if (player.currentState.stateType == CharacterState.StateType.HIT_STUN
                    || player.currentState.stateType == CharacterState.StateType.KNOCKED_DOWN) {

                    // If the player is still stunned when a bounce ends, a new one starts on the
                    // next frame.
                    bouncing = true;

                    // Simulating a tiny step and then playing restarts the effect from its
                    // beginning.
                    particles.Simulate(0.0005f, true);

                    particles.Play();

                    bounceTimer = 0;

                    var nearbies = Physics.OverlapSphere(transform.position, bounceRadius, player.enemy_LayerMask);
                    foreach (var n in nearbies) {
                        var nearby = CombatSystem.GetEnemyController(n);
                        if (nearby != null) {
                            nearby.SetKnockDown();
                        }
                    }
                }
            }

            if (bouncing) {
                // Scaled by player.speedFactor, so a slowed player also slows the bounce; the
                // clamp makes the last frame land exactly on bounceTime.
                bounceTimer += Time.deltaTime * player.speedFactor;
                if (bounceTimer >= bounceTime) {
                    bounceTimer = bounceTime;
                    bouncing = false;
                }

                // Height oscillates between 1.0 and 1.4; with bounceTime 3, t=0.0625 gives
                // sin(π/2) and h=1.4, and at t=3 the modulo gives 0 and h=1.2, the resting height.
                float h = 1.2f + Mathf.Sin(2 * Mathf.PI * ((bounceTimer * 4) % bounceTime)) * 0.2f;

                duck.transform.localScale = new Vector3(1.2f, h, 1.2f);

            }
        }
    }
}
