namespace QuavoVio.Extensions.NGUI {
	public static class UIButtonKeysExtensions {
		/// <summary>
		/// Sets where the left, right, up and down keys move the selection from this button; null
		/// leaves that direction with no target.
		/// </summary>
		public static void SetNavigation(this UIButtonKeys button, UIButtonKeys left, UIButtonKeys right, UIButtonKeys up, UIButtonKeys down) {
			button.selectOnLeft = left;
			button.selectOnRight = right;
			button.selectOnUp = up;
			button.selectOnDown = down;
		}
	}
}
