/*
 * Sound identifiers grouped as HUD, RPG, combat, projectile hit and other. Values count up from
 * zero in declaration order, so inserting an entry shifts the number of every later one.
 */
namespace Audio
{
    public enum SoundType
    {
        // HUD
        LevelUp,
        CantLevelUp,
        ChangeSelection,
        DoSelection,
        MenuUp,
        MenuDown,
        MenuWarning,

        // RPG
        HealthIncrease,
        XPPartIncrease,
        XPBucketIncrease,
        ScrapPart,

        // COMBAT
        Block,
        Scratch,
        Hit,
        Smash,
        Kill,

        // PROJECTILE HIT
        ElectricResist,
        Electric,
        ElectricWeak,
        PlasmaResist,
        Plasma,
        PlasmaWeak,
        PhysicalResist,
        Physical,
        PhysicalWeak,

        // OTHER
        ElectricExplosion,
        NormalExplosion,
        Typing,
        Death
    }
}
