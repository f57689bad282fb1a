/*
 * Folds all incoming elements into one value, starting from a fixed seed, and suppresses the
 * result by returning an empty optional when it equals the previous emission.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591
namespace QuavoVio.Rx {
	public class AggregateEmissionPolicy<T> : IEmissionPolicy<T, T> {
		private readonly T seedValue;
		private readonly Func<T, T, T> aggregateFunction;

		public AggregateEmissionPolicy(T seedValue, Func<T, T, T> aggregateFunction) {
			this.seedValue = seedValue;
			this.aggregateFunction = aggregateFunction;
		}

		public OptionalValue<T> ApplyPolicy(IEnumerable<T> elements, T lastEmission) {
			// An empty sequence yields the seed; for example, seed 0 with addition over {2, 3}
			// gives 5, and if lastEmission is already 5 nothing is emitted.
			T t = elements.Aggregate(this.seedValue, this.aggregateFunction);

			if (EqualityComparer<T>.Default.Equals(t, lastEmission)) {
				return OptionalValue<T>.Empty;
			} else {
				return OptionalValue.Create(t);
			}
		}
	}
}
#pragma warning restore 1591
