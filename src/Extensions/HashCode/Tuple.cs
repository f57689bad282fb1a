using System.Collections;

namespace Extensions.HashCode {
	/// <summary>
	/// Values held together only to compute one hash code from all of them, e.g. for a class whose
	/// Equals compares several fields. A collection counts by its elements, so two arrays with the
	/// same contents hash alike.
	/// </summary>
	public class Tuple<T1, T2, T3, T4, T5, T6, T7> {
		private readonly object[] values;

		public Tuple(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7) {
			this.values = new object[] { value1, value2, value3, value4, value5, value6, value7 };
		}

		public override int GetHashCode() {
			int hash = 17;
			foreach (var value in values) {
				hash = hash * 31 + HashOf(value);
			}
			return hash;
		}

		private static int HashOf(object value) {
			if (value == null) {
				return 0;
			}

			var collection = value as IEnumerable;
			if (collection != null && !(value is string)) {
				int hash = 19;
				foreach (var element in collection) {
					hash = hash * 31 + HashOf(element);
				}
				return hash;
			}

			return value.GetHashCode();
		}
	}
}
