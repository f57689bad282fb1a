/*
 * Serializable inspector data for room icons: a list wrapper and single icons, each holding a
 * type, restriction, transform and unlock condition.
 */
using System;
using QuavoVio.Extensions;
using UnityEngine;

namespace GameFlow.Icon {
	[Serializable]
	public class RoomIcons {
		[SerializeField]
		private RoomIcon[] icons;

		public RoomIcon[] Icons {
			get { return icons.Copy(); }
		}
	}
	
	[Serializable]
	public class RoomIcon {
		public enum Type {
			Unconditional,
			Spawner,
			Unlockable,
			Transition,
			Boss,
			Player
		}

		[SerializeField]
		private UnlockCondition unlocks;

		public Type IconType {
			get { return iconType; }
		}

		public UnlockCondition Unlocks {
			get { 
				// The unlock condition applies only to Unlockable icons; every other type yields
				// null, whatever was serialized.
				if (IconType != Type.Unlockable) {
					return null;
				}
				return unlocks; }
		}

		public bool DependsOnCharacter {
			get { return dependsOnCharacter; }
		}

		public Telly_Controller.Restriction Restriction {
			get { return restriction; }
		}

		public Transform Icon {
			get { return icon; }
		}
		[SerializeField]
		bool dependsOnCharacter;
		[SerializeField]
		Telly_Controller.Restriction restriction;
		[SerializeField]
		Transform icon;
		/// <summary>
		/// New icons default to the Boss type.
		/// </summary>
		[SerializeField]
		Type iconType = Type.Boss;
	}
}
