/// <summary>
/// Base of the parts worn on the head. A head brings no upgrade values of its own: each head lists
/// its values and appends base.UpgradeValues, which here is empty (CollectiblePart's would only
/// warn).
/// </summary>
public class HeadPart : CollectiblePart
{
	protected override IUpgradableValue[] UpgradeValues
	{
		get { return new IUpgradableValue[0]; }
	}
}
