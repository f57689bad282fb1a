/*
 * Drives one character preview in a menu: it slides a holder between a hidden and a shown position
 * and dresses two animated rigs, a human one and a dog one, with pieces taken from CollectiblePart
 * prefabs. Start calls Activate, which spawns one inactive copy of the character prefab.
 * SetCharacter then moves that copy's body pieces onto the matching bones of one rig, and
 * SetEquipment spawns a copy of an equipment prefab and moves its pieces onto the human rig.
 * DeactivatePart undoes an attachment by moving the pieces back under their own CollectiblePart
 * root, which must happen before a copy is hidden or destroyed. Show and Hide only set a flag, and
 * Update reads it each frame to move the holder and to switch the rigs off once the holder is
 * hidden.
 */
using UnityEngine;

public class MenuCharacterHolder : MonoBehaviour
{

	/// <summary>
	/// Per-character data edited in the inspector: the prefab references, the copies this holder
	/// spawns from them, display texts, and the rule for whether the character can be picked. The
	/// two instantiated fields are hidden from the inspector because Activate and SetEquipment fill
	/// them at run time.
	/// </summary>
	[System.Serializable]
	public class SelectableCharacter
	{
		public AnimationClip iddleAnim;
		/// <summary>
		/// Prefab whose pieces dress a rig. Its runtime type decides in SetCharacter whether the
		/// dog rig or the human rig receives them.
		/// </summary>
		public CollectiblePart characterPart;
		[HideInInspector]
		public GameObject instantiatedpart;
		/// <summary>
		/// Set by SetEquipment and cleared, together with the copy below, by UnsetEquipment and
		/// SetCharacter. Those two methods test this field, not the copy, to decide whether there
		/// is equipment to remove.
		/// </summary>
		public CollectiblePart equipmentPart;
		[HideInInspector]
		public GameObject instantiatedequiment;

		public string name;
		public string description;
		public string quest;
		public string unlock;
		public string locked_description;
		public string locked_name;


		/// <summary>
		/// True when either route unlocks the character: a non-empty quest id that the quest system
		/// reports complete, or a non-empty unlock id whose unlock_value is above zero. Because of
		/// short-circuit evaluation, an empty id skips its lookup, and with both ids empty the
		/// result is false. For example, an empty quest with unlock_value 1 gives true, and a set
		/// but incomplete quest with an empty unlock gives false.
		/// </summary>
		public bool IsAvailable {
			get { 
				return (!string.IsNullOrEmpty(quest) && GameFlow.Quests.QuestSystem.IsQuestComplete(this.quest)) || (!string.IsNullOrEmpty(unlock) && GameFlow.Unlocks.Unlock_System.GetUnlock(this.unlock).unlock_value > 0);
			}
		}
	}

	/// <summary>
	/// The single character this holder presents; every public method below reads or changes it.
	/// </summary>
	public SelectableCharacter character;

	/// <summary>
	/// Moved each frame by Update toward showingPos or hiddenPos.
	/// </summary>
	public Transform holder;
	public Transform hiddenPos;
	public Transform showingPos;
	/// <summary>
	/// Multiplied by Time.deltaTime to form the per-frame Slerp factor, so larger values move
	/// faster. At 60 frames per second the default of 1 gives about 0.017, so each frame covers
	/// under 2 percent of the remaining gap. Slerp clamps the factor to 1, so a value at or above
	/// the frame rate lands on the target in one frame.
	/// </summary>
	public float showingTime = 1f;

	/// <summary>
	/// Target switch read by Update: true slides toward showingPos and false slides toward
	/// hiddenPos. Only Show and Hide change it.
	/// </summary>
	private bool isShowing;

