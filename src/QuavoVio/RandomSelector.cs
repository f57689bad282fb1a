using System;
using System.Collections.Generic;

namespace QuavoVio {
	public static class RandomSelector {
		/// <summary>
		/// A selector over the items weighted by an int, e.g. weights 1 and 3 pick the second
		/// item three times in four.
		/// </summary>
		public static RandomSelector<T, int> CreateIntSelector<T>(IEnumerable<T> items, Func<T, int> weight) {
			return new RandomSelector<T, int>(items, weight, w => w);
		}

		public static RandomSelector<T, float> CreateFloatSelector<T>(IEnumerable<T> items, Func<T, float> weight) {
			return new RandomSelector<T, float>(items, weight, w => w);
		}
	}

	/// <summary>
	/// Picks one item at random, each with a chance proportional to its weight. Items whose weight
	/// is zero or less are never picked.
	/// </summary>
	public class RandomSelector<T, TWeight> {
		private readonly List<T> items = new List<T>();
		private readonly List<double> cumulativeWeights = new List<double>();
		private double totalWeight;

		public RandomSelector(IEnumerable<T> items, Func<T, TWeight> weight, Func<TWeight, double> toDouble) {
			foreach (var item in items) {
				double w = toDouble(weight(item));
				if (w > 0) {
					totalWeight += w;
					this.items.Add(item);
					this.cumulativeWeights.Add(totalWeight);
				}
			}
		}

		/// <summary>
		/// True when there is nothing to pick: no items, or none with a positive weight.
		/// </summary>
		public bool IsEmpty {
			get { return items.Count == 0; }
		}

		/// <summary>
		/// One item by weight, drawn with Unity's seeded Random; default(T) when empty.
		/// </summary>
		public T Select() {
			if (IsEmpty) {
				return default(T);
			}

			double roll = UnityEngine.Random.value * totalWeight;
			for (int i = 0; i < items.Count; i++) {
				if (roll < cumulativeWeights[i]) {
					return items[i];
				}
			}
			// Random.value can be exactly 1, which lands on the end of the last item's share.
			return items[items.Count - 1];
		}
	}
}
