/// <summary>
/// Equipment slots, numbered from Character at 0 through Legs at 7.
/// </summary>
public enum EquipmentSlot
{
    Character = 0,
    WeaponLeft,
    WeaponMain,
    WeaponRight,
    Head,
    Body,
    Arms,
    Legs
};
