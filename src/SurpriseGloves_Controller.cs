/*
 * Championship gloves that roll a random damage type each time the player enters one of the states
 * in StateList. They show the matching left and right particles and write that type onto every
 * attack of each listed state the player passes through. The roll stays fixed until the player
 * leaves the listed states, which clears the roll and the state memory and stops particle
 * emission.
 */
using System;
using System.Linq;

using UnityEngine;
using static CombatSystem;

public class SurpriseGloves_Controller : ChampionshipGlobes_Controller
{
    Damage_Type typeToSet;
    /// <summary>
    /// typeSet keeps one roll across consecutive listed states, and lastStateSet makes the attack
    /// rewrite happen once per state change.
    /// </summary>
    bool typeSet = false;
    CharacterState lastStateSet = null;

    ParticleSystem currentParticleL;
    ParticleSystem currentParticleR;

    public ParticleSystem plasmaparticlesL;
    public ParticleSystem plasmaparticlesR;

    public ParticleSystem electricalparticlesL;
    public ParticleSystem electricalparticlesR;

    // Use this for initialization
    void Start()
    {
        partType = PartType.WEAPON;

        // All four systems start with emission off, so switching types later only toggles
        // emission.
        plasmaparticlesL.Play();
        plasmaparticlesR.Play();
        electricalparticlesL.Play();
        electricalparticlesR.Play();

        plasmaparticlesL.enableEmission = false;
        plasmaparticlesR.enableEmission = false;
        electricalparticlesL.enableEmission = false;
        electricalparticlesR.enableEmission = false;
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (!isCollectible)
        {
            if (pbUtil.Contains(StateList, Level_Controller.player.currentState))
            {
                if (!typeSet)
                {
                    // The previous type's particles stop emitting before a new roll, so only one
                    // pair shows.
                    if (currentParticleL)
                    {
                        currentParticleL.enableEmission = false;
                    }
                    if (currentParticleR)
                    {
                        currentParticleR.enableEmission = false;
                    }

                    //new attack type logic
                    typeToSet = (Damage_Type)UnityEngine.Random.Range(0, 3);
                    typeSet = true;
                    // The int overload of Random.Range excludes the upper bound, so the roll is
                    // enum value 0, 1 or 2, and PHYSICAL leaves both particle slots empty.
                    switch (typeToSet)
                    {
                        case Damage_Type.ELECTRICITY:
                            currentParticleL = electricalparticlesL;
                            currentParticleR = electricalparticlesR;
                            break;
                        case Damage_Type.PLASMA:
                            currentParticleL = plasmaparticlesL;
                            currentParticleR = plasmaparticlesR;
                            break;
                        case Damage_Type.PHYSICAL:
                            currentParticleL = null;
                            currentParticleR = null;
                            break;
                    }
                    if (currentParticleL)
                    {
                        currentParticleL.enableEmission = true;
                    }
                    if (currentParticleR)
                    {
                        // The right-hand system is stopped and replayed, restarting it before
                        // emission resumes.
                        currentParticleR.Stop();
                        currentParticleR.Play();
                        currentParticleR.enableEmission = true;
                    }
                }

                // Comparing with the last state written avoids rewriting the attacks every frame
                // while a state lasts.
                if (lastStateSet != Level_Controller.player.currentState)
                {
                    lastStateSet = Level_Controller.player.currentState;
                    foreach (Player_Attack attack in Level_Controller.player.currentState.attacks)
                    {
                        attack.attack_Type = typeToSet;
                    }
                }
            }
            else
            {
                // Clearing lastStateSet makes the attacks be rewritten when the player re-enters
                // even the same state.
                lastStateSet = null;
                typeSet = false;
                if (currentParticleR)
                {
                    currentParticleR.enableEmission = false;
                }
                if (currentParticleL)
                {
                    currentParticleL.enableEmission = false;
                }
            }

        }
    }
}
