/// <summary>
/// Logical buttons for movement, camera, combat, weapons and menus, numbered from Forward at 0 to
/// MenuCancel at 24.
/// </summary>
public enum InputButton
{
    Forward,
    Backward,
    Left,
    Right,
    CameraUp,
    CameraDown,
    CameraLeft,
    CameraRight,
    Jump,
    Evade,
    Run,
    AttackSoft,
    AttackHard,
    WeaponLeft,
    WeaponRight,
    WeaponCentre,
    MenuBack,
    MenuStart,
    MenuUp,
    MenuDown,
    MenuLeft,
    MenuRight,
    CameraAction,
    MenuAccept,
    MenuCancel
}
