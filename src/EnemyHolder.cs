/*
 * Shows one selectable enemy at a time by building it on a shared rigged model and sliding a
 * holder transform between a hidden position and a showing position. SetEnemy first clears
 * whatever is shown. For a locked entry it then shows a placeholder object. For an unlocked entry
 * it clones each part prefab, uses ActivatePart to move the clone's limb pieces onto the model's
 * matching bones, and plays the idle clip. Show and Hide only flip a flag. Update moves the holder
 * each frame and, once the holder is back near the hidden position, calls Deactivate to destroy
 * the clones and hide the model. The bone slots used here are declared on EnemyHolderModel.
 */
using System;
using UnityEngine;

public class EnemyHolder : MonoBehaviour
{
	/// <summary>
	/// Inspector-configured description of one enemy entry: the model to build on, the part prefabs
	/// to graft onto it, its idle clip, and the text and unlock names that the selection UI reads.
	/// </summary>
	[Serializable]
	public class SelectableEnemy
	{
		public AnimationClip iddleAnim;

		public EnemyHolderModel model;

		/// <summary>
		/// Prefabs cloned by SetEnemy in array order; index 0 is the only one that may be drawn
		/// darkened.
		/// </summary>
		public EnemyPart[] parts;

		[HideInInspector]
		public GameObject[] instantiatedparts;

		public Texture2D texture;

		public string name;

		public string description;

		/// <summary>
		/// Names looked up in the unlock system. The entry counts as locked while any of them has a
		/// value of 0, and an empty array means it is never locked.
		/// </summary>
		public string[] unlocks;

		public string locked_description;

		public string locked_name;

		/// <summary>
		/// When true, the first part is drawn normally even if the entry has several parts.
		/// </summary>
		public bool showAll;

		/// <summary>
		/// Uniform local scale given to each cloned part's root under the model.
		/// </summary>
		public float modelScale = 1f;
	}

	public SelectableEnemy currentlyShowing;

	/// <summary>
	/// Transform that Update moves toward showingPos while showing and toward hiddenPos otherwise.
	/// </summary>
	public Transform main;

	public Transform hiddenPos;

	public Transform showingPos;

	private bool isShowing;

	[SerializeField]
	private bool unlockAll;

	/// <summary>
	/// Update uses showingTime times deltaTime as the interpolation factor. For example, 1 at a
	/// 0.02 s frame gives 0.02, so the approach slows as main nears its target.
	/// </summary>
	public float showingTime = 1f;

	/// <summary>
	/// Placeholder object shown instead of the model for locked entries.
	/// </summary>
	public GameObject interrogation;

	private void Update()
	{
		if (isShowing)
		{
			// Returning here means the hidden-position check below runs only while hiding.
			main.position = Vector3.Slerp(main.position, showingPos.position, showingTime * Time.deltaTime);
			return;
		}
		main.position = Vector3.Slerp(main.position, hiddenPos.position, showingTime * Time.deltaTime);
		// The eased approach never quite arrives, so a 0.1 unit threshold decides when the holder
		// is close enough to tear down. This call repeats every frame while the holder stays
		// within range.
		if (Vector3.Distance(main.position, hiddenPos.position) < 0.1f)
		{
			Deactivate();
		}
	}

