/// <summary>
/// Value whose upgrade levels are switched on or off by level number.
/// </summary>
public interface IUpgradableValue
{
    void ActivateLevel(int level);

    void DeactivateLevel(int level);
}
