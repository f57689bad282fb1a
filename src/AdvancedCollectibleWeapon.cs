using UnityEngine;

/// <summary>
/// A weapon whose upgrades give its attacks a damage boost, a speed factor, a damage type and up to
/// three specials that unlock attacks (AdvancedWeaponAttack.needsSpecial1..3). The launch kinds
/// tell a launched projectile which attack threw it.
/// </summary>
public class AdvancedCollectibleWeapon : CollectibleWeapon
{
	public const int CENTER_LAUNCH = 0;
	public const int ALT_LAUNCH = 1;
	public const int GROUND_LAUNCH = 2;
	public const int GROUND_SLAM_LAUNCH = 3;

	public UpgradeInt damageBoost = new UpgradeInt(0);
	public UpgradeFloat speedFactor = new UpgradeFloat(1);
	public UpgradeDamage damageType = new UpgradeDamage(CombatSystem.Damage_Type.PHYSICAL);
	public UpgradeBool specialActivated1 = new UpgradeBool(false);
	public UpgradeBool specialActivated2 = new UpgradeBool(false);
	public UpgradeBool specialActivated3 = new UpgradeBool(false);

	protected override IUpgradableValue[] UpgradeValues
	{
		get
		{
			return new IUpgradableValue[] { damageBoost, speedFactor, damageType,
				specialActivated1, specialActivated2, specialActivated3 };
		}
	}

	public int GetDamageBoost()
	{
		return damageBoost;
	}

	public float GetSpeedFactor()
	{
		return speedFactor;
	}

	public CombatSystem.Damage_Type GetDamageType()
	{
		return damageType;
	}
}
