// Stand-in for the vendor shared base's routed event argument types (QuaneniaSoftware.Windows).
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows {

	/// <summary>Routed event data of a property value that has changed.</summary>
	public class PropertyChangedRoutedEventArgs<T> : RoutedEventArgs {

		public PropertyChangedRoutedEventArgs(T oldValue, T newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		public PropertyChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue) : base(routedEvent) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		/// <summary>Gets the value before the change.</summary>
		public T OldValue { get; private set; }

		/// <summary>Gets the value after the change.</summary>
		public T NewValue { get; private set; }
	}

	/// <summary>Routed event data of a property value about to change; a handler may cancel the change.</summary>
	public class PropertyChangingRoutedEventArgs<T> : RoutedEventArgs {

		public PropertyChangingRoutedEventArgs(T oldValue, T newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		public PropertyChangingRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue) : base(routedEvent) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		/// <summary>Gets the current value.</summary>
		public T OldValue { get; private set; }

		/// <summary>Gets the value the property is about to take.</summary>
		public T NewValue { get; private set; }

		/// <summary>Gets or sets whether the change is cancelled.</summary>
		public bool Cancel { get; set; }
	}

	public class BooleanPropertyChangedRoutedEventArgs : PropertyChangedRoutedEventArgs<bool> {
		public BooleanPropertyChangedRoutedEventArgs(bool oldValue, bool newValue) : base(oldValue, newValue) { }
		public BooleanPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, bool oldValue, bool newValue) : base(routedEvent, oldValue, newValue) { }
	}

	public class StringPropertyChangedRoutedEventArgs : PropertyChangedRoutedEventArgs<string> {
		public StringPropertyChangedRoutedEventArgs(string oldValue, string newValue) : base(oldValue, newValue) { }
		public StringPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, string oldValue, string newValue) : base(routedEvent, oldValue, newValue) { }
	}

	public class StringPropertyChangingRoutedEventArgs : PropertyChangingRoutedEventArgs<string> {
		public StringPropertyChangingRoutedEventArgs(string oldValue, string newValue) : base(oldValue, newValue) { }
		public StringPropertyChangingRoutedEventArgs(RoutedEvent routedEvent, string oldValue, string newValue) : base(routedEvent, oldValue, newValue) { }
	}

	public class SecureStringPropertyChangedRoutedEventArgs : PropertyChangedRoutedEventArgs<SecureString> {
		public SecureStringPropertyChangedRoutedEventArgs(SecureString oldValue, SecureString newValue) : base(oldValue, newValue) { }
		public SecureStringPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, SecureString oldValue, SecureString newValue) : base(routedEvent, oldValue, newValue) { }
	}

	public class SecureStringPropertyChangingRoutedEventArgs : PropertyChangingRoutedEventArgs<SecureString> {
		public SecureStringPropertyChangingRoutedEventArgs(SecureString oldValue, SecureString newValue) : base(oldValue, newValue) { }
		public SecureStringPropertyChangingRoutedEventArgs(RoutedEvent routedEvent, SecureString oldValue, SecureString newValue) : base(routedEvent, oldValue, newValue) { }
	}

	public class ObjectPropertyChangedRoutedEventArgs : PropertyChangedRoutedEventArgs<object> {
		public ObjectPropertyChangedRoutedEventArgs(object oldValue, object newValue) : base(oldValue, newValue) { }
		public ObjectPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue) : base(routedEvent, oldValue, newValue) { }
	}

	/// <summary>Routed event data of an action that a handler may cancel.</summary>
	public class CancelRoutedEventArgs : RoutedEventArgs {

		public CancelRoutedEventArgs() { }

		public CancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }

		public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

		/// <summary>Gets or sets whether the action is cancelled.</summary>
		public bool Cancel { get; set; }
	}

	/// <summary>Routed event data carrying a context menu that handlers may fill or replace.</summary>
	public class ContextMenuItemRoutedEventArgs : RoutedEventArgs {

		public ContextMenuItemRoutedEventArgs(ContextMenu item, RoutedEvent routedEvent, object source) : base(routedEvent, source) {
			Item = item;
		}

		/// <summary>Gets or sets the context menu.</summary>
		public ContextMenu Item { get; set; }
	}
}