	/// <summary>
	/// Animated human rig. The model_part fields below are its bones, one per CollectiblePart slot,
	/// and ActivatePart parents pieces under them.
	/// </summary>
	public Animation model_Animation;
	public Transform model_part_head;
	public Transform model_part_leftArm;
	public Transform model_part_leftFoot;
	public Transform model_part_leftForeArm;
	public Transform model_part_leftForeLeg;
	public Transform model_part_leftHand;
	public Transform model_part_leftLeg;
	public Transform model_part_lowerBody;
	public Transform model_part_rightArm;
	public Transform model_part_rightFoot;
	public Transform model_part_rightForeArm;
	public Transform model_part_rightForeLeg;
	public Transform model_part_rightHand;
	public Transform model_part_rightLeg;
	public Transform model_part_upperBody;

	/// <summary>
	/// Animated dog rig with the same fifteen slots, used by ActivateDogPart. Both rigs are
	/// switched on and off together.
	/// </summary>
	public Animation dog_model_Animation;
	public Transform dog_model_part_head;
	public Transform dog_model_part_leftArm;
	public Transform dog_model_part_leftFoot;
	public Transform dog_model_part_leftForeArm;
	public Transform dog_model_part_leftForeLeg;
	public Transform dog_model_part_leftHand;
	public Transform dog_model_part_leftLeg;
	public Transform dog_model_part_lowerBody;
	public Transform dog_model_part_rightArm;
	public Transform dog_model_part_rightFoot;
	public Transform dog_model_part_rightForeArm;
	public Transform dog_model_part_rightForeLeg;
	public Transform dog_model_part_rightHand;
	public Transform dog_model_part_rightLeg;
	public Transform dog_model_part_upperBody;
	
	private bool isDog;
	
	/// <summary>
	/// Object shown by Unknown in place of both rigs; Activate and Show hide it again.
	/// </summary>
	public GameObject interrogation;
	
