/*
 * Damages a player who touches the trigger on entry and again on every stay callback, unless the
 * player is invulnerable. On entry it also attaches the start particle to the player and adds each
 * listed modifier whose type the player lacks. While the player stays, it swaps each matching
 * active modifier for this trigger's one, carrying over the particle and restarting its timer.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class Damage_Trigger : Modifier_Trigger
{
    public CombatSystem.Damage_Type damageType;
    public int damageAmmount = 1;
    public CombatSystem.Hit_Strength damageStrength = CombatSystem.Hit_Strength.SOFT;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Player_CharacterController>())
        {
            if (other.GetComponent<Player_CharacterController>().invulnerable)
            {
                return;
            }
            // The hit point is the player's position shifted along the player's own forward axis
            // by the trigger's offset projected onto that axis. It therefore lies in front of or
            // behind the player, not at the trigger's centre.
            CombatSystem.DoPlayerDamage(other.GetComponent<Player_CharacterController>(), damageAmmount, damageStrength, damageType, other.transform.position + Vector3.Project(transform.position - other.transform.position, other.transform.forward), true);

            if (start_Particle != null)
            {
                GameObject go = (GameObject)Instantiate(start_Particle, other.transform.position, other.transform.rotation);
                go.transform.parent = other.transform;
                go.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
                go.GetComponent<ParticleSystem>().Play();
            }
            foreach (Player_Modifier mod in modifiers)
            {
                // The type check keeps at most one modifier of each type on the player.
                if (!other.GetComponent<Player_CharacterController>().modifier_Types.Contains(mod.GetType()))
                {
                    other.GetComponent<Player_CharacterController>().AddModifier(mod);
                }
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.GetComponent<Player_CharacterController>())
        {
            if (other.GetComponent<Player_CharacterController>().invulnerable)
            {
                return;
            }

            CombatSystem.DoPlayerDamage(other.GetComponent<Player_CharacterController>(), damageAmmount, damageStrength, damageType, other.transform.position + Vector3.Project(transform.position - other.transform.position, other.transform.forward), true);
            foreach (Player_Modifier mod in modifiers)
            {
                if (other.GetComponent<Player_CharacterController>().modifier_Types.Contains(mod.GetType()))
                {
                    // modifier_Types and modifiers share indices, so the type's position finds the
                    // active instance to replace.
                    int index = other.GetComponent<Player_CharacterController>().modifier_Types.IndexOf(mod.GetType());
                    var former_mod = other.GetComponent<Player_CharacterController>().modifiers[index];
                    other.GetComponent<Player_CharacterController>().modifiers[index] = mod;
                    mod.owned_Particle = former_mod.owned_Particle;
                    mod.timeEllapsed = 0;
                }
            }
        }
    }
}
