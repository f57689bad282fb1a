/*
 * Shows a room's icons above it, fading each in or out and turning the visible ones towards the
 * viewer one at a time. Initialize passes every room icon to AddIcon, which creates it as a child
 * with zero width and zero alpha. RefreshIcons, EnableIcons and DisableIcons compare each icon's
 * displayed flag with CanDisplayIcon and start a one-second fade when it changes. A single
 * CycleIcons coroutine multiplies each fade value into its own curve-driven alpha and width.
 * Initialize must run before RefreshIcons, and Clear stops every running coroutine, including the
 * cycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameFlow.Icon;
using VirtualFiles;

public class IconsHolder : MonoBehaviour {
	/// <summary>
	/// Icon types that may show even while the room is unseen; EnableIcons keeps this free of
	/// duplicates.
	/// </summary>
	private List<RoomIcon.Type> visibleIcons = new List<RoomIcon.Type>();

	[SerializeField] private AnimationCurve alphaCurve;
	[SerializeField] private AnimationCurve scaleCurve;

	/// <summary>
	/// With these defaults one cycle lasts 2 × 0.75 + 1 = 2.5 seconds.
	/// </summary>
	[SerializeField] private float turnTime = 0.75f;
	[SerializeField] private float stillTime = 1f;

	private Room_Controller room;
	private bool initialized;

	private List<IconInfo> icons;
	/// <summary>
	/// displayed is the target state set when a fade starts, and alpha is the fade factor from 0 to
	/// 1 that the cycle multiplies in.
	/// </summary>
	private class IconInfo {
		public RoomIcon roomIcon;
		public bool displayed;
		public Renderer renderer;
		public float alpha;
	}

	public void Initialize(Room_Controller room) {
		// Later calls are ignored, so the room and its icons are never reloaded, not even after
		// Clear.
		if(this.initialized)
			return;

		this.room = room;

		// Loading room icons
		RoomIcon[] rIcons = this.room.MapIcons; // should've been called RoomIcons, but whatever
		// The extra slot lets one more AddIcon call fit before the list grows.
		this.icons = new List<IconInfo>(rIcons.Length + 1);

		for(int i = 0; i < rIcons.Length; ++i)
			this.AddIcon(rIcons[i]);

		this.initialized = true;
	}

	/// <summary>Refreshes this holder's icons.</summary>
	/// <param name="deltaTime">Timespan since the last call, in seconds.</param>
	public void RefreshIcons(float deltaTime) {
		if(!initialized)
			throw new InvalidOperationException("Trying to refresh icons before initializing IconsHolder");

		for(int i=0; i<icons.Count; ++i) {
			IconInfo ici = icons[i];
			bool shouldBeDisplayed = this.CanDisplayIcon(ici.roomIcon);

			// A fade starts only when the state flips, so calling this every frame does not stack
			// coroutines.
			if(shouldBeDisplayed) {
				if(!ici.displayed) {
					ici.displayed = true;
					StartCoroutine(ShowIcon(ici));
				}
			}
			else {
				if(ici.displayed) {
					ici.displayed = false;
					StartCoroutine(HideIcon(ici));
				}
			}
		}
	}

	/// <summary>Clears this holder up, destroying all instances of icons.</summary>
	public void Clear() {
		// Stopping first keeps the cycle and fade coroutines from touching renderers that are
		// about to be destroyed.
		this.StopAllCoroutines();
		foreach(var ii in this.icons)
			Destroy(ii.renderer.gameObject);
		this.icons.Clear();
	}

	private bool CanDisplayIcon(RoomIcon icon) {
		// Unity's bool conversion treats a destroyed room as false. An unseen room shows only icon
		// types enabled through EnableIcons.
		if(!room || (!room.Seen && !this.visibleIcons.Contains(icon.IconType)))
			return false;

		// With no player the character restriction is skipped.
		if(icon.DependsOnCharacter && Level_Controller.player && !Level_Controller.player.CharacterPart.AllowsPlaying(icon.Restriction))
			return false;

		switch(icon.IconType) {
		case RoomIcon.Type.Unconditional:
		case RoomIcon.Type.Boss:
			return true;

		case RoomIcon.Type.Spawner:
			return room.HasSpawnerAvailable;

		case RoomIcon.Type.Unlockable:
			return icon.Unlocks.Evaluate();

		case RoomIcon.Type.Transition:
			return true;

		case RoomIcon.Type.Player:
			return room.Current;

		default:
			throw new InvalidOperationException("Unknown icon type '" + icon.IconType + "'");
		}
	}

	private System.Collections.IEnumerator ShowIcon(IconInfo iconInfo) {
		// Real time is used, so fades ignore Time.timeScale. At 0.5 s alpha is 0.5, and the pass
		// after 1 s clamps it to exactly 1 before the loop exits.
		float totalTime = 1f;
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < totalTime) {
			yield return null;
			float time = Time.realtimeSinceStartup - startTime;
			float ratio = Mathf.Clamp01(time / totalTime);
			iconInfo.alpha = Mathf.Lerp(0f, 1f, ratio);
		}
	}

	private System.Collections.IEnumerator HideIcon(IconInfo iconInfo) {
		float totalTime = 1f;
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < totalTime) {
			yield return null;
			float time = Time.realtimeSinceStartup - startTime;
			float ratio = Mathf.Clamp01(time / totalTime);
			iconInfo.alpha = Mathf.Lerp(1f, 0f, ratio);
		}
	}

	/// <summary>Adds a RoomIcon to be handled by this IconsHolder.</summary>
	public void AddIcon(RoomIcon roomIcon) {
		Transform icon = Instantiate(roomIcon.Icon);
		MeshRenderer renderer = icon.GetComponent<MeshRenderer>();

		IconInfo iconInfo = new IconInfo() {
			roomIcon = roomIcon,
			renderer = renderer,
			displayed = false
		};

		icons.Add(iconInfo);

		icon.transform.parent = this.transform;
		icon.transform.position = this.transform.position;
		icon.transform.rotation = this.transform.rotation;

		var scale = icon.localScale;
		// Width starts at zero, and the cycle later scales only x through scaleCurve.
		icon.localScale = new Vector3(0f, scale.y, scale.z);

		var color = renderer.material.color;
		color.a  = 0f;
		renderer.material.color = color;

		if(CanDisplayIcon(iconInfo.roomIcon)) {
			iconInfo.displayed = true;
			StartCoroutine(ShowIcon(iconInfo));
		}
		else {
			iconInfo.displayed = false;
			StartCoroutine(HideIcon(iconInfo));
		}

		// Only the first icon starts the cycle, so one CycleIcons runs per holder; after Clear
		// empties the list, the next AddIcon starts it again.
		if(this.icons.Count == 1)
			this.StartCoroutine(CycleIcons());
	}

	/// <summary>Makes this IconsHolder display the icons featured in `types`.</summary>
	public void EnableIcons(params RoomIcon.Type[] types) {
		if(types == null || types.Length == 0) {
			Debug.LogWarning("No icons passed to show!", this.gameObject);
			return;
		}

		for(int i = 0; i < types.Length; ++i) {
			if(!this.visibleIcons.Contains(types[i]))
				this.visibleIcons.Add(types[i]);
		}

		RefreshIcons(0f);
	}

	public void DisableIcons(params RoomIcon.Type[] types) {
		if(types == null || types.Length == 0) {
			Debug.LogWarning("No icons passed to hide!", this.gameObject);
			return;
		}

		for(int i = 0; i < types.Length; ++i) {
			if(this.visibleIcons.Contains(types[i]))
				this.visibleIcons.Remove(types[i]);
		}

		RefreshIcons(0f);
	}

	#region IconCycling

	// The icons holder will run a coroutine that cycles through all the currently visible icons. For each
	// icon, several steps happen:
	//
	// 1. The icon rotates until it's faced towards the user.
	// 2. The icon holds still for a fixed amount of time.
	// 3. The icon rotates backwards until it's facing the opposite direction at first.

	private float CycleDuration {
		get { return 2f * turnTime + stillTime; }
	}

	private float CycleTime {
		// The phase comes from the global clock, not from when an icon was picked. At 7.3 s with
		// the defaults, CycleTime is 7.3 % 2.5 = 2.3, which is the backward turn.
		get { return Time.realtimeSinceStartup % CycleDuration; }
	}

	/// <summary>Cycles through the displayed icons, turning each one towards the camera and back.</summary>
	private System.Collections.IEnumerator CycleIcons() {
		int idx = 0;
		while(this.icons.Count > 0) {
			IconInfo icon = null;
			do {
				// When no icon is displayed, this polls every 0.125 s until one is.
				idx = SelectNextIcon(idx);
				icon = this.icons[idx];

				if(!icon.displayed)
					yield return new WaitForSeconds(.125f);
			}
			while(!icon.displayed);

			var color = icon.renderer.material.color;

			// Initial rotation.
			while(CycleTime < turnTime) {
				float ratio = CycleTime / turnTime;
				var scale = icon.renderer.transform.localScale;
				icon.renderer.transform.localScale = new Vector3(this.scaleCurve.Evaluate(ratio), scale.y, scale.z);
				color.a = this.alphaCurve.Evaluate(ratio) * icon.alpha;
				icon.renderer.material.color = color;
				yield return null;
			}

			color.a = this.alphaCurve.Evaluate(1f) * icon.alpha;
			icon.renderer.material.color = color;

			// Wait still.
			while(CycleTime < turnTime + stillTime) {
				color.a = this.alphaCurve.Evaluate(1f) * icon.alpha;
				icon.renderer.material.color = color;
				yield return null;
			}

			// Backwards rotation.
			while(CycleTime > turnTime + stillTime) {
				float ratio = 1f - (CycleTime - (turnTime + stillTime)) / turnTime;
				var scale = icon.renderer.transform.localScale;
				icon.renderer.transform.localScale = new Vector3(this.scaleCurve.Evaluate(ratio), scale.y, scale.z);
				color.a = this.alphaCurve.Evaluate(ratio) * icon.alpha;
				icon.renderer.material.color = color;
				yield return null;
			}

			// Sets the curve's start alpha before the next icon takes its turn.
			color.a = this.alphaCurve.Evaluate(0f) * icon.alpha;
			icon.renderer.material.color = color;
		}
	}

	private int SelectNextIcon(int idx) {
		// Scans forward from idx + 1 and wraps round. With 3 icons and idx 2, it checks 0 and then
		// 1. If no other icon is displayed it returns idx, so a lone displayed icon repeats.
		for(int i=1; i<this.icons.Count; ++i) {
			int c = (idx + i) % this.icons.Count;
			IconInfo ii = this.icons[c];
			if(ii.displayed)
				return c;
		}

		return idx;
	}
	#endregion
}
