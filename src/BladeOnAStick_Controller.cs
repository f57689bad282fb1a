/*
 * Holds the stick weapon's transforms, particles and upgradable stats. The attack states read the
 * stats through the getters and animate the stick, blade and tip. Collecting the part shows its
 * HUD texture in the slot chosen by weaponType, making it collectible again clears that slot, and
 * each update plays the particles only while this weapon is the player's current weapon.
 */
using UnityEngine;

public class BladeOnAStick_Controller : CollectibleWeapon {
    public Transform stick;
    public Transform blade;
    public Transform bladeTip;

    public ParticleSystem weaponParticles;

    /// <summary>
    /// Unscaled length of the stick model. The attack states divide the extended length by it to
    /// get the stick's Y scale.
    /// </summary>
    public float realStickLength = 2;

    /// <summary>
    /// The getters below return these upgradable values as plain int and float through conversions
    /// of the Upgrade types.
    /// </summary>
    public UpgradeInt damageBoost = new UpgradeInt(1, new int[] { 1, 1, 1 });
    public UpgradeFloat speedFactor = new UpgradeFloat(1, new float[] { 0f, 0.1f });
    public UpgradeFloat stickLength = new UpgradeFloat(0.9f, new float[] { 0.111f, 0f, 0.111f });
    /// <summary>
    /// Minimum hit strengths. The attack states raise their hitboxes to one of them, chosen by
    /// isStrong.
    /// </summary>
    public UpgradeStrength hitSoftStrength = new UpgradeStrength();
    public UpgradeStrength hitHardStrength = new UpgradeStrength();

    /// <summary>
    /// RocketOnAStick_Controller overrides this with the same five values in the same order,
    /// followed by two more.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[] { damageBoost, speedFactor, stickLength, hitSoftStrength, hitHardStrength };
        }
    }

    public override void PartIsCollected() {
        // A weaponType other than LEFT, NORMAL or RIGHT leaves the HUD unchanged.
        switch (weaponType) {
            case Player_CharacterController.Weapon_Places.LEFT:
                GUI_HUD.Instance.SetLeftWeaponHUD(weaponHUDTexture);
                break;
            case Player_CharacterController.Weapon_Places.NORMAL:
                GUI_HUD.Instance.SetCenterWeaponHUD(weaponHUDTexture);
                break;
            case Player_CharacterController.Weapon_Places.RIGHT:
                GUI_HUD.Instance.SetRightWeaponHUD(weaponHUDTexture);
                break;
        }
    }

    public override void PartIsCollectible() {
        switch (weaponType) {
            case Player_CharacterController.Weapon_Places.LEFT:
                GUI_HUD.Instance.SetLeftWeaponHUD(null);
                break;
            case Player_CharacterController.Weapon_Places.NORMAL:
                GUI_HUD.Instance.SetCenterWeaponHUD(null);
                break;
            case Player_CharacterController.Weapon_Places.RIGHT:
                GUI_HUD.Instance.SetRightWeaponHUD(null);
                break;
        }
    }

    public override void UpdatePart() {
        base.UpdatePart();

        if (weaponParticles != null) {
            // Checked on every update so the particles follow weapon switches. The isPlaying
            // guards keep the particles from being restarted or stopped again.
            if (Level_Controller.player.current_Weapon == this) {
                if (!weaponParticles.isPlaying) {
                    weaponParticles.Play();
                }
            } else {
                if (weaponParticles.isPlaying) {
                    weaponParticles.Stop();
                }
            }
        }
    }

    public int GetDamageBoost() {
        return damageBoost;
    }

    public float GetSpeedFactor() {
        return speedFactor;
    }

    public float GetStickLength() {
        return this.stickLength;
    }

}
