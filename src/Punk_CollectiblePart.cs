/*
 * On Start, picks two different damage types at random. While held, it adds resistancesPositive to
 * the first type's hit resistance and resistancesNegative to the second's. SetResistance records
 * what went to each of physical, plasma and electrical, so ReleaseResistance can subtract exactly
 * that, and the resistanceSet flag pairs the two calls. UpdatePart applies the bonus while the
 * part is not collectible and releases it otherwise, and the collectible and collected events also
 * release it.
 */
using UnityEngine;

public class Punk_CollectiblePart : CollectiblePart {
    public UpgradeInt resistancesPositive;
    public UpgradeInt resistancesNegative;

    /// <summary>
    /// Chosen once in Start and kept for the part's lifetime; the two types always differ.
    /// </summary>
    private CombatSystem.Damage_Type typePositive;
    private CombatSystem.Damage_Type typeNegative;

    private int electricalGiven;
    private int physicalGiven;
    private int plasmaGiven;
    private bool resistanceSet;
    protected override IUpgradableValue[] UpgradeValues 
    { get { return new IUpgradableValue[] {resistancesPositive, resistancesNegative}; }  }

    void Start()
    {
        int type1 = Random.Range(0, 3);
        if(type1 == 3)
        {
            type1 = 2;
        }
        int type2 = Random.Range(0,3);
        if(type2 == 3)
        {
            type2 = 2;
        }
        // On a clash the second type is moved: 0 becomes 1, 1 becomes 0 and 2 becomes 1. For
        // example, both rolling 2 gives types 2 and 1.
        if(type2 == type1)
        {
            switch(type2)
            {
                case 0:
                    type2 = 1;
                break;
                case 1:
                    type2 = 0;
                break;
                case 2:
                    type2 = 1;
                break;
            }
        }
        typePositive = (CombatSystem.Damage_Type)type1;
        typeNegative = (CombatSystem.Damage_Type)type2;
    }

    public override void PartIsCollectible()
    {
        ReleaseResistance();
    }

    public override void PartIsCollected()
    {
        ReleaseResistance();
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if(!isCollectible)
        {
            SetResistance();
        }
        else{
            ReleaseResistance();
        }
    }

    void ReleaseResistance()
    {
        if(resistanceSet)
        {
            Level_Controller.player.physicalHitResistance    -= physicalGiven;
            Level_Controller.player.plasmaHitResistance      -= plasmaGiven;
            Level_Controller.player.electricalHitResistance  -= electricalGiven;
            resistanceSet = false;
        }
    }
    void SetResistance()
    {
        if(!resistanceSet)
        {
            // Zeroed first so the type that gets neither bonus contributes nothing and amounts
            // from an earlier set are not reused.
            electricalGiven = 0;
            physicalGiven = 0;
            plasmaGiven = 0;
            switch(typePositive)
            {
                case CombatSystem.Damage_Type.PHYSICAL:
                    physicalGiven = (int)resistancesPositive;
                break;
                case CombatSystem.Damage_Type.ELECTRICITY:
                    electricalGiven = (int)resistancesPositive;
                break;
                case CombatSystem.Damage_Type.PLASMA:
                    plasmaGiven = (int)resistancesPositive;
                break;
            }
            // Runs after the positive switch; because the types differ, it fills a different field
            // and does not overwrite the first.
            switch(typeNegative)
            {
                case CombatSystem.Damage_Type.PHYSICAL:
                    physicalGiven = (int)resistancesNegative;
                break;
                case CombatSystem.Damage_Type.ELECTRICITY:
                    electricalGiven = (int)resistancesNegative;
                break;
                case CombatSystem.Damage_Type.PLASMA:
                    plasmaGiven = (int)resistancesNegative;
                break;
            }
            // Each resistance gets only its own stored amount. For example, positive PLASMA 3 and
            // negative PHYSICAL 2 add 2 to physical, 3 to plasma and 0 to electrical.
            Level_Controller.player.physicalHitResistance    += physicalGiven;
            Level_Controller.player.plasmaHitResistance      += plasmaGiven;
            Level_Controller.player.electricalHitResistance  += electricalGiven;
            resistanceSet = true;
        }
    }
}
