/*
 * A serializable value-or-nothing holder, in which a flag records whether a value was supplied;
 * Create infers the type argument. The float and string subclasses give concrete non-generic
 * types.
 */
using UnityEngine;

namespace QuavoVio.Rx {
	public static class OptionalValue {
		public static OptionalValue<T> Create<T>(T value) {
			return new OptionalValue<T>(value);
		}
	}

	[System.Serializable]
	public class OptionalValue<T> {
		[SerializeField]
		private bool hasValue;
		[SerializeField]
		private T value;

		public OptionalValue() {
			this.hasValue = false;
			this.value = default(T);
		}

		public OptionalValue(T value) {
			this.hasValue = true;
			this.value = value;
		}

		/// <summary>
		/// A new instance is built on each call, so test HasValue rather than comparing against
		/// Empty by reference.
		/// </summary>
		public static OptionalValue<T> Empty {
			get {
				return new OptionalValue<T>();
			}
		}

		public bool HasValue {
			get { return hasValue; }
		}

		/// <summary>
		/// Returns default(T) instead of throwing when HasValue is false.
		/// </summary>
		public T Value {
			get { return this.value; }
		}
	}

	[System.Serializable]
	public class OptionalFloat : OptionalValue<float> {
		public OptionalFloat() : base() { }
		public OptionalFloat(float value) : base(value) { }
	}

	[System.Serializable]
	public class OptionalString : OptionalValue<string> {
		public OptionalString() : base() { }
		public OptionalString(string value) : base(value) { }
	}
}
