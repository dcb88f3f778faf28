// Stand-in for the vendor's sync binding worker (QuaneniaSoftware.Windows.Controls.Editors.Primitives), written from
// 001's SyncBinding and parts: it keeps a target property in step with a source property, through a converter, and
// writes target changes back to the source when its update trigger says so.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>Called after a sync binding wrote a value back to the source property of <paramref name="element"/>.</summary>
	public delegate void UpdatedBoundPropertyCallback(FrameworkElement element, DependencyPropertyDescriptor descriptor);

	/// <summary>Keeps a target dependency property and a source dependency property in step.</summary>
	public sealed class SyncBindingWorker {

		private readonly FrameworkElement sourceElement;
		private readonly DependencyProperty sourceProperty;
		private readonly FrameworkElement targetElement;
		private readonly DependencyProperty targetProperty;
		private readonly UpdateSourceTrigger updateSourceTrigger;
		private readonly IValueConverter converter;
		private readonly UpdatedBoundPropertyCallback updatedBoundPropertyCallback;
		private bool isUpdating;

		/// <param name="sourceProperty">A <see cref="DependencyProperty"/> of the source, or the name of one.</param>
		/// <param name="targetProperty">A <see cref="DependencyProperty"/> of the target, or the name of one.</param>
		public SyncBindingWorker(FrameworkElement sourceElement, object sourceProperty, FrameworkElement targetElement, object targetProperty, UpdateSourceTrigger updateSourceTrigger, IValueConverter converter, UpdatedBoundPropertyCallback updatedBoundPropertyCallback) {
			if (sourceElement == null) throw new ArgumentNullException("sourceElement");
			if (targetElement == null) throw new ArgumentNullException("targetElement");
			this.sourceElement = sourceElement;
			this.sourceProperty = Resolve(sourceElement, sourceProperty);
			this.targetElement = targetElement;
			this.targetProperty = Resolve(targetElement, targetProperty);
			this.converter = converter;
			this.updatedBoundPropertyCallback = updatedBoundPropertyCallback;
			if (updateSourceTrigger == UpdateSourceTrigger.Default) {
				FrameworkPropertyMetadata metadata = this.targetProperty.GetMetadata(targetElement) as FrameworkPropertyMetadata;
				updateSourceTrigger = metadata != null ? metadata.DefaultUpdateSourceTrigger : UpdateSourceTrigger.PropertyChanged;
				if (updateSourceTrigger == UpdateSourceTrigger.Default)
					updateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			}
			this.updateSourceTrigger = updateSourceTrigger;

			DependencyPropertyDescriptor.FromProperty(this.sourceProperty, sourceElement.GetType()).AddValueChanged(sourceElement, OnSourceChanged);
			DependencyPropertyDescriptor.FromProperty(this.targetProperty, targetElement.GetType()).AddValueChanged(targetElement, OnTargetChanged);
			if (updateSourceTrigger == UpdateSourceTrigger.LostFocus)
				targetElement.LostFocus += OnTargetLostFocus;
		}

		/// <summary>Gets whether the target holds a change not yet written to the source.</summary>
		public bool IsTargetChangePending { get; private set; }

		/// <summary>Returns the source value converted for the target.</summary>
		public object GetSourceValue() {
			object value = sourceElement.GetValue(sourceProperty);
			return converter != null ? converter.Convert(value, targetProperty.PropertyType, null, CultureInfo.CurrentCulture) : value;
		}

		/// <summary>Writes the source value to the target; returns whether the target changed.</summary>
		public bool UpdateTarget() {
			object value = GetSourceValue();
			IsTargetChangePending = false;
			if (value == Binding.DoNothing || value == DependencyProperty.UnsetValue || Equals(value, targetElement.GetValue(targetProperty)))
				return false;
			Set(targetElement, targetProperty, value);
			return true;
		}

		/// <summary>Writes the target value back to the source; returns whether the source changed.</summary>
		public bool UpdateSource() {
			object value = targetElement.GetValue(targetProperty);
			if (converter != null)
				value = converter.ConvertBack(value, sourceProperty.PropertyType, null, CultureInfo.CurrentCulture);
			IsTargetChangePending = false;
			if (value == Binding.DoNothing || value == DependencyProperty.UnsetValue || Equals(value, sourceElement.GetValue(sourceProperty)))
				return false;
			Set(sourceElement, sourceProperty, value);
			if (updatedBoundPropertyCallback != null)
				updatedBoundPropertyCallback(sourceElement, DependencyPropertyDescriptor.FromProperty(sourceProperty, sourceElement.GetType()));
			return true;
		}

		private void Set(DependencyObject element, DependencyProperty property, object value) {
			isUpdating = true;
			try {
				element.SetCurrentValue(property, value);
			}
			finally {
				isUpdating = false;
			}
		}

		private void OnSourceChanged(object sender, EventArgs e) {
			if (!isUpdating)
				UpdateTarget();
		}

		private void OnTargetChanged(object sender, EventArgs e) {
			if (isUpdating)
				return;
			if (updateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
				UpdateSource();
			else
				IsTargetChangePending = true;
		}

		private void OnTargetLostFocus(object sender, RoutedEventArgs e) {
			if (IsTargetChangePending)
				UpdateSource();
		}

		private static DependencyProperty Resolve(FrameworkElement element, object property) {
			DependencyProperty dependencyProperty = property as DependencyProperty;
			if (dependencyProperty != null)
				return dependencyProperty;
			string name = property as string;
			if (!string.IsNullOrEmpty(name)) {
				DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromName(name, element.GetType(), element.GetType());
				if (descriptor != null)
					return descriptor.DependencyProperty;
			}
			throw new ArgumentException("The property is not a dependency property of the element.", "property");
		}
	}
}