	/// <summary>
	/// Destroys the clones of the entry being shown and stops and hides its model, leaving
	/// currentlyShowing pointing at the same entry.
	/// </summary>
	public void Deactivate()
	{
		GameObject[] instantiatedparts = currentlyShowing.instantiatedparts;
		foreach (GameObject obj in instantiatedparts)
		{
			DeactivatePart(obj.GetComponent<EnemyPart>());
		}
		// Emptying the array makes later calls, such as the repeated ones from Update, skip the
		// destroy loop.
		currentlyShowing.instantiatedparts = new GameObject[0];
		if ((bool)currentlyShowing.model)
		{
			currentlyShowing.model.model_Animation.Stop();
			currentlyShowing.model.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Pulls every limb piece that ActivatePart moved onto the model's bones back under the part's
	/// own object, then destroys that object so the pieces go with it. Without the reparenting, the
	/// pieces would stay attached to the shared model. A null part is ignored.
	/// </summary>
	private void DeactivatePart(EnemyPart p)
	{
		if (!p)
		{
			return;
		}
		if ((bool)p.part_head)
		{
			p.part_head.parent = p.transform;
		}
		if ((bool)p.part_leftArm)
		{
			p.part_leftArm.parent = p.transform;
		}
		if ((bool)p.part_leftFoot)
		{
			p.part_leftFoot.parent = p.transform;
		}
		if ((bool)p.part_leftForeArm)
		{
			p.part_leftForeArm.parent = p.transform;
		}
		if ((bool)p.part_leftForeLeg)
		{
			p.part_leftForeLeg.parent = p.transform;
		}
		if ((bool)p.part_leftHand)
		{
			p.part_leftHand.parent = p.transform;
		}
		if ((bool)p.part_leftLeg)
		{
			p.part_leftLeg.parent = p.transform;
		}
		if ((bool)p.part_lowerBody)
		{
			p.part_lowerBody.parent = p.transform;
		}
		if ((bool)p.part_rightArm)
		{
			p.part_rightArm.parent = p.transform;
		}
		if ((bool)p.part_rightFoot)
		{
			p.part_rightFoot.parent = p.transform;
		}
		if ((bool)p.part_rightForeArm)
		{
			p.part_rightForeArm.parent = p.transform;
		}
		if ((bool)p.part_rightForeLeg)
		{
			p.part_rightForeLeg.parent = p.transform;
		}
		if ((bool)p.part_rightHand)
		{
			p.part_rightHand.parent = p.transform;
		}
		if ((bool)p.part_rightLeg)
		{
			p.part_rightLeg.parent = p.transform;
		}
		if ((bool)p.part_upperBody)
		{
			p.part_upperBody.parent = p.transform;
		}
		// Deactivating first makes the part disappear immediately, since Destroy only takes effect
		// later in the frame.
		p.gameObject.SetActive(value: false);
		UnityEngine.Object.Destroy(p.gameObject);
	}

	/// <summary>
	/// Returns true as soon as one unlock name has value 0, unless unlockAll is set. For example,
	/// two unlocks with values 2 and 0 make the entry locked. An empty unlocks array is never
	/// locked.
	/// </summary>
	public bool isLocked(SelectableEnemy e)
	{
		string[] unlocks = e.unlocks;
		foreach (string item in unlocks)
		{
			if (!unlockAll && GameFlow.Unlocks.Unlock_System.GetUnlock(item).unlock_value == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Replaces the shown entry. A locked entry only shows the placeholder and hides the model,
	/// while an unlocked one is rebuilt from its part prefabs.
	/// </summary>
	public void SetEnemy(SelectableEnemy e, bool locked)
	{
		// The previous entry's clones and model must be cleared before currentlyShowing is
		// overwritten, because afterwards they can no longer be reached from here.
		if ((bool)currentlyShowing.model)
		{
			Deactivate();
		}
		currentlyShowing = e;
		// A locked entry returns below without cloning parts or playing the idle clip.
		if (locked)
		{
			interrogation.SetActive(value: true);
			currentlyShowing.model.gameObject.SetActive(value: false);
			return;
		}
		interrogation.SetActive(value: false);
		currentlyShowing.model.gameObject.SetActive(value: true);
		currentlyShowing.instantiatedparts = new GameObject[currentlyShowing.parts.Length];
		for (int i = 0; i < currentlyShowing.parts.Length; i++)
		{
			currentlyShowing.instantiatedparts[i] = UnityEngine.Object.Instantiate(currentlyShowing.parts[i].gameObject);
			currentlyShowing.instantiatedparts[i].transform.parent = currentlyShowing.model.transform;
			// Each clone is scaled and then placed at the model's local origin.
			currentlyShowing.instantiatedparts[i].transform.localScale = Vector3.one * e.modelScale;
			currentlyShowing.instantiatedparts[i].transform.localPosition = Vector3.zero;
			// The clone root is made inactive before ActivatePart; the limb pieces it moves onto
			// the bones are activated individually there.
			currentlyShowing.instantiatedparts[i].gameObject.SetActive(value: false);
			// Only the first part is darkened, and only when other parts exist and showAll is
			// false. For example, three parts with showAll false darken index 0 and leave 1 and 2
			// normal.
			bool dark = i == 0 && currentlyShowing.parts.Length > 1 && !e.showAll;
			ActivatePart(currentlyShowing.instantiatedparts[i].GetComponent<EnemyPart>(), dark);
		}
		// The idle clip is assigned after grafting, so it plays on the assembled model.
		currentlyShowing.model.model_Animation.clip = currentlyShowing.iddleAnim;
		currentlyShowing.model.model_Animation.Play();
	}

	/// <summary>
	/// Sets the Enemies layer on every descendant of g, recursing depth first; g's own layer is
	/// left unchanged.
	/// </summary>
	private void ChangeLayerToUI(GameObject g)
	{
		foreach (Transform item in g.transform)
		{
			item.gameObject.layer = LayerMask.NameToLayer("Enemies");
			ChangeLayerToUI(item.gameObject);
		}
	}

	/// <summary>
	/// Hides each direct child of t that carries a Renderable_Part, which removes pieces already
	/// grafted on that bone. Other children and deeper descendants are untouched, and a null t is
	/// ignored.
	/// </summary>
	private void DeactivateChildren(Transform t)
	{
		if (!t)
		{
			return;
		}
		foreach (Transform item in t)
		{
			if ((bool)item.GetComponent<Renderable_Part>())
			{
				item.gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Grafts a part onto the shown model. For each of its fifteen limb slots that is set, the
	/// piece is activated, reparented under the matching bone of currentlyShowing.model and snapped
	/// to that bone's origin and rotation, optionally after hiding pieces already on the bone. The
	/// part's own object is hidden at the end, which does not affect the pieces since they no
	/// longer sit under it. currentlyShowing must be set first, as SetEnemy does.
	/// </summary>
	public void ActivatePart(EnemyPart p, bool dark)
	{
		if (!p)
		{
			return;
		}
		// The layer change runs before the pieces are moved off the part, so every piece
		// reparented below already carries the Enemies layer.
		ChangeLayerToUI(p.gameObject);
		if ((bool)p.part_rightHand)
		{
			// With disableOthers, pieces from earlier parts on this bone are hidden, so this piece
			// replaces them rather than overlapping. Parts are applied in array order, so a later
			// part wins.
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_rightHand);
			}
			p.part_rightHand.gameObject.SetActive(value: true);
			// Assigning parent keeps world scale, so the modelScale set on the clone root carries
			// over; only local position and rotation are reset to align with the bone.
			p.part_rightHand.parent = currentlyShowing.model.model_part_rightHand;
			p.part_rightHand.localPosition = Vector3.zero;
			p.part_rightHand.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_rightHand.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					// Reading renderer.material gives each renderer its own material copy, so only
					// this clone darkens. Color.white / 10 divides every channel, alpha included,
					// giving 0.1 each.
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_rightForeLeg)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_rightForeLeg);
			}
			p.part_rightForeLeg.gameObject.SetActive(value: true);
			p.part_rightForeLeg.parent = currentlyShowing.model.model_part_rightForeLeg;
			p.part_rightForeLeg.localPosition = Vector3.zero;
			p.part_rightForeLeg.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_rightForeLeg.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_rightForeArm)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_rightForeArm);
			}
			p.part_rightForeArm.gameObject.SetActive(value: true);
			p.part_rightForeArm.parent = currentlyShowing.model.model_part_rightForeArm;
			p.part_rightForeArm.localPosition = Vector3.zero;
			p.part_rightForeArm.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_rightForeArm.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_rightFoot)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_rightFoot);
			}
			p.part_rightFoot.gameObject.SetActive(value: true);
			p.part_rightFoot.parent = currentlyShowing.model.model_part_rightFoot;
			p.part_rightFoot.localPosition = Vector3.zero;
			p.part_rightFoot.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_rightFoot.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_rightArm)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_rightArm);
			}
			p.part_rightArm.gameObject.SetActive(value: true);
			p.part_rightArm.parent = currentlyShowing.model.model_part_rightArm;
			p.part_rightArm.localPosition = Vector3.zero;
			p.part_rightArm.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_rightArm.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_lowerBody)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_lowerBody);
			}
			p.part_lowerBody.gameObject.SetActive(value: true);
			p.part_lowerBody.parent = currentlyShowing.model.model_part_lowerBody;
			p.part_lowerBody.localPosition = Vector3.zero;
			p.part_lowerBody.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_lowerBody.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_leftLeg)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_leftLeg);
			}
			p.part_leftLeg.gameObject.SetActive(value: true);
			p.part_leftLeg.parent = currentlyShowing.model.model_part_leftLeg;
			p.part_leftLeg.localPosition = Vector3.zero;
			p.part_leftLeg.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_leftLeg.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_leftHand)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_leftHand);
			}
			p.part_leftHand.gameObject.SetActive(value: true);
			p.part_leftHand.parent = currentlyShowing.model.model_part_leftHand;
			p.part_leftHand.localPosition = Vector3.zero;
			p.part_leftHand.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_leftHand.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_leftForeLeg)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_leftForeLeg);
			}
			p.part_leftForeLeg.gameObject.SetActive(value: true);
			p.part_leftForeLeg.parent = currentlyShowing.model.model_part_leftForeLeg;
			p.part_leftForeLeg.localPosition = Vector3.zero;
			p.part_leftForeLeg.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_leftForeLeg.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_leftForeArm)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_leftForeArm);
			}
			p.part_leftForeArm.gameObject.SetActive(value: true);
			p.part_leftForeArm.parent = currentlyShowing.model.model_part_leftForeArm;
			p.part_leftForeArm.localPosition = Vector3.zero;
			p.part_leftForeArm.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_leftForeArm.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_leftFoot)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_leftFoot);
			}
			p.part_leftFoot.gameObject.SetActive(value: true);
			p.part_leftFoot.parent = currentlyShowing.model.model_part_leftFoot;
			p.part_leftFoot.localPosition = Vector3.zero;
			p.part_leftFoot.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_leftFoot.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_leftArm)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_leftArm);
			}
			p.part_leftArm.gameObject.SetActive(value: true);
			p.part_leftArm.parent = currentlyShowing.model.model_part_leftArm;
			p.part_leftArm.localPosition = Vector3.zero;
			p.part_leftArm.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_leftArm.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_head)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_head);
			}
			p.part_head.gameObject.SetActive(value: true);
			p.part_head.parent = currentlyShowing.model.model_part_head;
			p.part_head.localPosition = Vector3.zero;
			p.part_head.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_head.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_upperBody)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_upperBody);
			}
			p.part_upperBody.gameObject.SetActive(value: true);
			p.part_upperBody.parent = currentlyShowing.model.model_part_upperBody;
			p.part_upperBody.localPosition = Vector3.zero;
			p.part_upperBody.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_upperBody.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		if ((bool)p.part_rightLeg)
		{
			if (p.disableOthers)
			{
				DeactivateChildren(currentlyShowing.model.model_part_rightLeg);
			}
			p.part_rightLeg.gameObject.SetActive(value: true);
			p.part_rightLeg.parent = currentlyShowing.model.model_part_rightLeg;
			p.part_rightLeg.localPosition = Vector3.zero;
			p.part_rightLeg.localEulerAngles = Vector3.zero;
			if (dark)
			{
				Renderer[] componentsInChildren = p.part_rightLeg.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in componentsInChildren)
				{
					renderer.material.color = Color.white / 10f;
				}
			}
		}
		// Runs after every slot has been grafted and before the part object is hidden.
		p.SetUpForDictionary();
		p.gameObject.SetActive(value: false);
	}

	private void Start()
	{
	}

	/// <summary>
	/// Show and Hide only set the target; Update does the movement and the teardown after hiding.
	/// </summary>
	public void Show()
	{
		isShowing = true;
	}

	public void Hide()
	{
		isShowing = false;
	}
}
