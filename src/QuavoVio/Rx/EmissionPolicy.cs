/*
 * Reduces the incoming elements with a caller-supplied function and emits the result only when it
 * differs, by default equality, from the last emission.
 */
using System;
using System.Collections.Generic;

namespace QuavoVio.Rx {
	public class EmissionPolicy<T> : IEmissionPolicy<T, T> {
		private readonly Func<IEnumerable<T>, T> evaluationPredicate;

		public EmissionPolicy(Func<IEnumerable<T>, T> policyEvaluation) {
			this.evaluationPredicate = policyEvaluation;
		}

		public OptionalValue<T> ApplyPolicy(IEnumerable<T> elements, T lastEmission) {
			// For example, a maximum function over {1, 4} gives 4, which is returned as empty if
			// lastEmission is 4.
			T t = this.evaluationPredicate(elements);
			if (EqualityComparer<T>.Default.Equals(t, lastEmission)) {
				return OptionalValue<T>.Empty;
			} else {
				return OptionalValue.Create(t);
			}
		}
	}
}
