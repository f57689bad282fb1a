/*
 * On Start, this head part picks two different damage types at random. While held, it adds
 * resistancesPositive to the first type's hit resistance and resistancesNegative to the second's.
 * The per-type amounts are stored when set, so the release subtracts exactly what was added, and
 * the resistanceSet flag pairs the two calls. UpdatePart applies the bonus while the part is not
 * collectible and releases it otherwise. The collectible and collected events release it first and
 * then pass on to the head base class.
 */
using UnityEngine;

public class Punk_HeadPart : HeadPart {
    public UpgradeInt resistancesPositive;
    public UpgradeInt resistancesNegative;

    /// <summary>
    /// Fixed in Start and always different from each other, so each bonus lands on its own
    /// resistance.
    /// </summary>
    private CombatSystem.Damage_Type typePositive;
    private CombatSystem.Damage_Type typeNegative;

    /// <summary>
    /// Hold the amounts actually added per resistance, so the release subtracts the same numbers
    /// even after an upgrade change.
    /// </summary>
    private int electricalGiven;
    private int physicalGiven;
    private int plasmaGiven;
    private bool resistanceSet;

    protected override IUpgradableValue[] UpgradeValues 
    { 
        get 
        { 
            var baseValues = base.UpgradeValues; 
            // This part's own two values come first, and the base values follow from index 2.
            var values = new IUpgradableValue[baseValues.Length+2];
            values[0] = resistancesPositive;
            values[1] = resistancesNegative;
            baseValues.CopyTo(values, 2);
            return values;
        } 
    }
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
        // example, both rolling 0 gives types 0 and 1.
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
        // The bonus is taken off before the base class handles the event.
        ReleaseResistance();
        base.PartIsCollectible();
    }

    public override void PartIsCollected()
    {
        ReleaseResistance();
        base.PartIsCollected();
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        // Runs on every update; the flag means the bonus is added once, not once per frame.
        if(!isCollectible)
        {
            SetResistance();
        }
        else
        {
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
            // Zeroed first so the type that gets neither bonus adds nothing and earlier amounts
            // are not reused.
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
            // than the first switch.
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
            // For example, positive ELECTRICITY 4 and negative PLASMA 1 add 0 to physical, 1 to
            // plasma and 4 to electrical.
            Level_Controller.player.physicalHitResistance    += physicalGiven;
            Level_Controller.player.plasmaHitResistance      += plasmaGiven;
            Level_Controller.player.electricalHitResistance  += electricalGiven;
            resistanceSet = true;
        }
    }
}
