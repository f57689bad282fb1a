/*
 * Glove weapon part that gives the glove attack states an upgradable damage bonus, speed factor
 * and damage type through its getters. Every part update drives the glove particle effects. They
 * play only while the part is collected, is the player's current weapon and has the showParticles
 * upgrade on; otherwise they stop. When the part is collected but is not the current weapon, it
 * also moves the player off this weapon's first state if the player is walking in it.
 */
using UnityEngine;

public class ChampionshipGlobes_Controller : CollectibleWeapon
{
    [EnumFlagsAttribute][SerializeField]
    public CharacterState.StateType attackStates;
    public UpgradeInt damageBoost;
    public UpgradeFloat speedFactor;
    public UpgradeDamage damageType;

    public UpgradeBool showParticles = new UpgradeBool(false, new bool[] { false, true });
    public ParticleSystem[] gloveParticles;
    

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { 
                damageBoost, 
                speedFactor, 
                damageType, 
                showParticles 
            };
        }
    }

    public CombatSystem.Damage_Type GetDamageType()
    {
        return (UpgradeValue<CombatSystem.Damage_Type>)(damageType);
    }

    public virtual int GetDamageBoost()
    {
        return (UpgradeValue<int>)(damageBoost);
    }

    public float GetSpeedFactor()
    {
        return (UpgradeValue<float>)(speedFactor);
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (!isCollectible)
        {
            if (Level_Controller.player.current_Weapon == this)
            {
                if ((UpgradeValue<bool>)(showParticles))
                {
                    foreach (ParticleSystem temp in gloveParticles)
                    {
                        if (!temp.isPlaying)
                        {
                            // Simulate with restart resets a stopped system before Play, so it
                            // starts fresh; Play(false) leaves child particle systems alone.
                            temp.Simulate(0.0005f, true);
                        }
                        temp.Play(false);
                    }
                }
                else
                {
                    foreach (ParticleSystem temp in gloveParticles)
                    {
                        if (temp.isPlaying)
                        {
                            temp.Stop();
                        }
                    }
                }
            }
            else if (Level_Controller.player.current_Weapon != this)
            {
                // StateList[0] is this part's first state. If the player is still walking in it
                // while another weapon is current, SetWalk replaces it.
                if (Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK && Level_Controller.player.currentState == StateList[0]) {
                    Level_Controller.player.SetWalk();
                }
                foreach (ParticleSystem temp in gloveParticles)
                {
                    if (temp.isPlaying)
                    {
                        temp.Stop();
                    }
                }
            }
        }
        else
        {
            foreach (ParticleSystem temp in gloveParticles)
            {
                if (temp.isPlaying)
                {
                    temp.Stop();
                }
            }
        }
    }
}
