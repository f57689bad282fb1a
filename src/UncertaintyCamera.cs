/*
 * Lock-on camera that slows its target. Setting TargetEnemy ends the previous slow modifier by
 * setting its length to 0, then attaches a freshly instantiated copy of mod, carrying the current
 * slowFactor, to the new target as a child and registers it.
 */
using UnityEngine;

public class UncertaintyCamera : LockingCamera_CameraState {
	public SlowDown_Enemy_Modifier mod;

	private SlowDown_Enemy_Modifier currentMod;

	public float slowFactor;

	public override Enemy_CharacterController TargetEnemy {
		get {
			return _TargetEnemy;
		}
		protected set {
			if (currentMod != null) {
				// The old modifier is cut off only when the target is cleared or changes to a
				// different enemy.
				if (!value || value != _TargetEnemy)
					currentMod.modifierLength = 0;
			}
			if (value != null) {
				currentMod = Instantiate (mod);
				currentMod.slowFactor = slowFactor;
				currentMod.transform.parent = value.transform;
				currentMod.transform.localPosition = Vector3.zero;
				value.AddModifier (currentMod);
			}
			_TargetEnemy = value;
		}
	}
}
