namespace QuavoVio {
	/// <summary>
	/// The array helpers of QuavoVio.Extensions that scripts importing only QuavoVio call.
	/// </summary>
	public static class ArrayExtensions {
		/// <summary>
		/// A copy without the element at the index, e.g. removing 1 from [a, b, c] gives [a, c].
		/// </summary>
		public static T[] Remove<T>(this T[] array, int index) {
			return Extensions.ArrayExtensions.Remove(array, index);
		}
	}
}
