using System.Windows;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	/// <summary>
	/// Creates a binding from <see cref="DependencyObject"/> object and property.
	/// </summary>
	internal class DependencyPropertyKeyBinding : DependencyObject {
		private DependencyObject sourceObject;
		private DependencyPropertyKey dependencyPropertyKey;
		private static readonly object defaultValue = new object();
		private static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value",  // Property name
			typeof(object),  // Property type
			typeof(DependencyPropertyKeyBinding),  // Owner type
			new FrameworkPropertyMetadata(defaultValue, new PropertyChangedCallback(OnValueChanged))
		);

		/// <summary>
		/// Initializes the binding.
		/// </summary>
		/// <param name="sourceObject">The <see cref="DependencyObject"/> to get property to bind to.</param>
		/// <param name="sourceProperty">The source <see cref="DependencyProperty"/> to bind to.</param>
		/// <param name="targetObject">The target <see cref="DependencyObject"/>.</param>
		/// <param name="targetProperty">The target <see cref="DependencyPropertyKey"/> to bind to.</param>
		public DependencyPropertyKeyBinding(DependencyObject sourceObject, DependencyProperty sourceProperty, DependencyObject targetObject, DependencyPropertyKey targetProperty) {
			this.sourceObject = targetObject;
			this.dependencyPropertyKey = targetProperty;

			Binding binding = new Binding() {
				Path = new PropertyPath(sourceProperty),
				Source = sourceObject
			};
			BindingOperations.SetBinding(this, ValueProperty, binding);
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DependencyPropertyKeyBinding dependencyObject = d as DependencyPropertyKeyBinding;

			if (dependencyObject != null) {
				// Update value on target
				dependencyObject.sourceObject.SetValue(dependencyObject.dependencyPropertyKey, dependencyObject.GetValue(ValueProperty));
			}
		}
	}
}
