/*
 * Gives the player bonus hit resistance to one damage type while the player is in chosen states.
 * On awake it picks one of three damage types at random. It keeps that type's left and right
 * effect objects, destroys the other four, and sets the matching descriptor and HUD textures.
 * Collection stores the upgraded resistance in the field for the chosen type and zero in the other
 * two. Each part update then adds those amounts to the player or takes them back, and
 * resistanceSet makes sure they are added at most once before being removed.
 */
using UnityEngine;

public class Bracer_Controller : CollectiblePart {
    /// <summary>
    /// Flag mask of player state types; the resistance bonus is applied only while the player's
    /// current state type is one of these.
    /// </summary>
    [EnumFlagsAttribute][SerializeField]
    public CharacterState.StateType statesToEnhance;
    Player_CharacterController player;
    
    public CombatSystem.Damage_Type type;

    public GameObject LeftPlasma;
    public GameObject LeftPhysical;
    public GameObject LeftElectricity;
    public GameObject RightPlasma;
    public GameObject RightPhysical;
    public GameObject RightElectricity;

    public Texture2D plasmaHUD;
    public Texture2D plasmaHUDSelect;
    public Texture2D electricalHUD;
    public Texture2D electricalHUDSelect;
    public Texture2D physicalHUD;
    public Texture2D physicalHUDSelect;


    /// <summary>
    /// Amounts this part adds to the player's resistances when applied. ReleaseResistance subtracts
    /// these same fields, so they must not change while resistanceSet is true.
    /// </summary>
    int PhysicalResistance = 1;
    int ElectricalResistance = 1;
    int PlasmaResistance = 1;
    bool resistanceSet = false;


    public UpgradeInt resistances;

    public string physicalLevelZeroDescriptor;
    public string electricalLevelZeroDescriptor;
    public string plasmaLevelZeroDescriptor;

    
    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { 
                resistances
            };
        }
    }

    protected override void DoAwake()
    {
        // The integer overload excludes the upper bound, so chance is 0, 1 or 2, cast straight to
        // a Damage_Type value.
        int chance = Random.Range(0, 3);
        if (chance == 3)
        {
            chance = 2;
        }
        type = (CombatSystem.Damage_Type)chance;
        switch ((CombatSystem.Damage_Type)chance)
        {
            case CombatSystem.Damage_Type.PHYSICAL:
                descriptor = physicalLevelZeroDescriptor;
                upperPickupMessage = physicalHUDSelect;
                indicatorTexture = physicalHUD;

                Object.DestroyImmediate(LeftPlasma);
                Object.DestroyImmediate(RightPlasma);
                Object.DestroyImmediate(LeftElectricity);
                Object.DestroyImmediate(RightElectricity);
                break;
            case CombatSystem.Damage_Type.PLASMA:
                descriptor = plasmaLevelZeroDescriptor;
                upperPickupMessage = plasmaHUDSelect;
                indicatorTexture = plasmaHUD;

                Object.DestroyImmediate(LeftPhysical);
                Object.DestroyImmediate(RightPhysical);
                Object.DestroyImmediate(LeftElectricity);
                Object.DestroyImmediate(RightElectricity);
                break;
            case CombatSystem.Damage_Type.ELECTRICITY:
                descriptor = electricalLevelZeroDescriptor;
                upperPickupMessage = electricalHUDSelect;
                indicatorTexture = electricalHUD;

                Object.DestroyImmediate(LeftPlasma);
                Object.DestroyImmediate(RightPlasma);
                Object.DestroyImmediate(LeftPhysical);
                Object.DestroyImmediate(RightPhysical);
                break;
        }
        base.DoAwake();
    }

    public override void PartIsCollected()
    {
        player = transform.parent.GetComponent<Player_CharacterController>();
        // Removes any bonus still applied before the per-type fields are overwritten, so the later
        // subtraction matches what was added. For example, with a resistances value of 2 and type
        // PLASMA, the fields become 0 physical, 2 plasma and 0 electrical.
        ReleaseResistance();
        switch (type)
        {
            case CombatSystem.Damage_Type.PHYSICAL:
                PhysicalResistance = (int)(UpgradeValue<int>)(resistances);
                ElectricalResistance = 0;
                PlasmaResistance = 0;
                break;
            case CombatSystem.Damage_Type.PLASMA:
                PhysicalResistance = 0;
                ElectricalResistance = 0;
                PlasmaResistance = (int)(UpgradeValue<int>)(resistances);
                break;
            case CombatSystem.Damage_Type.ELECTRICITY:
                PhysicalResistance = 0;
                ElectricalResistance = (int)(UpgradeValue<int>)(resistances);
                PlasmaResistance = 0;
                break;
        }
        ReleaseResistance();
    }

    public override void PartIsCollectible()
    {
        // Takes the bonus back when the part becomes collectible again; the player reference is
        // kept.
        ReleaseResistance();
    }

    void ReleaseResistance()
    {
        if (resistanceSet)
        {
            player.physicalHitResistance = player.physicalHitResistance - PhysicalResistance;
            player.plasmaHitResistance = player.plasmaHitResistance - PlasmaResistance;
            player.electricalHitResistance = player.electricalHitResistance - ElectricalResistance;
            resistanceSet = false;
        }
    }
    void SetResistance()
    {
        if (!resistanceSet)
        {
            player.physicalHitResistance = player.physicalHitResistance + PhysicalResistance;
            player.plasmaHitResistance = player.plasmaHitResistance + PlasmaResistance;
            player.electricalHitResistance = player.electricalHitResistance + ElectricalResistance;
            resistanceSet = true;
        }
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        // Applies the bonus only while the part is collected, a player is known and the player's
        // state type is in statesToEnhance. Any other update removes it, so leaving such a state
        // drops the resistance on the next update.
        if (!isCollectible && player && FlagsHelper.IsSet(statesToEnhance, player.currentState.stateType))
        {
            SetResistance();
        }
        else
        {
            ReleaseResistance();
        }
    }

}
