/*
 * Drives the menu that opens when the player picks up a collectible part. PickupWeapon or
 * PickupBodypart stores the part in pickedPart and shows one of two button sets: the left, centre
 * and right weapon slots, or the head, body, arms and legs slots. Each set gets its icons,
 * navigation, first selection and dimming before Show. The drop and scrap buttons are shared by
 * both sets. The Equip, Drop and Scrap actions read pickedPart and then null it, so each one must
 * follow a Pickup call. UpdateButtonDescription explains the selected button and paints a heart
 * row for scrap, which DoHide clears again.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavoVio.Extensions.NGUI;

public class PickupMenu : Menu {
	/// <summary>
	/// Hides the parent of the description label, so the label and the heart row go together, and
	/// destroys the heart sprites before the base Menu hide runs.
	/// </summary>
	protected override void DoHide () {
		buttonDescriptionLabel.transform.parent.gameObject.SetActive (false);
		CleanHearts ();
		base.DoHide ();
	}

	#region Parts
	/// <summary>
	/// Gets the LabelTranslator on the description label, adding one on first use if the object has
	/// none. Later reads return the same component.
	/// </summary>
	private LabelTranslator PartDescriptionSubs {
		get {
			LabelTranslator result = partDescription.GetComponent <LabelTranslator> ();
			if (result == null) {
				result = partDescription.gameObject.AddComponent <LabelTranslator> ();
			}

			return result;
		}
	}

	/// <summary>
	/// Uses the same add-on-first-use lookup, here for the part-type title label.
	/// </summary>
	private LabelTranslator PartTypeSubs {
		get {
			LabelTranslator result = partLabelType.GetComponent <LabelTranslator> ();
			if (result == null) {
				result = partLabelType.gameObject.AddComponent <LabelTranslator> ();
			}

			return result;
		}
	}

	/// <summary>
	/// Holds the part being offered. It is set by both Pickup methods and nulled by every action,
	/// and the actions and the scrap description dereference it.
	/// </summary>
	private CollectiblePart pickedPart;
	public UISprite titleSprite;
	public UILabel partDescription;
		
	/// <summary>
	/// These are the weapon slot buttons and their icons. Only EnableWeaponSlots activates them.
	/// </summary>
	public UIButtonKeys leftButton;
	public UISprite leftIcon;
	public UIButtonKeys centreButton;
	public UISprite centreIcon;
	public UIButtonKeys rightButton;
	public UISprite rightIcon;
	
	/// <summary>
	/// These are the body slot buttons and their icons. Only EnableBodySlots activates them.
	/// </summary>
	public UIButtonKeys headButton;
	public UISprite headIcon;
	public UIButtonKeys bodyButton;
	public UISprite bodyIcon;
	public UIButtonKeys armsButton;
	public UISprite armsIcon;
	public UIButtonKeys legsButton;
	public UISprite legsIcon;

	/// <summary>
	/// Drop and scrap are present in both modes. When unavailable, only their labels are dimmed,
	/// not their buttons.
	/// </summary>
	public UIButtonKeys dropButton;
	public UILabel dropLabel;
	public UIButtonKeys scuttleButton;
	public UILabel scuttleLabel;

	public UILabel partLabelType;
	#endregion

	#region Scrap
	[SerializeField]
	private UILabel buttonDescriptionLabel;
	/// <summary>
	/// Uses the same add-on-first-use lookup, for the text that describes the selected button.
	/// </summary>
	private LabelTranslator ButtonDescriptionSubs {
		get {
			LabelTranslator result = buttonDescriptionLabel.GetComponent <LabelTranslator> ();
			if (result == null) {
				result = buttonDescriptionLabel.gameObject.AddComponent <LabelTranslator> ();
			}

			return result;
		}
	}

	/// <summary>
	/// Container widget for the heart row. Heart sprites are parented and anchored to it, and its
	/// alpha shows or hides the whole row.
	/// </summary>
	[SerializeField]
	private UIWidget buttonDescriptionHearts;

	/// <summary>
	/// The sprite names shown when a slot is empty come from these textures' names, so the icons'
	/// atlas needs sprites with matching names.
	/// </summary>
	public Texture2D noLeftWeapon;
	public Texture2D noCentreWeapon;
	public Texture2D noRightWeapon;
	
	public Texture2D noHead;
	public Texture2D noBody;
	public Texture2D noArms;
	public Texture2D noLegs;

	[SerializeField]
	private UISprite heartPrefab;

	/// <summary>
	/// This is the heart sprite that is currently shown. heartHalfDisplayed is the single
	/// half-filled one, kept apart from the full hearts so it can be added or removed on its own.
	/// </summary>
	private UISprite heartHalfDisplayed;
	private List <UISprite> heartSpritesDisplayed = new List <UISprite> ();

	/// <summary>
	/// This alpha is applied to icons and labels of options that are not offered in the current
	/// configuration.
	/// </summary>
	[SerializeField]
	private float disabledButtonAlpha = 0.5f;
	#endregion

	#region Weapons
	/// <summary>
	/// Opens the menu for a weapon. The three current weapons may be null, and a null weapon shows
	/// that slot's placeholder icon.
	/// </summary>
	public void PickupWeapon (CollectibleWeapon weapon, CollectibleWeapon leftWeapon, CollectibleWeapon centreWeapon, CollectibleWeapon rightWeapon) {
		gameObject.SetActive (true);
		buttonDescriptionLabel.transform.parent.gameObject.SetActive (true);
		// Clears text left over from the last time the menu was open, until the next
		// UpdateButtonDescription call.
		buttonDescriptionLabel.text = string.Empty;

		pickedPart = weapon;

		PartTypeSubs.Text = weapon.IsPrimary ? "{Menu_Pickup_Title_Weapon_Primary}" : "{Menu_Pickup_Title_Weapon_Secondary}";
		PartDescriptionSubs.Text = weapon.descriptor;
		titleSprite.spriteName = weapon.upperPickupMessage.name;

		EnableWeaponSlots ();

		leftButton.gameObject.SetActive (true);
		leftIcon.spriteName = leftWeapon != null ? leftWeapon.indicatorTexture.name : noLeftWeapon.name;
		
		centreButton.gameObject.SetActive (true);
		centreIcon.spriteName = centreWeapon != null ? centreWeapon.indicatorTexture.name : noCentreWeapon.name;
		
		rightButton.gameObject.SetActive (true);
		rightIcon.spriteName = rightWeapon != null ? rightWeapon.indicatorTexture.name : noRightWeapon.name;

		// Chooses a mode. A primary weapon with an empty centre can only go to the centre. A
		// primary weapon with a filled centre can go to any slot. A secondary weapon is offered
		// only the left and right slots.
		if (weapon.IsPrimary) {
			if (centreWeapon == null) {
				ConfigureWeaponMainOnly ();
			} else {
				ConfigureWeaponAll (leftWeapon, centreWeapon, rightWeapon);
			}
		} else {
			ConfigureWeaponSidesOnly (leftWeapon, centreWeapon, rightWeapon);
		}

		Show ();
	}
	
	/// <summary>
	/// The centre button gets null for every neighbour and starts selected. Every other option is
	/// dimmed, so the only choice offered is equipping into the centre.
	/// </summary>
	private void ConfigureWeaponMainOnly () {
		centreButton.SetNavigation (null, null, null, null);

		leftButton.startsSelected = false;
		centreButton.startsSelected = true;
		rightButton.startsSelected = false;
		dropButton.startsSelected = false;
		scuttleButton.startsSelected = false;
		
		leftIcon.alpha = disabledButtonAlpha;
		centreIcon.alpha = 1f;
		rightIcon.alpha = disabledButtonAlpha;
		
		dropLabel.alpha = disabledButtonAlpha;
		scuttleLabel.alpha = disabledButtonAlpha;
	}
	
	/// <summary>
	/// Wires directional navigation between all three slots and the drop and scrap buttons, with
	/// every option at full alpha.
	/// </summary>
	private void ConfigureWeaponAll (CollectiblePart currentLeft, CollectiblePart currentCentre, CollectiblePart currentRight) {
		leftButton.SetNavigation (rightButton, centreButton, scuttleButton, scuttleButton);
		centreButton.SetNavigation (leftButton, rightButton, scuttleButton, scuttleButton);
		rightButton.SetNavigation (centreButton, leftButton, dropButton, dropButton);
		dropButton.SetNavigation (scuttleButton, scuttleButton, rightButton, rightButton);
		scuttleButton.SetNavigation (dropButton, dropButton, centreButton, centreButton);

		// Despite the names, each flag is true when that slot is empty. For example, if left is
		// empty and centre and right are filled, haveCentre is false and haveLeft is true, so left
		// starts selected. An empty centre always wins. If all three slots are filled, drop starts
		// selected.
		bool haveLeft = currentLeft == null;
		bool haveCentre = currentCentre == null;
		bool haveRight = currentRight == null;
		leftButton.startsSelected = !haveCentre && haveLeft;
		centreButton.startsSelected = haveCentre;
		rightButton.startsSelected = !haveCentre && !haveLeft && haveRight;
		dropButton.startsSelected = !haveCentre && !haveLeft && !haveRight;
		scuttleButton.startsSelected = false;
		
		leftIcon.alpha = 1f;
		centreIcon.alpha = 1f;
		rightIcon.alpha = 1f;
		dropLabel.alpha = 1f;
		scuttleLabel.alpha = 1f;
	}
	
	/// <summary>
	/// Wires navigation between left, right, drop and scrap, leaving out the centre, and dims the
	/// centre icon.
	/// </summary>
	private void ConfigureWeaponSidesOnly (CollectibleWeapon currentLeft, CollectibleWeapon currentCentre, CollectibleWeapon currentRight) {
		leftButton.SetNavigation (rightButton, rightButton, scuttleButton, scuttleButton);
		rightButton.SetNavigation (leftButton, leftButton, dropButton, dropButton);
		dropButton.SetNavigation (scuttleButton, scuttleButton, rightButton, rightButton);
		scuttleButton.SetNavigation (dropButton, dropButton, leftButton, leftButton);

		// Each flag is true when that side slot is empty. An empty left is chosen first, then an
		// empty right, and if both are filled the menu starts on drop.
		bool haveLeft = currentLeft == null;
		bool haveRight = currentRight == null;
		leftButton.startsSelected = haveLeft;
		centreButton.startsSelected = false;
		rightButton.startsSelected = !haveLeft && haveRight;
		dropButton.startsSelected = !haveLeft && !haveRight;
		scuttleButton.startsSelected = false;
		
		leftIcon.alpha = 1f;
		centreIcon.alpha = disabledButtonAlpha;
		rightIcon.alpha = 1f;
		dropLabel.alpha = 1f;
		scuttleLabel.alpha = 1f;
	}
	#endregion
	
	#region Body parts
	/// <summary>
	/// Opens the menu for a head, body, arms or legs part. currentParts lists what the player
	/// wears, and its entries are read without null checks.
	/// </summary>
	public void PickupBodypart (CollectiblePart part, CollectiblePart[] currentParts, string defaultSpriteName) {
		gameObject.SetActive (true);
		buttonDescriptionLabel.transform.parent.gameObject.SetActive (true);
		buttonDescriptionLabel.text = string.Empty;

		pickedPart = part;
		
		PartDescriptionSubs.Text = part.descriptor;
		titleSprite.spriteName = part.upperPickupMessage.name;

		// Switches to the body slot buttons before the icons and navigation for those buttons are
		// set.
		EnableBodySlots ();
		
		UpdateBodyIcons (currentParts);
		CollectiblePart currentPart = null;
		// Finds the worn part of the same type as the pick. If several match, the last one wins.
		// It stays null if none matches.
		for (int i = 0; i < currentParts.Length; i ++) {
			if (currentParts [i].partType == part.partType) {
				currentPart = currentParts [i];
			}
		}

		switch (pickedPart.partType) {
			case CollectiblePart.PartType.HEAD:
				ConfigureHead (currentPart);
				break;
			case CollectiblePart.PartType.BODY:
				ConfigureBody (currentPart);
				break;
			case CollectiblePart.PartType.ARM:
				ConfigureArms (currentPart);
				break;
			case CollectiblePart.PartType.LEG:
				ConfigureLegs (currentPart);
				break;
			// Any other type, such as a weapon, stops the method here and the menu is not shown.
			default:
				throw new System.InvalidOperationException ("Invalid part type for pickup menu: " + pickedPart.partType);
		}

		// When the matching slot is already filled, drop starts selected. Otherwise the Configure
		// call has already set that slot to start selected.
		dropButton.startsSelected = currentPart != null;
		scuttleButton.startsSelected = false;
		dropLabel.alpha = 1f;
		scuttleLabel.alpha = 1f;

		Show ();
	}
	
	/// <summary>
	/// Titles the menu for a head, links the head button with drop and scrap, and starts on the
	/// head only when no head is worn. The other three body slots are dimmed. The Configure methods
	/// for body, arms and legs follow the same pattern.
	/// </summary>
	private void ConfigureHead (CollectiblePart currentHead) {
		PartTypeSubs.Text = "{Menu_Pickup_Title_Head}";
		headButton.SetNavigation (dropButton, scuttleButton, dropButton, dropButton);
		dropButton.SetNavigation (scuttleButton, headButton, headButton, headButton);
		scuttleButton.SetNavigation (headButton, dropButton, headButton, headButton);

		headButton.startsSelected = currentHead == null;
		bodyButton.startsSelected = false;
		armsButton.startsSelected = false;
		legsButton.startsSelected = false;
		
		headIcon.alpha = 1f;
		bodyIcon.alpha = disabledButtonAlpha;
		armsIcon.alpha = disabledButtonAlpha;
		legsIcon.alpha = disabledButtonAlpha;
	}
	
	/// <summary>
	/// This is the body version. Its own button links to scrap in three directions, where the other
	/// three parts link to drop.
	/// </summary>
	private void ConfigureBody (CollectiblePart currentBody) {
		PartTypeSubs.Text = "{Menu_Pickup_Title_Body}";
		bodyButton.SetNavigation (dropButton, scuttleButton, scuttleButton, scuttleButton);
		dropButton.SetNavigation (scuttleButton, bodyButton, bodyButton, bodyButton);
		scuttleButton.SetNavigation (bodyButton, dropButton, bodyButton, bodyButton);

		headButton.startsSelected = false;
		bodyButton.startsSelected = currentBody == null;
		armsButton.startsSelected = false;
		legsButton.startsSelected = false;
		
		headIcon.alpha = disabledButtonAlpha;
		bodyIcon.alpha = 1f;
		armsIcon.alpha = disabledButtonAlpha;
		legsIcon.alpha = disabledButtonAlpha;
	}
	
	/// <summary>
	/// This is the arms version of the same setup.
	/// </summary>
	private void ConfigureArms (CollectiblePart currentArms) {
		PartTypeSubs.Text = "{Menu_Pickup_Title_Arms}";
		armsButton.SetNavigation (dropButton, scuttleButton, dropButton, dropButton);
		dropButton.SetNavigation (scuttleButton, armsButton, armsButton, armsButton);
		scuttleButton.SetNavigation (armsButton, dropButton, armsButton, armsButton);

		headButton.startsSelected = false;
		bodyButton.startsSelected = false;
		armsButton.startsSelected = currentArms == null;
		legsButton.startsSelected = false;
		
		headIcon.alpha = disabledButtonAlpha;
		bodyIcon.alpha = disabledButtonAlpha;
		armsIcon.alpha = 1f;
		legsIcon.alpha = disabledButtonAlpha;
	}
	
	/// <summary>
	/// This is the legs version of the same setup.
	/// </summary>
	private void ConfigureLegs (CollectiblePart currentLegs) {
		PartTypeSubs.Text = "{Menu_Pickup_Title_Legs}";
		legsButton.SetNavigation (dropButton, scuttleButton, dropButton, dropButton);
		dropButton.SetNavigation (scuttleButton, legsButton, legsButton, legsButton);
		scuttleButton.SetNavigation (legsButton, dropButton, legsButton, legsButton);

		headButton.startsSelected = false;
		bodyButton.startsSelected = false;
		armsButton.startsSelected = false;
		legsButton.startsSelected = currentLegs == null;
		
		headIcon.alpha = disabledButtonAlpha;
		bodyIcon.alpha = disabledButtonAlpha;
		armsIcon.alpha = disabledButtonAlpha;
		legsIcon.alpha = 1f;
	}

	/// <summary>
	/// Shows the weapon slots and hides the body slots. EnableBodySlots does the reverse, so
	/// exactly one set is active.
	/// </summary>
	private void EnableWeaponSlots () {
		leftButton.gameObject.SetActive (true);
		centreButton.gameObject.SetActive (true);
		rightButton.gameObject.SetActive (true);
		headButton.gameObject.SetActive (false);
		bodyButton.gameObject.SetActive (false);
		armsButton.gameObject.SetActive (false);
		legsButton.gameObject.SetActive (false);
	}

	private void EnableBodySlots () {
		leftButton.gameObject.SetActive (false);
		centreButton.gameObject.SetActive (false);
		rightButton.gameObject.SetActive (false);
		headButton.gameObject.SetActive (true);
		bodyButton.gameObject.SetActive (true);
		armsButton.gameObject.SetActive (true);
		legsButton.gameObject.SetActive (true);
	}

	/// <summary>
	/// Sets all four icons to placeholders, then overwrites each one whose type appears in
	/// currentParts. Slots absent from the array keep their placeholder.
	/// </summary>
	private void UpdateBodyIcons (CollectiblePart[] currentParts) {
		headIcon.spriteName = noHead.name;
		bodyIcon.spriteName = noBody.name;
		armsIcon.spriteName = noArms.name;
		legsIcon.spriteName = noLegs.name;

		for (int i = 0; i < currentParts.Length; i ++) {
			switch (currentParts [i].partType) {
			case CollectiblePart.PartType.HEAD:
				headIcon.spriteName = currentParts [i] != null ? currentParts [i].indicatorTexture.name : noHead.name;
				break;
			case CollectiblePart.PartType.BODY:
				bodyIcon.spriteName = currentParts [i] != null ? currentParts [i].indicatorTexture.name : noBody.name;
				break;
			case CollectiblePart.PartType.ARM:
				armsIcon.spriteName = currentParts [i] != null ? currentParts [i].indicatorTexture.name : noArms.name;
				break;
			case CollectiblePart.PartType.LEG:
				legsIcon.spriteName = currentParts [i] != null ? currentParts [i].indicatorTexture.name : noLegs.name;
				break;
			default:
				break;
			}
		}
	}
	#endregion

	#region Actions
	/// <summary>
	/// Equips the picked weapon on the left. If a weapon was already there, it moves to the right
	/// slot when that slot is empty. Otherwise it is dropped into the world.
	/// </summary>
	public void EquipLeft () {
		CollectiblePart oldPart = null;
		// Read before SetNewPart, so a displaced part is placed where the picked part lay before
		// it was equipped.
		Vector3 partPosition = pickedPart.transform.position;
		Player_CharacterController player = Level_Controller.player;

		oldPart = player.leftWeapon;
		player.SetNewPart (pickedPart, Player_CharacterController.Weapon_Places.LEFT);
		if (oldPart != null && player.rightWeapon == null) {
			oldPart.SetCollectible(partPosition);
			player.SetNewPart (oldPart, Player_CharacterController.Weapon_Places.RIGHT);
			oldPart = null;
		}
		// This part had nowhere to go. It becomes a collectible at the pickup spot and is parented
		// to the current room when there is one.
		if (oldPart != null) {
			oldPart.SetCollectible(partPosition);
			if (Level_Controller.CurrentRoom) {
				oldPart.transform.parent = Level_Controller.CurrentRoom.transform;
			}
		}
		
		pickedPart = null;
	}
	
	/// <summary>
	/// Equips the picked part in its natural slot. Body parts replace the worn part of that type,
	/// and weapons take the NORMAL place.
	/// </summary>
	public void EquipCentre () {
		CollectiblePart oldPart = null;
		Vector3 partPosition = pickedPart.transform.position;
		Player_CharacterController player = Level_Controller.player;

		switch (pickedPart.partType) {
			case CollectiblePart.PartType.HEAD:
				oldPart = player.part_head;
				player.SetNewPart (pickedPart);
				break;
			case CollectiblePart.PartType.BODY:
				oldPart = player.part_body;
				player.SetNewPart (pickedPart);
				break;
			case CollectiblePart.PartType.ARM:
				oldPart = player.part_arm;
				player.SetNewPart (pickedPart);
				break;
			case CollectiblePart.PartType.LEG:
				oldPart = player.part_leg;
				player.SetNewPart (pickedPart);
				break;
			// A displaced default weapon fills the left slot if it is empty, else the right slot.
			// Only if both are filled is it left on the ground.
			case CollectiblePart.PartType.WEAPON:
				oldPart = player.defaultWeapon;
				player.SetNewPart (pickedPart, Player_CharacterController.Weapon_Places.NORMAL);
				
				if (oldPart != null) {
					if (player.leftWeapon == null) {
						oldPart.SetCollectible(partPosition);
						player.SetNewPart (oldPart, Player_CharacterController.Weapon_Places.LEFT);
						oldPart = null;
					} else if (player.rightWeapon == null) {
						oldPart.SetCollectible(partPosition);
						player.SetNewPart (oldPart, Player_CharacterController.Weapon_Places.RIGHT);
						oldPart = null;
					}
				}
				break;
			// This type is only logged. Nothing is equipped and oldPart stays null, but pickedPart
			// is still cleared below.
			default:
				Debug.LogError ("Unsupported part type '" + pickedPart.partType + "' for pickup menu");
				break;
		}

		if (oldPart != null) {
			oldPart.SetCollectible(partPosition);
			if (Level_Controller.CurrentRoom) {
				oldPart.transform.parent = Level_Controller.CurrentRoom.transform;
			}
		}
		
		pickedPart = null;
	}
	
	/// <summary>
	/// This mirrors EquipLeft. The old right weapon moves to the left slot if that slot is empty,
	/// else it is dropped at the pickup spot.
	/// </summary>
	public void EquipRight () {
		CollectiblePart oldPart = null;
		Vector3 partPosition = pickedPart.transform.position;
		Player_CharacterController player = Level_Controller.player;

		oldPart = player.rightWeapon;
		player.SetNewPart (pickedPart, Player_CharacterController.Weapon_Places.RIGHT);
		if (oldPart != null && player.leftWeapon == null) {
			oldPart.SetCollectible(partPosition);
			player.SetNewPart (oldPart, Player_CharacterController.Weapon_Places.LEFT);
			oldPart = null;
		}
		if (oldPart != null) {
			oldPart.SetCollectible(partPosition);
			if (Level_Controller.CurrentRoom) {
				oldPart.transform.parent = Level_Controller.CurrentRoom.transform;
			}
		}
		
		pickedPart = null;
	}
	
	/// <summary>
	/// Leaves the picked part in the world where it already is, parented to the current room if
	/// there is one.
	/// </summary>
	public void Drop () {
		pickedPart.SetCollectible (pickedPart.transform.position);
		if (Level_Controller.CurrentRoom) {
			pickedPart.transform.parent = Level_Controller.CurrentRoom.transform;
		}
		pickedPart = null;
	}
	
	/// <summary>
	/// Scuttles the picked part, clears the reference and plays the scrap sound.
	/// </summary>
	public void Scrap () {
		pickedPart.Scuttle ();
		pickedPart = null;
		MainAudioController.PlaySound (Audio.SoundType.ScrapPart);
	}
	#endregion

	/// <summary>
	/// Sets the instruction text for the button that UICamera has selected. Every branch except
	/// scrap hides the heart row. If nothing matches, the label and hearts stay as they were.
	/// </summary>
	public void UpdateButtonDescription () {
		if (UICamera.selectedObject == centreButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Weapon_Main}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == leftButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Weapon_Left}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == rightButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Weapon_Right}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == headButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Head}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == bodyButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Body}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == armsButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Arms}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == legsButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Legs}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == dropButton.gameObject) {
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Drop}";
			buttonDescriptionHearts.alpha = 0f;
		} else if (UICamera.selectedObject == scuttleButton.gameObject) {
			// Shows the scrap value as hearts, with two health points per full heart. For example,
			// ScrapHealth 5 gives 2 full hearts plus a half, and 4 gives 2 full hearts and no
			// half.
			ButtonDescriptionSubs.Text = "{Menu_Pickup_Instructions_Scrap}";
			int health = pickedPart.ScrapHealth;
			int hearts = health / 2;
			bool half = (health % 2 == 1);
			PaintHearts (hearts, half);
		}
	}

	#region Hearts
	/// <summary>
	/// Destroys every heart object, full and half, and resets both trackers, so the next
	/// PaintHearts starts from nothing.
	/// </summary>
	public void CleanHearts () {
		for (int i = 0; i < heartSpritesDisplayed.Count; i ++) {
			GameObject heartGameObject = heartSpritesDisplayed[i].gameObject;
			Destroy (heartGameObject);
		}

		if (heartHalfDisplayed) {
			GameObject heartGameObject = heartHalfDisplayed.gameObject;
			Destroy (heartGameObject);
		}

		heartSpritesDisplayed.Clear ();
		heartHalfDisplayed = null;
	}

	/// <summary>
	/// Makes the heart row match the given count. It reuses sprites already shown, adds or removes
	/// full hearts at the end, and creates or destroys the single half heart. It then lays them out
	/// centred across the container.
	/// </summary>
	private void PaintHearts (int fullHearts, bool halfHeart) {
		int totalHearts = fullHearts + (halfHeart ? 1 : 0);
		while (fullHearts > heartSpritesDisplayed.Count) {
			// Add a new heart
			UISprite newHeart = AddHeart ();
			newHeart.type = UISprite.Type.Simple;
			heartSpritesDisplayed.Add (newHeart);
		}
		// Removes surplus full hearts from the end of the list, so the remaining ones keep their
		// positions in the order.
		while (fullHearts < heartSpritesDisplayed.Count) {
			UISprite lastHeart = heartSpritesDisplayed [heartSpritesDisplayed.Count - 1];
			heartSpritesDisplayed.RemoveAt (heartSpritesDisplayed.Count - 1);
			GameObject heartGameObject = lastHeart.gameObject;
			NGUITools.Destroy (lastHeart);
			Destroy (heartGameObject);
		}

		// The half heart is a Filled sprite cut to half its width from a horizontal fill. It is
		// tracked separately, so the full-heart list never contains it.
		if (halfHeart && heartHalfDisplayed == false) {
			UISprite newHeart = AddHeart ();
			newHeart.type = UISprite.Type.Filled;
			newHeart.fillAmount = 0.5f;
			newHeart.fillDirection = UISprite.FillDirection.Horizontal;
			heartHalfDisplayed = newHeart;
		} else if (halfHeart == false && heartHalfDisplayed) {
			NGUITools.Destroy (heartHalfDisplayed);
			heartHalfDisplayed = null;
		}

		// Each heart is as wide as the container is tall, given as a fraction of its width. For
		// example, a container 20 high and 100 wide gives a ratio of 0.2. With three hearts, start
		// is 0.5 - 0.3 = 0.2, so the hearts span 0.2–0.4, 0.4–0.6 and 0.6–0.8.
		float ratio = (float) buttonDescriptionHearts.height / (float) buttonDescriptionHearts.width;
		float start = 0.5f - (totalHearts * ratio / 2f);
		for (int i = 0; i < heartSpritesDisplayed.Count; i ++) {
			heartSpritesDisplayed [i].topAnchor.relative = 1f;
			heartSpritesDisplayed [i].bottomAnchor.relative = 0f;
			heartSpritesDisplayed [i].leftAnchor.relative = start;
			heartSpritesDisplayed [i].rightAnchor.relative = start + ratio;
			start += ratio;
		}
		// The half heart takes the next slot after the full hearts, and its fill cuts it visually.
		if (halfHeart) {
			heartHalfDisplayed.topAnchor.relative = 1f;
			heartHalfDisplayed.bottomAnchor.relative = 0f;
			heartHalfDisplayed.leftAnchor.relative = start;
			heartHalfDisplayed.rightAnchor.relative = start + ratio;
		}

		buttonDescriptionHearts.alpha = 1f;
	}
	
	/// <summary>
	/// Instantiates a heart from the prefab, registers it with the container's panel, parents it to
	/// the container and anchors it there. PaintHearts then sets the relative anchors.
	/// </summary>
	private UISprite AddHeart () {
		UISprite heart = GameObject.Instantiate <UISprite> (heartPrefab);
		buttonDescriptionHearts.panel.AddWidget (heart);
		heart.panel = buttonDescriptionHearts.panel;
		heart.transform.parent = buttonDescriptionHearts.transform;
		heart.transform.localPosition = Vector3.zero;
		heart.SetAnchor (buttonDescriptionHearts.gameObject);
		// One depth above the container, so each heart draws over it.
		heart.depth = buttonDescriptionHearts.depth + 1;
		heart.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		// Numbers the name by the current count of full hearts. This happens before the caller
		// adds the sprite to the list, and a half heart gets the next number too.
		heart.gameObject.name = "Heart_" + (heartSpritesDisplayed.Count + 1);
		return heart;
	}

	/// <summary>
	/// These glyph characters are used only by GetHeartsString.
	/// </summary>
	private char fullHeart = '\u0540';
	private char halfHeart = '\u0541';
	/// <summary>
	/// Builds the heart row as text instead of sprites. Each pair of health points adds one full
	/// glyph and an odd point adds a half glyph, each wrapped in an NGUI colour tag. For example,
	/// health 3 gives one full glyph and one half glyph.
	/// </summary>
	private string GetHeartsString (int health) {
		System.Text.StringBuilder result = new System.Text.StringBuilder ();
		
		int copyHealth = health;
		while (copyHealth >= 2) {
			copyHealth -= 2;
			result.Append ("[F20558]" + fullHeart + "[-]");
		}
		if (copyHealth > 0) {
			result.Append ("[F20558]" + halfHeart + "[-]");
		}
		
		return result.ToString ();
	}
	#endregion
}