	void Update ()
	{
		if (isShowing) {
			// Vector3.Slerp treats both positions as vectors from the world origin and blends
			// their direction and length. The holder therefore follows a curve around the origin
			// rather than a straight line, and it covers a fixed fraction of the remaining gap
			// each frame instead of a fixed distance.
			holder.position = Vector3.Slerp (holder.position, showingPos.position, showingTime * Time.deltaTime);
		} else {
			holder.position = Vector3.Slerp (holder.position, hiddenPos.position, showingTime * Time.deltaTime);
			// Each step covers only a fraction of the gap, so the holder never lands exactly on
			// hiddenPos; a squared distance under 0.05, about 0.22 units, counts as arrived. From
			// then on the rigs and the interrogation object are switched off on every frame while
			// hidden, which also undoes any Unknown call made in that state.
			if ((holder.position - hiddenPos.position).sqrMagnitude < 0.05f) {
				model_Animation.gameObject.SetActive(false);
				dog_model_Animation.gameObject.SetActive(false);
				interrogation.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns the character's pieces and the equipment's pieces to their own CollectiblePart
	/// roots, then stops both idle animations. This assumes the character copy exists, because
	/// GetComponent is called on it directly; a missing equipment copy is skipped.
	/// </summary>
	public void Deactivate ()
	{
		this.DeactivatePart (this.character.instantiatedpart.GetComponent<CollectiblePart> ());
		this.DeactivatePart (this.character.instantiatedequiment ? this.character.instantiatedequiment.GetComponent<CollectiblePart> () : null);
		// Both animations are stopped whichever rig holds the character, matching Activate, which
		// plays both.
		model_Animation.Stop ();
		dog_model_Animation.Stop ();
	}
	
	/// <summary>
	/// Reverses the reparenting done by ActivatePart or ActivateDogPart: each assigned piece goes
	/// back under p's own transform, and only then is p's root disabled. Attached pieces are no
	/// longer children of p, so disabling p alone would leave them visible on the rig, and
	/// destroying p alone would leave them behind. A null p does nothing, and unassigned slots are
	/// skipped.
	/// </summary>
	private void DeactivatePart (CollectiblePart p)
	{
		if (p) {
			if (p.part_head) {
				p.part_head.parent = p.transform;
			}
			if (p.part_leftArm) {
				p.part_leftArm.parent = p.transform;
			}
			if (p.part_leftFoot) {
				p.part_leftFoot.parent = p.transform;
			}
			if (p.part_leftForeArm) {
				p.part_leftForeArm.parent = p.transform;
			}
			if (p.part_leftForeLeg) {
				p.part_leftForeLeg.parent = p.transform;
			}
			if (p.part_leftHand) {
				p.part_leftHand.parent = p.transform;
			}
			if (p.part_leftLeg) {
				p.part_leftLeg.parent = p.transform;
			}
			if (p.part_lowerBody) {
				p.part_lowerBody.parent = p.transform;
			}
			if (p.part_rightArm) {
				p.part_rightArm.parent = p.transform;
			}
			if (p.part_rightFoot) {
				p.part_rightFoot.parent = p.transform;
			}
			if (p.part_rightForeArm) {
				p.part_rightForeArm.parent = p.transform;
			}
			if (p.part_rightForeLeg) {
				p.part_rightForeLeg.parent = p.transform;
			}
			if (p.part_rightHand) {
				p.part_rightHand.parent = p.transform;
			}
			if (p.part_rightLeg) {
				p.part_rightLeg.parent = p.transform;
			}
			if (p.part_upperBody) {
				p.part_upperBody.parent = p.transform;
			}
			// Once every piece is a child again, this one call hides them all.
			p.gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// Removes the equipment copy when equipmentPart says there is one, then attaches the character
	/// copy's pieces to the human rig again with dark set, so every renderer under those pieces is
	/// tinted to Color.white / 10. It needs Activate to have created instantiatedpart. It also
	/// expects instantiatedequiment to exist whenever equipmentPart is set, which is how
	/// SetEquipment leaves them.
	/// </summary>
	public void UnsetEquipment ()
	{
		if (this.character.equipmentPart) {
			// The pieces are pulled back under the copy before Destroy, so destroying the copy
			// also removes them from the rig bones.
			this.DeactivatePart (this.character.instantiatedequiment.GetComponent<CollectiblePart> ());
			Destroy (this.character.instantiatedequiment);
			this.character.instantiatedequiment = null;
			this.character.equipmentPart = null;
		}
		this.ActivatePart (this.character.instantiatedpart.GetComponent<CollectiblePart> (), true, false);
	}
	
	/// <summary>
	/// Clears any equipment the same way UnsetEquipment does, then attaches the character copy's
	/// pieces with forceWhite. This resets their renderer colors to plain white, for example after
	/// a dark tint.
	/// </summary>
	public void SetCharacter ()
	{
		if (this.character.equipmentPart) {
			this.DeactivatePart (this.character.instantiatedequiment.GetComponent<CollectiblePart> ());
			Destroy (this.character.instantiatedequiment);
			this.character.instantiatedequiment = null;
			this.character.equipmentPart = null;
		}
		// The cast to object makes this a runtime type test on the assigned prefab component. A
		// Dog_Controller sends the pieces to the dog rig's bones, and anything else sends them to
		// the human rig's bones.
		if ((object)this.character.characterPart is Dog_Controller) {
			this.ActivateDogPart (this.character.instantiatedpart.GetComponent<CollectiblePart> (), false, true);
		} else {
			this.ActivatePart (this.character.instantiatedpart.GetComponent<CollectiblePart> (), false, true);
		}
	}
	
	/// <summary>
	/// Stores the prefab, spawns a copy under this holder at the local origin with unit scale,
	/// disables the copy's root, and moves its pieces onto the human rig with their colors left as
	/// they are. It always targets the human rig, even when the character is a dog. It does not
	/// remove a copy left by an earlier call; UnsetEquipment and SetCharacter are the methods that
	/// do.
	/// </summary>
	public void SetEquipment (CollectiblePart p)
	{
		this.character.equipmentPart = p;
		this.character.instantiatedequiment = (GameObject)Instantiate (p.gameObject);
		this.character.instantiatedequiment.transform.parent = this.transform;
		this.character.instantiatedequiment.transform.localScale = Vector3.one;
		this.character.instantiatedequiment.transform.localPosition = Vector3.zero;
		// The copy's root is disabled before attaching, and ActivatePart disables it again at the
		// end. The moved pieces are activated one by one, so only the pieces mounted on the rig
		// end up visible.
		this.character.instantiatedequiment.gameObject.SetActive (false);
		this.ActivatePart (this.character.instantiatedequiment.GetComponent<CollectiblePart> (), false, false);
	}

	/// <summary>
	/// Walks the hierarchy below g depth-first and puts every descendant on the layer named
	/// "Enemies", whatever the method name says; g's own layer is left unchanged. It runs while the
	/// pieces are still under p, so they already carry that layer when they are attached to the
	/// rig.
	/// </summary>
	private void ChangeLayerToUI (GameObject g)
	{
		
		foreach (Transform img in g.transform) {
			img.gameObject.layer = LayerMask.NameToLayer ("Enemies");
			this.ChangeLayerToUI (img.gameObject);
		}
	}

	/// <summary>
	/// Hides whatever is already mounted on a bone. Only direct children of t that carry a
	/// Renderable_Part component are disabled; deeper descendants and other children are left
	/// alone, and nothing is reparented or destroyed.
	/// </summary>
	private void DeactivateChildren(Transform t)
	{
		foreach(Transform tl in t)
		{
			if (tl.GetComponent<Renderable_Part>())
			{
				tl.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// For each of the fifteen slots that p assigns, moves that piece onto the matching human rig
	/// bone and activates it. Its local position and rotation are zeroed so it sits exactly on the
	/// bone, while its own scale is kept. The dark flag wins over forceWhite, and with neither set,
	/// renderer colors are left unchanged. A null p does nothing. Each slot uses its own bone, so
	/// the fixed slot order does not change the result.
	/// </summary>
	public void ActivatePart (CollectiblePart p, bool dark = false, bool forceWhite = false)
	{
		if (p) {
			ChangeLayerToUI (p.gameObject);
			if (p.part_rightHand) {

				// With disableOthers set, pieces already on this bone in both rigs are hidden
				// first. This runs before the new piece is parented there, so the new piece is not
				// hidden by it.
				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightHand);
					DeactivateChildren(this.dog_model_part_rightHand);
				}

				p.part_rightHand.gameObject.SetActive (true);
				p.part_rightHand.parent = this.model_part_rightHand;
				p.part_rightHand.localPosition = Vector3.zero;
				p.part_rightHand.localEulerAngles = Vector3.zero;
				// Color.white / 10 divides all four channels, alpha included, giving (0.1, 0.1,
				// 0.1, 0.1). Renderer.material gives each renderer its own material instance, so
				// the tint does not change the shared material.
				if (dark) {
					foreach (Renderer rend in p.part_rightHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightForeLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightForeLeg);
					DeactivateChildren(this.dog_model_part_rightForeLeg);
				}

				p.part_rightForeLeg.gameObject.SetActive (true);
				p.part_rightForeLeg.parent = this.model_part_rightForeLeg;
				p.part_rightForeLeg.localPosition = Vector3.zero;
				p.part_rightForeLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightForeArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightForeArm);
					DeactivateChildren(this.dog_model_part_rightForeArm);
				}

				p.part_rightForeArm.gameObject.SetActive (true);
				p.part_rightForeArm.parent = this.model_part_rightForeArm;
				p.part_rightForeArm.localPosition = Vector3.zero;
				p.part_rightForeArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightFoot) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightFoot);
					DeactivateChildren(this.dog_model_part_rightFoot);
				}

				p.part_rightFoot.gameObject.SetActive (true);
				p.part_rightFoot.parent = this.model_part_rightFoot;
				p.part_rightFoot.localPosition = Vector3.zero;
				p.part_rightFoot.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightArm);
					DeactivateChildren(this.dog_model_part_rightArm);
				}

				p.part_rightArm.gameObject.SetActive (true);
				p.part_rightArm.parent = this.model_part_rightArm;
				p.part_rightArm.localPosition = Vector3.zero;
				p.part_rightArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_lowerBody) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_lowerBody);
					DeactivateChildren(this.dog_model_part_lowerBody);
				}

				p.part_lowerBody.gameObject.SetActive (true);
				p.part_lowerBody.parent = this.model_part_lowerBody;
				p.part_lowerBody.localPosition = Vector3.zero;
				p.part_lowerBody.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_lowerBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_lowerBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftLeg);
					DeactivateChildren(this.dog_model_part_leftLeg);
				}

				p.part_leftLeg.gameObject.SetActive (true);
				p.part_leftLeg.parent = this.model_part_leftLeg;
				p.part_leftLeg.localPosition = Vector3.zero;
				p.part_leftLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftHand) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftHand);
					DeactivateChildren(this.dog_model_part_leftHand);
				}

				p.part_leftHand.gameObject.SetActive (true);
				p.part_leftHand.parent = this.model_part_leftHand;
				p.part_leftHand.localPosition = Vector3.zero;
				p.part_leftHand.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftForeLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftForeLeg);
					DeactivateChildren(this.dog_model_part_leftForeLeg);
				}

				p.part_leftForeLeg.gameObject.SetActive (true);
				p.part_leftForeLeg.parent = this.model_part_leftForeLeg;
				p.part_leftForeLeg.localPosition = Vector3.zero;
				p.part_leftForeLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftForeArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftForeArm);
					DeactivateChildren(this.dog_model_part_leftForeArm);
				}

				p.part_leftForeArm.gameObject.SetActive (true);
				p.part_leftForeArm.parent = this.model_part_leftForeArm;
				p.part_leftForeArm.localPosition = Vector3.zero;
				p.part_leftForeArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftFoot) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftFoot);
					DeactivateChildren(this.dog_model_part_leftFoot);
				}

				p.part_leftFoot.gameObject.SetActive (true);
				p.part_leftFoot.parent = this.model_part_leftFoot;
				p.part_leftFoot.localPosition = Vector3.zero;
				p.part_leftFoot.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftArm);
					DeactivateChildren(this.dog_model_part_leftArm);
				}

				p.part_leftArm.gameObject.SetActive (true);
				p.part_leftArm.parent = this.model_part_leftArm;
				p.part_leftArm.localPosition = Vector3.zero;
				p.part_leftArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_head) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_head);
					DeactivateChildren(this.dog_model_part_head);
				}

				p.part_head.gameObject.SetActive (true);
				p.part_head.parent = this.model_part_head;
				p.part_head.localPosition = Vector3.zero;
				p.part_head.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_head.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_head.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_upperBody) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_upperBody);
					DeactivateChildren(this.dog_model_part_upperBody);
				}

				p.part_upperBody.gameObject.SetActive (true);
				p.part_upperBody.parent = this.model_part_upperBody;
				p.part_upperBody.localPosition = Vector3.zero;
				p.part_upperBody.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_upperBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_upperBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightLeg);
					DeactivateChildren(this.dog_model_part_rightLeg);
				}

				p.part_rightLeg.gameObject.SetActive (true);
				p.part_rightLeg.parent = this.model_part_rightLeg;
				p.part_rightLeg.localPosition = Vector3.zero;
				p.part_rightLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			// p's root is disabled last. The pieces moved onto the rig are no longer its children,
			// so they stay visible, while anything left unmoved under p is hidden.
			p.gameObject.SetActive (false);
		}

	}
	
	
	/// <summary>
	/// Same steps as ActivatePart, but each piece is parented under the dog rig's bone for its
	/// slot. disableOthers still clears the matching bone on both rigs, so attaching here can also
	/// hide pieces on the human rig.
	/// </summary>
	public void ActivateDogPart (CollectiblePart p, bool dark = false, bool forceWhite = false)
	{
		if (p) {
			ChangeLayerToUI (p.gameObject);
			if (p.part_rightHand) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightHand);
					DeactivateChildren(this.dog_model_part_rightHand);
				}

				p.part_rightHand.gameObject.SetActive (true);
				// Only the parent differs from ActivatePart; position, rotation and tint handling
				// are the same.
				p.part_rightHand.parent = this.dog_model_part_rightHand;
				p.part_rightHand.localPosition = Vector3.zero;
				p.part_rightHand.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightForeLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightForeLeg);
					DeactivateChildren(this.dog_model_part_rightForeLeg);
				}

				p.part_rightForeLeg.gameObject.SetActive (true);
				p.part_rightForeLeg.parent = this.dog_model_part_rightForeLeg;
				p.part_rightForeLeg.localPosition = Vector3.zero;
				p.part_rightForeLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightForeArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightForeArm);
					DeactivateChildren(this.dog_model_part_rightForeArm);
				}

				p.part_rightForeArm.gameObject.SetActive (true);
				p.part_rightForeArm.parent = this.dog_model_part_rightForeArm;
				p.part_rightForeArm.localPosition = Vector3.zero;
				p.part_rightForeArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightFoot) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightFoot);
					DeactivateChildren(this.dog_model_part_rightFoot);
				}

				p.part_rightFoot.gameObject.SetActive (true);
				p.part_rightFoot.parent = this.dog_model_part_rightFoot;
				p.part_rightFoot.localPosition = Vector3.zero;
				p.part_rightFoot.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightArm);
					DeactivateChildren(this.dog_model_part_rightArm);
				}

				p.part_rightArm.gameObject.SetActive (true);
				p.part_rightArm.parent = this.dog_model_part_rightArm;
				p.part_rightArm.localPosition = Vector3.zero;
				p.part_rightArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_lowerBody) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_lowerBody);
					DeactivateChildren(this.dog_model_part_lowerBody);
				}

				p.part_lowerBody.gameObject.SetActive (true);
				p.part_lowerBody.parent = this.dog_model_part_lowerBody;
				p.part_lowerBody.localPosition = Vector3.zero;
				p.part_lowerBody.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_lowerBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_lowerBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftLeg);
				 	DeactivateChildren(this.dog_model_part_leftLeg);
				}

				p.part_leftLeg.gameObject.SetActive (true);
				p.part_leftLeg.parent = this.dog_model_part_leftLeg;
				p.part_leftLeg.localPosition = Vector3.zero;
				p.part_leftLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftHand) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftHand);
					DeactivateChildren(this.dog_model_part_leftHand);
				}

				p.part_leftHand.gameObject.SetActive (true);
				p.part_leftHand.parent = this.dog_model_part_leftHand;
				p.part_leftHand.localPosition = Vector3.zero;
				p.part_leftHand.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftHand.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftForeLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftForeLeg);
					DeactivateChildren(this.dog_model_part_leftForeLeg);
				}

				p.part_leftForeLeg.gameObject.SetActive (true);
				p.part_leftForeLeg.parent = this.dog_model_part_leftForeLeg;
				p.part_leftForeLeg.localPosition = Vector3.zero;
				p.part_leftForeLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftForeLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftForeArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftForeArm);
					DeactivateChildren(this.dog_model_part_leftForeArm);
				}

				p.part_leftForeArm.gameObject.SetActive (true);
				p.part_leftForeArm.parent = this.dog_model_part_leftForeArm;
				p.part_leftForeArm.localPosition = Vector3.zero;
				p.part_leftForeArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftForeArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftFoot) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftFoot);
					DeactivateChildren(this.dog_model_part_leftFoot);
				}

				p.part_leftFoot.gameObject.SetActive (true);
				p.part_leftFoot.parent = this.dog_model_part_leftFoot;
				p.part_leftFoot.localPosition = Vector3.zero;
				p.part_leftFoot.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftFoot.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_leftArm) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_leftArm);
					DeactivateChildren(this.dog_model_part_leftArm);
				}

				p.part_leftArm.gameObject.SetActive (true);
				p.part_leftArm.parent = this.dog_model_part_leftArm;
				p.part_leftArm.localPosition = Vector3.zero;
				p.part_leftArm.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_leftArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_leftArm.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_head) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_head);
					DeactivateChildren(this.dog_model_part_head);
				}

				p.part_head.gameObject.SetActive (true);
				p.part_head.parent = this.dog_model_part_head;
				p.part_head.localPosition = Vector3.zero;
				p.part_head.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_head.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_head.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_upperBody) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_upperBody);
					DeactivateChildren(this.dog_model_part_upperBody);
				}

				p.part_upperBody.gameObject.SetActive (true);
				p.part_upperBody.parent = this.dog_model_part_upperBody;
				p.part_upperBody.localPosition = Vector3.zero;
				p.part_upperBody.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_upperBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_upperBody.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			if (p.part_rightLeg) {

				if (p.disableOthers)
				{
					DeactivateChildren(this.model_part_rightLeg);
					DeactivateChildren(this.dog_model_part_rightLeg);
				}

				p.part_rightLeg.gameObject.SetActive (true);
				p.part_rightLeg.parent = this.dog_model_part_rightLeg;
				p.part_rightLeg.localPosition = Vector3.zero;
				p.part_rightLeg.localEulerAngles = Vector3.zero;
				if (dark) {
					foreach (Renderer rend in p.part_rightLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white / 10;
					}
				} else if (forceWhite) {
					foreach (Renderer rend in p.part_rightLeg.GetComponentsInChildren<Renderer>()) {
						rend.material.color = Color.white;
					}
				}
			}
			// As in ActivatePart, hiding p's root leaves the mounted pieces visible.
			p.gameObject.SetActive (false);
		}
		
	}
	
	/// <summary>
	/// Turns both rigs on, hides interrogation, makes the character copy if none exists yet, and
	/// starts both animations with Animation.Play, which plays each component's default clip.
	/// Repeated calls reuse the existing copy. It attaches no pieces; SetCharacter does that using
	/// the copy made here.
	/// </summary>
	public void Activate ()
	{
		model_Animation.gameObject.SetActive(true);
		dog_model_Animation.gameObject.SetActive(true);
				interrogation.SetActive(false);
		if (!this.character.instantiatedpart) {
			// The copy is parented under this holder with unit local scale and zero local
			// position, then disabled, so its root stays hidden and only the pieces moved onto a
			// rig show.
			this.character.instantiatedpart = (GameObject)Instantiate (this.character.characterPart.gameObject);
			this.character.instantiatedpart.transform.parent = this.transform;
			this.character.instantiatedpart.transform.localScale = Vector3.one;
			this.character.instantiatedpart.transform.localPosition = Vector3.zero;
			this.character.instantiatedpart.gameObject.SetActive (false);
		}
		model_Animation.Play ();
		dog_model_Animation.Play ();

	}
	
	/// <summary>
	/// Calling Activate here means instantiatedpart exists once the object has started, which
	/// SetCharacter, UnsetEquipment and Deactivate depend on.
	/// </summary>
	void Start ()
	{
		this.Activate ();
	}
	
	/// <summary>
	/// Sets the flag that makes Update slide the holder toward showingPos. It also turns the rigs
	/// back on, because Update may have disabled them while the holder sat hidden, and hides
	/// interrogation again.
	/// </summary>
	public void Show ()
	{

		isShowing = true;
		model_Animation.gameObject.SetActive(true);
		dog_model_Animation.gameObject.SetActive(true);
				interrogation.SetActive(false);
	}
	
	/// <summary>
	/// Only clears the flag. Update performs the slide toward hiddenPos and switches the rigs off
	/// once the holder is close enough.
	/// </summary>
	public void Hide ()
	{
		isShowing = false;
	}

	/// <summary>
	/// Swaps both rigs for the interrogation object without moving the holder or changing
	/// isShowing. Show or Activate restores the rigs.
	/// </summary>
	public void Unknown ()
	{
		model_Animation.gameObject.SetActive(false);
		dog_model_Animation.gameObject.SetActive(false);
		interrogation.SetActive(true);
	}
}
