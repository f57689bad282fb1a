using System;

namespace QuavoVio.Extensions {
	/// <summary>
	/// Arrays used as small immutable lists: every change returns a new array and leaves the
	/// original as it was.
	/// </summary>
	public static class ArrayExtensions {
		/// <summary>
		/// A copy one element longer with the item last.
		/// </summary>
		public static T[] Add<T>(this T[] array, T item) {
			var result = new T[array.Length + 1];
			Array.Copy(array, result, array.Length);
			result[array.Length] = item;
			return result;
		}

		/// <summary>
		/// A copy with the same elements.
		/// </summary>
		public static T[] Copy<T>(this T[] array) {
			return Slice(array, 0, array.Length);
		}

		/// <summary>
		/// A copy without the first element equal to the item; the same contents when none is.
		/// </summary>
		public static T[] Remove<T>(this T[] array, T item) {
			int index = Array.IndexOf(array, item);
			if (index < 0) {
				return Slice(array, 0, array.Length);
			}

			return Remove(array, index);
		}

		/// <summary>
		/// A copy without the element at the index, e.g. removing 1 from [a, b, c] gives [a, c].
		/// </summary>
		public static T[] Remove<T>(this T[] array, int index) {
			if (index < 0 || index >= array.Length) {
				throw new ArgumentOutOfRangeException("index");
			}

			var result = new T[array.Length - 1];
			Array.Copy(array, 0, result, 0, index);
			Array.Copy(array, index + 1, result, index, array.Length - index - 1);
			return result;
		}

		/// <summary>
		/// Index of the first element equal to the item, or -1.
		/// </summary>
		public static int IndexOf<T>(this T[] array, T item) {
			return Array.IndexOf(array, item);
		}

		/// <summary>
		/// The elements from start up to, but not including, end: [a, b, c].Slice(0, 2) gives
		/// [a, b].
		/// </summary>
		public static T[] Slice<T>(this T[] array, int start, int end) {
			if (start < 0 || end > array.Length || start > end) {
				throw new ArgumentOutOfRangeException("end", "Slice [" + start + ", " + end + ") is outside an array of " + array.Length);
			}

			var result = new T[end - start];
			Array.Copy(array, start, result, 0, end - start);
			return result;
		}

		/// <summary>
		/// The elements from start to the end: [a, b, c].SliceToEnd(1) gives [b, c].
		/// </summary>
		public static T[] SliceToEnd<T>(this T[] array, int start) {
			return Slice(array, start, array.Length);
		}

		/// <summary>
		/// A copy in random order (Fisher-Yates on Unity's seeded Random).
		/// </summary>
		public static T[] Shuffled<T>(this T[] array) {
			var result = (T[])array.Clone();
			for (int i = result.Length - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = result[i];
				result[i] = result[j];
				result[j] = swap;
			}
			return result;
		}
	}
}
