// Stand-in for the vendor shared base's input gestures (QuaneniaSoftware.Windows.Input): a mouse gesture of the wheel
// turned up or down with modifier keys, which 002's zoom control binds its scroll and zoom commands to.
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Input {

	/// <summary>The directions of the mouse wheel.</summary>
	public enum MouseWheelAction {
		WheelUp,
		WheelDown,
	}

	/// <summary>The mouse wheel turned in one direction with given modifier keys.</summary>
	public class MouseWheelGesture : MouseGesture {

		public MouseWheelGesture(MouseWheelAction action) : this(action, ModifierKeys.None) {
		}

		public MouseWheelGesture(MouseWheelAction action, ModifierKeys modifiers) : base(MouseAction.WheelClick, modifiers) {
			Action = action;
		}

		/// <summary>Gets the direction of the wheel.</summary>
		public MouseWheelAction Action { get; private set; }

		public override bool Matches(object targetElement, InputEventArgs inputEventArgs) {
			MouseWheelEventArgs args = inputEventArgs as MouseWheelEventArgs;
			if (args == null || Keyboard.Modifiers != Modifiers)
				return false;
			return Action == MouseWheelAction.WheelUp ? args.Delta > 0 : args.Delta < 0;
		}
	}
}
