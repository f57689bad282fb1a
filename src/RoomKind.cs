/// <summary>
/// Room categories, numbered from Normal at 0 to Secret at 3.
/// </summary>
public enum RoomKind
{
    Normal,
    Boss,
    Pickup,
    Secret
};
