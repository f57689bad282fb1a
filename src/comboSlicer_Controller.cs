/*
 * Turns hits into combo levels that raise the damage boost. Each AttackHit resets the timer, and
 * every attacksPerComboLevel hits adds one level, up to 8. UpdatePart clears the combo once
 * comboTime passes without a hit. UpdateDrawPart shows a chain texture for the current combo
 * fraction in this weapon's HUD slot.
 */
using UnityEngine;

public class comboSlicer_Controller : Katana_Controller {

	[EnumFlags]
	[SerializeField]
	public CharacterState.StateType statesToCombo;

	private int maxComboLevel = 8;
	private int currentComboLevel;

	public UpgradeInt attacksPerComboLevel;
	private int attacksDone;
	public UpgradeFloat comboTime;
	private float comboTimer;

	public Texture2D chain5;
	public Texture2D chain4;
	public Texture2D chain3;
	public Texture2D chain2;
	public Texture2D chain1;
	public Texture2D chain0;
	
	protected override IUpgradableValue[] UpgradeValues {
		get {
			// The upgradable values are the three base ones plus comboTime and
			// attacksPerComboLevel.
			return new IUpgradableValue[5] {damageBoost, speedFactor, canDoSpecialAttack, comboTime, attacksPerComboLevel};
		}
	}
	
	public override void UpdatePart() {
		base.UpdatePart();

		comboTimer += Time.deltaTime * Level_Controller.player.speedFactor;
		if(comboTimer > comboTime) {
			attacksDone = 0;
			currentComboLevel = 0;
		}
	}

	public override int GetDamageBoost() {
		// Each combo level adds 1 damage, so at level 8 the boost is damageBoost + 8.
		return damageBoost + currentComboLevel;
	}

	public override int AttackHit(Enemy_CharacterController enemy) {
		comboTimer = 0;
		attacksDone++;
		if(attacksDone >= attacksPerComboLevel) {
			// Subtracting instead of zeroing keeps any leftover hits toward the next level.
			attacksDone -= attacksPerComboLevel;
			currentComboLevel++;
			if(currentComboLevel > maxComboLevel) {
				currentComboLevel = maxComboLevel;
			}
		}
		return 0;
	}

	public override void UpdateDrawPart() {
		if(!isCollectible) {
			// Level 3 of 8 gives 0.375 and chain2, level 7 gives 0.875 and chain5, and level 0
			// gives chain0.
			float pointPositionInCombo = (float)currentComboLevel / maxComboLevel;

			Texture2D toSet;

			if(pointPositionInCombo > 0.8f) {
				toSet = chain5;
			} else if(pointPositionInCombo > 0.6f) {
				toSet = chain4;
			} else if(pointPositionInCombo > 0.4f) {
				toSet = chain3;
			} else if(pointPositionInCombo > 0.2f) {
				toSet = chain2;
			} else if(pointPositionInCombo > 0.01f) {
				toSet = chain1;
			} else {
				toSet = chain0;
			}

			switch(weaponType) {
			case Player_CharacterController.Weapon_Places.LEFT:
				GUI_HUD.Instance.SetLeftWeaponHUD(toSet);
				break;
			case Player_CharacterController.Weapon_Places.NORMAL:
				GUI_HUD.Instance.SetCenterWeaponHUD(toSet);
				break;
			case Player_CharacterController.Weapon_Places.RIGHT:
				GUI_HUD.Instance.SetRightWeaponHUD(toSet);
				break;
			}
		}
	}

}
