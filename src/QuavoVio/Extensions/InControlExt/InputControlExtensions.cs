using InControl;

namespace QuavoVio.Extensions.InControlExt {
	public static class InputControlExtensions {
		/// <summary>
		/// False for the analog controls, the stick directions and the triggers; true for every
		/// other control, which is either pressed or not.
		/// </summary>
		public static bool IsButton(this InputControl control) {
			switch (control.Target) {
				case InputControlType.LeftStickUp:
				case InputControlType.LeftStickDown:
				case InputControlType.LeftStickLeft:
				case InputControlType.LeftStickRight:
				case InputControlType.RightStickUp:
				case InputControlType.RightStickDown:
				case InputControlType.RightStickLeft:
				case InputControlType.RightStickRight:
				case InputControlType.LeftTrigger:
				case InputControlType.RightTrigger:
					return false;
				default:
					return true;
			}
		}
	}
}
