using UnityEngine;

/// <summary>
/// A part held in one of the player's three weapon slots. The slot it was put in is kept in
/// weaponType, and the slot's HUD icon shows weaponHUDTexture while the weapon is equipped.
/// Primary weapons may be held in the centre slot; secondary ones only at the sides.
/// </summary>
public class CollectibleWeapon : CollectiblePart
{
	public Player_CharacterController.Weapon_Places weaponType = Player_CharacterController.Weapon_Places.NORMAL;
	public Texture2D weaponHUDTexture;
	/// <summary>
	/// Played by the player each time this weapon is taken in hand.
	/// </summary>
	public ParticleSystem[] weaponChangeParticles = new ParticleSystem[0];
	/// <summary>
	/// Whether a side slot holding this weapon may be selected now (a thrown shield, for one,
	/// cannot until it is back).
	/// </summary>
	public bool canBeEquipped = true;

	[SerializeField]
	private bool isPrimary = true;
	public bool IsPrimary
	{
		get { return isPrimary; }
	}

	public override void PartIsCollected()
	{
		SetWeaponHUD(weaponHUDTexture);
	}

	public override void PartIsCollectible()
	{
		SetWeaponHUD(null);
	}

	/// <summary>
	/// Called when the weapon is taken in hand; the player restores its meshes and states itself.
	/// </summary>
	public virtual void EnableWeapon()
	{
	}

	/// <summary>
	/// Called when the weapon is stowed; the player hides its meshes itself.
	/// </summary>
	public virtual void DisableWeapon()
	{
	}

	protected void SetWeaponHUD(Texture2D texture)
	{
		switch (weaponType)
		{
			case Player_CharacterController.Weapon_Places.LEFT:
				GUI_HUD.Instance.SetLeftWeaponHUD(texture);
				break;
			case Player_CharacterController.Weapon_Places.NORMAL:
				GUI_HUD.Instance.SetCenterWeaponHUD(texture);
				break;
			case Player_CharacterController.Weapon_Places.RIGHT:
				GUI_HUD.Instance.SetRightWeaponHUD(texture);
				break;
		}
	}
}
