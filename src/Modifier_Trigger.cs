/*
 * Hands out copies of configured modifiers to players and enemies inside the trigger. On entry it
 * instantiates each listed modifier whose type the target lacks, parents the copy to the target
 * and registers it, playing the start particle once per copy added. For a type the target already
 * has, it only resets that modifier's timer. While a target stays inside, every matching active
 * modifier has its timer held at zero, so the timers only advance once the target leaves.
 */
using UnityEngine;
using Terrain.Triggers;

public class Modifier_Trigger : MonoBehaviour
{
    /// <summary>
    /// These are templates; each one is instantiated per target, so every player or enemy gets its
    /// own copy.
    /// </summary>
    public Player_Modifier[] modifiers;
    public Enemy_Modifier[] enemy_modifiers;
    public GameObject start_Particle;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Player_CharacterController>())
        {
            foreach (Player_Modifier mod in modifiers)
            {
                if (!other.GetComponent<Player_CharacterController>().modifier_Types.Contains(mod.GetType()))
                {
                    // Instantiating leaves the shared template untouched, and parenting makes the
                    // copy move with the target and be destroyed along with it.
                    Player_Modifier modder = Instantiate(mod);
                    modder.transform.parent = other.gameObject.transform;
                    other.GetComponent<Player_CharacterController>().AddModifier(modder);
                    if (start_Particle != null)
                    {
                        GameObject go = (GameObject)Instantiate(start_Particle, other.transform.position, other.transform.rotation);
                        go.transform.parent = other.transform;
                        go.GetComponent<ParticleSystem>().Play();
                    }
                }
                else
                {
                    // modifier_Types and modifiers share indices, so the type's position finds the
                    // live instance to refresh.
                    int index = other.GetComponent<Player_CharacterController>().modifier_Types.IndexOf(mod.GetType());
                    Player_Modifier activeMod = other.GetComponent<Player_CharacterController>().modifiers[index];
                    activeMod.timeEllapsed = 0;
                }
            }
        }

        // This is a separate check rather than an else, so an object carrying both controllers
        // receives both sets.
        if (other.GetComponent<Enemy_CharacterController>())
        {
            foreach (Enemy_Modifier mod in enemy_modifiers)
            {
                if (!other.GetComponent<Enemy_CharacterController>().modifier_Types.Contains(mod.GetType()))
                {
                    Enemy_Modifier modder = Instantiate(mod);
                    modder.transform.parent = other.gameObject.transform;
                    other.GetComponent<Enemy_CharacterController>().AddModifier(modder);
                    if (start_Particle != null)
                    {
                        GameObject go = (GameObject)Instantiate(start_Particle, other.transform.position, other.transform.rotation);
                        go.transform.parent = other.transform;
                        go.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
                        go.GetComponent<ParticleSystem>().Play();
                    }
                }
                else
                {
                    int index = other.GetComponent<Enemy_CharacterController>().modifier_Types.IndexOf(mod.GetType());
                    Enemy_Modifier activeMod = other.GetComponent<Enemy_CharacterController>().modifiers[index];
                    activeMod.timeEllapsed = 0;
                }
            }
        }
    }

    /// <summary>
    /// Runs on every physics step a collider stays inside. It only refreshes modifiers and never
    /// adds them, so a modifier that ends while the target is inside returns only on re-entry.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.GetComponent<Player_CharacterController>())
        {
            foreach (Player_Modifier mod in modifiers)
            {
                if (other.GetComponent<Player_CharacterController>().modifier_Types.Contains(mod.GetType()))
                {
                    int index = other.GetComponent<Player_CharacterController>().modifier_Types.IndexOf(mod.GetType());
                    Player_Modifier activeMod = other.GetComponent<Player_CharacterController>().modifiers[index];
                    activeMod.timeEllapsed = 0;
                }
            }
        }

        if (other.GetComponent<Enemy_CharacterController>())
        {
            foreach (Enemy_Modifier mod in enemy_modifiers)
            {
                if (other.GetComponent<Enemy_CharacterController>().modifier_Types.Contains(mod.GetType()))
                {
                    int index = other.GetComponent<Enemy_CharacterController>().modifier_Types.IndexOf(mod.GetType());
                    Enemy_Modifier activeMod = other.GetComponent<Enemy_CharacterController>().modifiers[index];
                    activeMod.timeEllapsed = 0;
                }
            }
        }
    }

    /// <summary>
    /// Nothing is removed on exit; the modifiers stay on the target and their timers simply stop
    /// being reset.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
    }


}
