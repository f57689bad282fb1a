/*
 * Drives one equipment cell of the menu grid: it picks the cell's sprite from the part's lock and
 * pickup state and, when selected, writes the part's text into a shared descriptor label and
 * equips the part on the character holder. Its state lives in the unlock system under keys built
 * from the indicator texture name: "{PickedUp}" gates display, and "SeenInMenu" is set once a seen
 * part is selected. SetSprite must run before Update, since it stores the base anchors that the
 * pulse animation offsets from.
 */
using UnityEngine;

public class EquipmentButton : MonoBehaviour {
	public MenuCharacterHolder holder;
	public CollectiblePart part;
	public UISprite sprite;
	public Texture2D lockedTexture;
	public Texture2D unseenTexture;
	public UILabel descriptor;
	public Color c;
	private static bool displayAll = false;

	public static bool DisplayAll {
		get { return EquipmentButton.displayAll;}
		set {
			if (value != EquipmentButton.displayAll) {
				EquipmentButton.displayAll = value;
			}
		}
	}

	float anchorUp;
	float anchorDown;
	float anchorLeft;
	float anchorRight;
	float anchorAmountUpDown;
	float anchorAmountLeftRight;

	private float timer = 1f;
	private float time = 1f;
	private bool seen = false;
	
	public bool IsLocked()
	{
		// A cell is locked unless its part is unlocked; DisplayAll overrides this and IsSeen, so
		// every cell shows its real sprite and text.
		return !(this.part.IsUnlocked || DisplayAll);
	}

	public bool IsSeen()
	{
		return GameFlow.Unlocks.Unlock_System.GetUnlock (part.indicatorTexture.name + "{PickedUp}").unlock_value > 0 || DisplayAll;
	}

	public void SetSprite()
	{
		if (this.IsLocked ()) {
			this.sprite.spriteName = lockedTexture.name;
		} else if (!this.IsSeen ()) {
			this.sprite.spriteName = unseenTexture.name;
		} else {
			this.sprite.spriteName = part.indicatorTexture.name;
		}

		this.anchorUp = this.sprite.topAnchor.relative;
		this.anchorDown = this.sprite.bottomAnchor.relative;
		this.anchorLeft = this.sprite.leftAnchor.relative;
		this.anchorRight = this.sprite.rightAnchor.relative;

		// The pulse amplitude is a tenth of the span on each side. With left 0, right 0.2, top 1
		// and bottom 0.8 the amounts are -0.02 and 0.02, so at the peak Update moves top to 1.02
		// and bottom to 0.78, but left to 0.02 and right to 0.18: the cell stretches taller and
		// narrower.
		this.anchorAmountUpDown = (anchorUp - anchorDown) / 10;
		this.anchorAmountLeftRight = (anchorLeft - anchorRight) / 10;
	}

	/// <summary>
	/// The grid wires this up as the select handler, and it acts only when the cell gains selection
	/// (b true). Equipment is unset first, so a locked or unseen cell leaves nothing equipped, and
	/// only a seen part is equipped again.
	/// </summary>
	public void SetLabels(GameObject g, bool b)
	{
		if (b) {
			AchievementGrid.selectedPos = this.transform.position;

			if (this.part != null && this.descriptor != null) {
				this.holder.UnsetEquipment();
				this.SetLabels ();
			}
		}
	}

	void SetLabels()
	{
		LabelTranslator labelTranslator = this.descriptor.GetComponent<LabelTranslator> ();
		if (labelTranslator == null) {
			labelTranslator = this.descriptor.gameObject.AddComponent<LabelTranslator>();
		}

		if (!IsLocked()) {
			if(IsSeen() )
			{
				SetSeen();

				this.descriptor.color = c;

				labelTranslator.Text = this.part.descriptor;

				this.holder.SetEquipment(this.part);
			}
			else
			{
				this.descriptor.color = Color.white;

				labelTranslator.Text = "{Menu_UnSeen}";
			}
		} else {
			this.descriptor.color = Color.white;

			labelTranslator.Text = "{Menu_Locked}";
		}
	}
	
	bool CheckIfSeen()
	{
		GameFlow.Unlocks.Unlock unlock = GameFlow.Unlocks.Unlock_System.GetUnlock(part.indicatorTexture.name + "SeenInMenu");
		if (unlock.unlock_value == 0) {
			return false;
		}
		return true;
	}
	
	void SetSeen()
	{
		GameFlow.Unlocks.Unlock unlock = GameFlow.Unlocks.Unlock_System.GetUnlock(part.indicatorTexture.name + "SeenInMenu");
		if (unlock.unlock_value == 0) {
			GameFlow.Unlocks.Unlock_System.SetUnlock(part.indicatorTexture.name + "SeenInMenu", 1, true);
		}
	}

	void Update()
	{
		// Only cells that are locked yet picked up pulse, and only until their SeenInMenu key is
		// found. timer starts equal to time, so the key is checked on the first frame; while it is
		// unset the timer wraps each second and sin(pi*ratio) goes 0 to 1 to 0. Once it is set,
		// ratio is fixed at 1, sin is near zero, the anchors settle back and seen stops the loop.
		if (this.IsLocked () && IsSeen() && !seen) {
			timer += Time.deltaTime;
			if (timer > time)
			{
				if(!CheckIfSeen()) {
					timer -= time;
				} else {
					timer = time;
					seen = true;
				}
			}
			float ratio = timer / time;

			this.sprite.topAnchor.relative = anchorUp + anchorAmountUpDown * Mathf.Sin(Mathf.PI * ratio);
			this.sprite.bottomAnchor.relative = anchorDown - anchorAmountUpDown * Mathf.Sin(Mathf.PI * ratio);
			this.sprite.leftAnchor.relative = anchorLeft - anchorAmountLeftRight * Mathf.Sin(Mathf.PI * ratio);
			this.sprite.rightAnchor.relative = anchorRight + anchorAmountLeftRight * Mathf.Sin(Mathf.PI * ratio);
		}
	}
}
