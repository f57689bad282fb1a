/*
 * Inspector-built condition that passes when every requirement's comparison of an Unlock_System
 * value against its reference number holds.
 */
using System;
using System.Resources;
using GameFlow.Unlocks;
using UnityEngine;

namespace GameFlow.Icon {
	[Serializable]
	public class UnlockCondition {
		[SerializeField] private UnlockRequirement[] conditions;

		public bool Evaluate () {
			// Stops at the first failing requirement; an empty list passes.
			for (int i = 0; i < conditions.Length; i++) {
				if (!conditions [i].Evaluate ()) {
					return false;
				}
			}
			return true;
		}
		public enum UnlockComparer{
			Equal, Distinct, Greater, Lesser, GreaterOrEqual, LesserOrEqual
		}
		[Serializable]
		public class UnlockRequirement {
			[SerializeField]
			private UnlockComparer comparer;
			[SerializeField]
			private int referenceValue;
			[SerializeField]
			private string unlockName = string.Empty;
			public bool Evaluate() {
				// Reads the named unlock's value: for example, Greater with referenceValue 2
				// passes for a value of 3 and fails for 2.
				int value = Unlock_System.GetUnlock (unlockName).unlock_value;
				switch (comparer) {
				case UnlockComparer.Equal:
					return value == referenceValue;
				case UnlockComparer.Distinct:
					return value != referenceValue;
				case UnlockComparer.Greater:
					return value > referenceValue;
				case UnlockComparer.Lesser:
					return value < referenceValue;
				case UnlockComparer.GreaterOrEqual:
					return value >= referenceValue;
				case UnlockComparer.LesserOrEqual:
					return value <= referenceValue;
				default:
					// Reached only when a serialized comparer holds a number outside the enum.
					throw new InvalidOperationException(
						"Unknown unlock comparer value '" + comparer + "'");
				}
			}
		}
	}
}
