/*
 * Base class for timed effects on the player, plus two effects that hold the player invulnerable
 * or uninterruptible. The public Initialize, Update and End methods handle elapsed time and an
 * optional looping particle attached to the player, then call the virtual DoInit, DoUpdate and
 * DoEnd hooks that subclasses override.
 */
#region Using Directives

using UnityEngine;

#endregion

public class Player_Modifier : MonoBehaviour {
    public GameObject modifier_Particle;
    public GameObject owned_Particle;
    public float timeEllapsed;

    public bool autoKill;
    public float modifierLength = -1f;

    public void InitializeModifier (Player_CharacterController player) {
        timeEllapsed = 0f;

        // The owned check stops a reused modifier from spawning a second particle when initialised
        // again.
        if (modifier_Particle != null && owned_Particle == null) {
            owned_Particle = (GameObject) Instantiate (modifier_Particle, player.transform.position + player.transform.up * 0.5f, player.transform.rotation);
            owned_Particle.transform.parent = Level_Controller.player.transform;
            owned_Particle.GetComponent<ParticleSystem> ().Simulate (Time.deltaTime);
            owned_Particle.GetComponent<ParticleSystem> ().Play ();
            owned_Particle.GetComponent<ParticleSystem> ().loop = true;
        }

        DoInit (player);
    }

    public void UpdateModifier (Player_CharacterController player) {
        timeEllapsed += Time.deltaTime;

        DoUpdate (player);
    }

    public void EndModifier (Player_CharacterController player) {
        timeEllapsed = 0f;

        if (owned_Particle != null) {
            // The particle is stopped, not destroyed, and owned_Particle stays set.
            owned_Particle.GetComponent<ParticleSystem> ().Stop ();
        }

        DoEnd (player);
    }

    /// <summary>
    /// Lets the effect keep applying while the elapsed time stays frozen.
    /// </summary>
    public void UpdateWithoutTimeIncrease (Player_CharacterController player) {
        DoUpdate (player);
    }

    #region Abstracts
    public virtual void DoInit (Player_CharacterController player) {
    }

    public virtual void DoUpdate (Player_CharacterController player) {
    }

    public virtual void DoEnd (Player_CharacterController player) {
    }
    #endregion
}

public class StateInvulnerability_Modifier : Player_Modifier {
    public override void DoInit (Player_CharacterController player) {
        player.invulnerable = true;
    }

    /// <summary>
    /// Set again each update so any other change to the flag during the effect is overwritten.
    /// </summary>
    public override void DoUpdate (Player_CharacterController player) {
        player.invulnerable = true;
    }

    public override void DoEnd (Player_CharacterController player) {
        player.invulnerable = false;

        // This effect removes its own component on end; the uninterruptibility effect stays
        // attached.
        Destroy (this);
    }
}

public class StateUninterruptibility_Modifier : Player_Modifier {
    public override void DoInit (Player_CharacterController player) {
        player.interruptible = false;
        autoKill = true;
    }

    public override void DoUpdate (Player_CharacterController player) {
        player.interruptible = false;
    }

    public override void DoEnd (Player_CharacterController player) {
        player.interruptible = true;
    }
}
