namespace QuavoVio.Rx {
	public static class BooleanEmissionPolicy {
		/// <summary>
		/// True when any source's latest value is true, false when none is or no source has
		/// emitted; emits only when that result changes.
		/// </summary>
		public static readonly IEmissionPolicy<bool, bool> OrEmissionPolicy =
			new AggregateEmissionPolicy<bool>(false, (result, value) => result || value);
	}
}
