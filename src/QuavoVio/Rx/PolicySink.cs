/*
 * Merges several observable sources into one stream. It keeps the newest value from each source,
 * and whenever a source emits or is removed it hands those values and the current result to the
 * emission policy. When the policy returns a value, that value becomes LastValue and is pushed
 * through a BehaviorSubject, which starts at default(TResult) and gives each new subscriber the
 * current result first. Sources that have not emitted yet are left out of the evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleRx;
using SimpleRx.Subjects;

namespace QuavoVio.Rx {
	public class PolicySink<TInput, TResult> : SimpleRx.IObservable<TResult> {
		private TResult lastValue = default(TResult);
		private IEmissionPolicy<TInput, TResult> policy;

		private BehaviorSubject<TResult> subject = new BehaviorSubject<TResult>(default(TResult));
		private Dictionary<SimpleRx.IObservable<TInput>, ObservedData> observed = new Dictionary<SimpleRx.IObservable<TInput>, ObservedData>();

		public PolicySink(IEmissionPolicy<TInput, TResult> policy) {
			if (policy == null) {
				throw new ArgumentNullException("policy");
			}

			this.policy = policy;
		}

		public TResult LastValue {
			get { return lastValue; }
			private set {
				this.lastValue = value;
				subject.OnNext(this.lastValue);
			}
		}

		public IDisposable Subscribe(SimpleRx.IObserver<TResult> observer) {
			if (observer == null) {
				throw new ArgumentNullException("observer");
			}

			return subject.Subscribe(observer);
		}

		public IDisposable AddSource(SimpleRx.IObservable<TInput> observable) {
			if (observable == null) {
				throw new ArgumentNullException("observable");
			}

			// The entry is stored before subscribing, so a source that emits during Subscribe
			// already finds it; adding the same source twice throws from Dictionary.Add.
			var observer = new AnonymousObserver<TInput>((next) => this.OnObservableNext(observable, next));
			observed.Add(observable, new ObservedData(observer));
			observed[observable].Disposer = observable.Subscribe(observer);

			// Dispose the returned object only once: a second call looks up a key that is already
			// removed, and the indexer throws.
			return SimpleRx.Disposables.Disposable.Create(() => this.RemoveSource(observable));
		}

		private void EvaluatePolicy() {
			var usedEmissions =
				observed.Values
				.Where((observedData) => observedData.HasValue)
				.Select((observedData) => observedData.LastValue);

			// For example, with a summing aggregate policy and sources holding 2 and 3 the result
			// is 5; removing the second source re-evaluates to 2.
			var evaluateResult = policy.ApplyPolicy(usedEmissions, LastValue);
			if (evaluateResult.HasValue) {
				LastValue = evaluateResult.Value;
			}
		}

		private void OnObservableNext(SimpleRx.IObservable<TInput> observable, TInput next) {
			observed[observable].LastValue = next;
			EvaluatePolicy();
		}

		private void RemoveSource(SimpleRx.IObservable<TInput> observable) {
			var observedData = observed[observable];
			// The entry is removed before disposing and re-evaluating, so the result reflects only
			// the remaining sources; with none left the policy sees an empty sequence.
			observed.Remove(observable);
			observedData.Disposer.Dispose();

			EvaluatePolicy();
		}

		private class ObservedData {
			private TInput value;

			public ObservedData(SimpleRx.IObserver<TInput> observer) {
				this.Observer = observer;
				this.Disposer = null;
				this.HasValue = false;
				this.value = default(TInput);
			}

			public SimpleRx.IObserver<TInput> Observer { get; private set; }
			public IDisposable Disposer { get; set; }
			public bool HasValue { get; private set; }
			public TInput LastValue {
				get {
					if (!this.HasValue) {
						throw new InvalidOperationException("ObservedData has no defined value.");
					}

					return this.value;
				}
				set {
					HasValue = true;
					this.value = value;
				}
			}
		}
	}
}
