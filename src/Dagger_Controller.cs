/*
 * Extends the katana upgrades with a backstab damage boost, appended as the last entry after the
 * base values, and gives the dagger attack states its current amount.
 */
using UnityEngine;

public class Dagger_Controller : Katana_Controller {

	public UpgradeInt backstabBoost = new UpgradeInt(3, 0, 1, 1);

	protected override IUpgradableValue[] UpgradeValues {
		get {
			IUpgradableValue[] baseValues = base.UpgradeValues;

			IUpgradableValue[] cmbndValues = new IUpgradableValue[1+baseValues.Length];
			baseValues.CopyTo(cmbndValues, 0);
			cmbndValues[cmbndValues.Length-1] = backstabBoost;
			return cmbndValues;
		}
	}

	public int GetBackStabBoost(){
		return backstabBoost;
	}
}
