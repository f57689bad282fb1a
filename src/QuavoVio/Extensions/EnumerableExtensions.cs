using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoVio.Extensions {
	public static class EnumerableExtensions {
		/// <summary>
		/// A sorted copy in which elements that compare equal keep their original order.
		/// </summary>
		public static List<T> StableSort<T>(this IEnumerable<T> source, Comparison<T> comparison) {
			// OrderBy is a stable sort.
			return source.OrderBy(item => item, Comparer<T>.Create(comparison)).ToList();
		}
	}
}
