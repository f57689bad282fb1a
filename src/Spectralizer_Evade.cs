/*
 * Player evade that pushes the player backwards for the first half of its duration and then holds
 * still. Entering adds or refreshes an evade modifier, and a hit during the first half adds a
 * slow-time modifier that slows nearby enemies and boosts damage, unless one is already active.
 */
using UnityEngine;

public class Spectralizer_Evade : CharacterState {
    public Player_Modifier evadeModifier;
    public Spectralizer_SlowTime_Modifier timeStopModifier;
    public UpgradeFloat evade_Speed = new UpgradeFloat(5f, 0.4f, 0.2f, 0.2f);
    public UpgradeFloat timeStopLength = new UpgradeFloat(5f, 0.2f, 0.4f, 0.2f);
    public UpgradeInt damageBoostWhenStopped;

    public override void SetBehaviour () {
        // The modifier fields act as templates; their runtime type is used to add or find the real
        // component on the player.
        if (!player.modifier_Types.Contains (evadeModifier.GetType ())) {
            Player_Modifier modifier = (Player_Modifier) player.gameObject.AddComponent (evadeModifier.GetType ());
            // For duration 0.6 the evade modifier lasts 0.2 s.
            modifier.modifierLength = (float) duration / 3f;
            player.AddModifier (modifier);
        } else {
            Player_Modifier modifier = (Player_Modifier) player.gameObject.GetComponent (evadeModifier.GetType ());
            modifier.modifierLength = (float) duration / 3f;
            modifier.timeEllapsed = 0f;
            player.AddModifier (modifier);
        }

        moveDir.Normalize ();
    }

    public override void UpdateBehaviour () {
        if (activeState) {
            Vector3 dirToBoost = -moveDir;

            // With duration 0.6 the push lasts until 0.3 s, at evade_Speed times the player's
            // speed factor.
            if (currentTimeInOperation > (float) duration / 2f) {
                if (!CheckGround ()) {
                    player.SetFall ();
                    player.RigidBody.velocity = Vector3.zero;
                }

                player.RigidBody.velocity = Vector3.zero;
            } else {
                player.RigidBody.velocity = dirToBoost * evade_Speed * player.speedFactor;
            }
        }
    }

    public override void GroundCollisionStay (Collision collision) {
        for (int i = 0; i < collision.contacts.Length; i++) {
            // Any contact within maxSlope of the gravity vector resets the up direction and the
            // player's normal to that vector.
            if (Vector3.Angle (collision.contacts[i].normal, player.gravityVector) <= maxSlope) {
                upDir = player.gravityVector;
                player.currentNormal = upDir;
            }
        }
    }

    public override void HitByAttack () {
		if (currentTimeInOperation < (float) duration / 2f && !player.modifier_Types.Contains(timeStopModifier.GetType())) {
            Level_Controller._instance.HitPause (CombatSystem.hit_Pause);

            int damageBoost = (int) damageBoostWhenStopped;
            Player_Modifier modifier = (Player_Modifier) player.gameObject.AddComponent (timeStopModifier.GetType ());
            Spectralizer_SlowTime_Modifier slowTimeModifier = (Spectralizer_SlowTime_Modifier) modifier;
            slowTimeModifier.damageBoost = damageBoost;
            modifier.modifierLength = (float) timeStopLength;
            // Only the particle comes from the template; damage boost and length come from this
            // state's upgrade values.
            modifier.modifier_Particle = this.timeStopModifier.modifier_Particle;
            player.AddModifier (modifier);
        }
    }
}
