/*
 * Drives the scene's single HUD by tracking screen resolution and safety margins, deriving the
 * shared SafetyArea rectangle and having every HUDElement recalculate its area. Each frame Update
 * first decides whether layouts need recalculating, then advances all elements with the real time
 * elapsed and the global alpha. Initialize runs once from Start and sets CurrentResolution before
 * elements are updated. The weapon methods route textures to the first HUDWeapon in hudElements at
 * a given position.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Camera_GUI.GUI;
using Camera_GUI.GUI.HUD;
using Resolution = Camera_GUI.GUI.Resolution;

public class GUI_HUD : MonoBehaviour {
	#region Attributes/Properties
	private static GUI_HUD instance;
	/// <summary>
	/// Finds the component in the scene if Awake has not registered one yet; a scene with none
	/// throws, and extra GUI_HUD components beyond the first found are destroyed.
	/// </summary>
	public static GUI_HUD Instance {
		get {
			if (instance == null) {
				GUI_HUD[] gos = FindObjectsOfType<GUI_HUD>();
				if (gos == null || gos.Length == 0) {
					throw new InvalidOperationException("No instance of '" + typeof(GUI_HUD) + "' in the scene.");
				}
				instance = gos [0];
				if (gos.Length > 1) {
					Debug.LogWarning("More than one instance of '" + typeof(GUI_HUD) + "' found in the scene.");
					for (int i=1; i < gos.Length; ++i) {
						Destroy (gos[i]);
					}
				}
			}
			return instance;
		}
	}
	public Texture levelIndicatorTexture;

	public Vector2 safetyMargins = new Vector2(40.0f, 20.0f);
	/// <summary>
	/// Holds the margins the layout was last computed with; Update compares against it to detect
	/// edits.
	/// </summary>
	private Vector2 prevSafetyMargins = Vector2.zero;
	public static Rect SafetyArea { get; private set; }

	private Resolution currentResolution;
	internal Resolution CurrentResolution {
		get { return currentResolution; }
		// Setting the resolution immediately recomputes the safety area and every element's area.
		set { currentResolution = value; UpdateCoordinates(); }
	}
	public HUDCinematic cinematicHUD;
	public HUDArenaIndicator arenaHUD;
	public HUDElement[] hudElements = new HUDElement[0];
	private float previousUpdateTime;

	private bool initialized;
	#endregion
	
	#region Methods
	void Awake() {
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			throw new InvalidOperationException("There is already a GUI_HUD instance");
		}
	}
	
	void Start() {
		Initialize();
	}
	
	public void Initialize() {
		if (!initialized) {
			CurrentResolution = Resolution.Current;
			foreach (HUDElement element in hudElements) {
				element.InitializeElement();
				// A zero delta and zero alpha give each element a first pass right after
				// initialization.
				element.UpdateElement(0f, 0f);
			}
		}
		initialized = true;
	}
	
	/// <summary>
	/// Orders elements so each comes after the element it is RelativeTo: top-level ones first, then
	/// in rounds those whose anchor is no longer pending; a cycle of RelativeTo links would keep
	/// the loop from ending.
	/// </summary>
	private void SortHUDElements() {
		List<HUDElement> sorted = new List<HUDElement>();
		var topLevel = from elem in hudElements
			where elem.RelativeTo == null
			select elem;
		var dependents = hudElements.Except(topLevel);
		sorted.AddRange(topLevel);
		while (dependents.Any()) {
			var toInsert = from element in dependents
				where !dependents.Contains(element.RelativeTo)
				select element;
			sorted.AddRange(toInsert);
			dependents = dependents.Except(toInsert);
		}
		hudElements = sorted.ToArray();
	}
	private void Update() {
		// At most one recalculation runs per frame: a resolution change comes before a margin
		// change beyond 0.002, which comes before a dirty element.
		if (!CurrentResolution.IsCurrent) {
			CurrentResolution = Resolution.Current;
		} else if (Mathf.Abs(prevSafetyMargins.x - safetyMargins.x) > 0.002f || Mathf.Abs(prevSafetyMargins.y - safetyMargins.y) > 0.002f) {
			UpdateCoordinates();
		} else {
			foreach (HUDElement element in hudElements) {
				if (element.Dirty) {
					UpdateCoordinates();
					break;
				}
			}
		}
		{
		// calculate elapsed time
			float deltaSeconds = Time.realtimeSinceStartup - previousUpdateTime;
			// Real time ignores Time.timeScale; on the first frame previousUpdateTime is zero, so
			// the delta is the whole time since startup.
			previousUpdateTime = Time.realtimeSinceStartup;
			UpdateHUD(deltaSeconds, Game_Controller.globalHUDAlpha);
		}
	}
	
	/// <summary>
	/// Recalculates the HUD element positions and sizes, as well as updating their sprites.
	/// </summary>
	/// <param name='deltaSeconds'>
	/// Delta seconds since last update.
	/// </param>
	/// <param name='globalHUDAlpha'>
	/// Global hud alpha.
	/// </param>
	public void UpdateHUD(float deltaSeconds, float globalHUDAlpha) {
		foreach (HUDElement element in hudElements) {
			element.UpdateElement(deltaSeconds, globalHUDAlpha);
		}
	}
	
	private void UpdateCoordinates() {
		UpdateSafetyArea();
		// Storing the margins keeps Update from recalculating again next frame for the same
		// change.
		prevSafetyMargins = safetyMargins;
		foreach (HUDElement element in hudElements) {
			element.RecalculateArea();
		}
	}
	
	private void UpdateSafetyArea() {
		// Insets the screen by the margins on each side: 1920x1080 with margins (40, 20) gives x
		// 40, y 20, width 1840, height 1040.
		Rect safetyArea = new Rect (safetyMargins.x, safetyMargins.y,
		                            CurrentResolution.Width - 2.0f * safetyMargins.x, CurrentResolution.Height - 2.0f * safetyMargins.y);
		SafetyArea = safetyArea;
	}
	
	public void SetLeftWeaponHUD(Texture2D texture) {
		// A null texture is ignored, and only the first HUDWeapon at the Left position is changed.
		if (texture != null) {
			foreach (HUDElement element in hudElements) {
				if (element is HUDWeapon && ((HUDWeapon) element).position == HUDWeapon.WeaponPosition.Left) {
					((HUDWeapon) element).ChangeToWeapon(texture);
					break;
				}
			}
		}
	}
	public void RemoveLeftWeaponHUD() {
		RemoveWeaponHUD(HUDWeapon.WeaponPosition.Left);
	}
	public void SetRightWeaponHUD(Texture2D texture) {
		if (texture != null) {
			foreach (HUDElement element in hudElements) {
				if (element is HUDWeapon && ((HUDWeapon) element).position == HUDWeapon.WeaponPosition.Right) {
					((HUDWeapon) element).ChangeToWeapon(texture);
					break;
				}
			}
		}
	}
	public void RemoveRightWeaponHUD() {
		RemoveWeaponHUD(HUDWeapon.WeaponPosition.Right);
	}
	public void SetCenterWeaponHUD(Texture2D texture) {
		if (texture != null) {
			foreach (HUDElement element in hudElements) {
				if (element is HUDWeapon && ((HUDWeapon) element).position == HUDWeapon.WeaponPosition.Centre) {
					((HUDWeapon) element).ChangeToWeapon(texture);
					break;
				}
			}
		}
	}
	public void RemoveCentreWeaponHUD() {
		RemoveWeaponHUD (HUDWeapon.WeaponPosition.Centre);
	}
	public void RemoveWeaponHUD(HUDWeapon.WeaponPosition position) {
		foreach (HUDElement element in hudElements) {
			// Only the first HUDWeapon matching the position is cleared; with no match nothing
			// happens.
			if (element is HUDWeapon && ((HUDWeapon) element).position == position) {
				((HUDWeapon) element).RemoveWeapon();
				break;
			}
		}
	}
	
	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
	#endregion
}
