/*
 * An immutable pair with value equality: components are compared with their own Equals, and a null
 * component matches only null. The hash XORs the component hashes, with a null component
 * contributing nothing.
 */
using System;

namespace QuavoVio {
	public class Tuple<T1, T2> {
		public Tuple(T1 value1, T2 value2) {
			this.Value1 = value1;
			this.Value2 = value2;
		}

		public T1 Value1 { get; private set; }
		public T2 Value2 { get; private set; }

		public override bool Equals(object obj) {			
			var other = obj as Tuple<T1, T2>;
			// Only tuples of the same type can be equal; null is filtered out here because the
			// typed overload reads its argument without a check.
			return other != null && Equals(other);
		}

		public bool Equals(Tuple<T1, T2> tuple) {
			if ((tuple.Value1 == null && this.Value1 != null) || (tuple.Value1 != null && this.Value1 == null)) {
				return false;
			}

			if ((tuple.Value2 == null && this.Value2 != null) || (tuple.Value2 != null && this.Value2 == null)) {
				return false;
			}

			// The null checks above ensure both sides agree on which components are null, so from
			// here only non-null components are compared.
			if (tuple.Value1 == null) {
				if (tuple.Value2 == null) { return true; }
				if (tuple.Value2.Equals(this.Value2)) { return true; }
			}
			else {
				if (!tuple.Value1.Equals(this.Value1)) { return false; }
				if (tuple.Value2 == null) { return true; }

				return tuple.Value2.Equals(this.Value2);
			}

			return false;
		}

		public override int GetHashCode() {
			if (Value1 == null && Value2 == null) { return 0; }
			if (Value1 == null) { return Value2.GetHashCode(); }
			if (Value2 == null) { return Value1.GetHashCode(); }

			// Equal component hashes cancel out; for example, Tuple(1, 1) hashes to 1 ^ 1 = 0.
			return Value1.GetHashCode() ^ Value2.GetHashCode();
		}
	}
}
