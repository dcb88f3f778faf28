namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	using QuaneniaSoftware.Windows.Media;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Markup;

	/// <summary>
	/// Provides a markup extension that synchronizes two dependency properties via data binding.
	/// </summary>
	/// <remarks>
	/// Use the <see cref="SyncBinding" /> for a XAML based approach of using the <see cref="SyncBindingWorker" /> in this assembly.
	/// </remarks>
	/// <seealso cref="SyncBindingWorker"/>
	public class SyncBinding : StaticResourceExtension {

		private IValueConverter	 converter = null;
		private string			 elementName;
		private string			 path;
		private RelativeSource      relativeSource = null;
		private FrameworkElement     source = null;
		private UpdatedBoundPropertyCallback   updatedBoundPropertyCallback = null;
		private UpdateSourceTrigger      updateSourceTrigger = UpdateSourceTrigger.Default;

		/// <summary>
		/// Initializes a new instance of the <see cref="SyncBinding"/> class.
		/// </summary>
		public SyncBinding() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SyncBinding"/> class.
		/// </summary>
		/// <param name="path">The binding's <see cref="Path" />.</param>
		public SyncBinding(string path) : base() {
			this.Path = path;
		}

		private SyncBindingWorker CreateInternalBindingWorker(FrameworkElement targetElement, object targetProperty) {
			if (targetElement == null)
				throw new ArgumentNullException(Resources.GetString(Resources.Name.SyncBinding_MissingTargetElement));
			if (targetProperty == null)
				throw new ArgumentNullException(Resources.GetString(Resources.Name.SyncBinding_MissingTargetProperty));

			FrameworkElement sourceElement = Source;
			if (sourceElement == null) {
				// Targeted directly at an element by name
				if (!String.IsNullOrEmpty(ElementName))
					sourceElement = targetElement.FindName(ElementName) as FrameworkElement;

				// Targeted using a relative source
				else if (RelativeSource != null) {
					switch (RelativeSource.Mode) {
						case RelativeSourceMode.TemplatedParent:
							sourceElement = targetElement.TemplatedParent as FrameworkElement;
							break;
						case RelativeSourceMode.Self:
							sourceElement = targetElement;
							break;
						case RelativeSourceMode.FindAncestor:
							int ancestorLevel = RelativeSource.AncestorLevel;
							sourceElement = targetElement;
							while (ancestorLevel-- > 0)
								sourceElement = VisualTreeHelperExtended.GetAncestor(sourceElement, RelativeSource.AncestorType) as FrameworkElement;
							break;
						case RelativeSourceMode.PreviousData:
							throw new InvalidOperationException(Resources.GetString(Resources.Name.SyncBinding_UnsupportedRelativeSourceMode));
					}
				}
			}

			if (sourceElement == null)
				throw new InvalidOperationException(Resources.GetString(Resources.Name.SyncBinding_MissingSourceElement));

			return new SyncBindingWorker(sourceElement, this.Path, targetElement, targetProperty, this.UpdateSourceTrigger, this.Converter, this.UpdatedBoundPropertyCallback);
		}

		/// <summary>
		/// Gets or sets the converter used to convert the value of the binding.
		/// </summary>
		/// <value>An <see cref="IValueConverter"/>, or a null reference if there is no converter.</value>
		public IValueConverter Converter {
			get { return this.converter; }
			set { this.converter = value; }
		}

		/// <summary>
		/// Creates a binding.
		/// </summary>
		/// <param name="targetElement">The target element.</param>
		/// <param name="targetProperty">The target property.</param>
		public void CreateBinding(FrameworkElement targetElement, object targetProperty) {

			// Create the processor
			SyncBindingWorker worker = this.CreateInternalBindingWorker(targetElement, targetProperty);
			worker.UpdateTarget();
		}
		
		/// <summary>
		/// Creates a binding between the specified source element and property and target element and property.
		/// </summary>
		/// <param name="sourceElement">The source element.</param>
		/// <param name="sourceProperty">The source property.</param>
		/// <param name="targetElement">The target element.</param>
		/// <param name="targetProperty">The target property.</param>
		public static SyncBindingWorker CreateBinding(FrameworkElement sourceElement, DependencyProperty sourceProperty, FrameworkElement targetElement, DependencyProperty targetProperty) {
			return CreateBinding(sourceElement, sourceProperty, targetElement, targetProperty, UpdateSourceTrigger.Default, null, null);
		}

		/// <summary>
		/// Creates a binding between the specified source element and property and target element and property.
		/// </summary>
		/// <param name="sourceElement">The source element.</param>
		/// <param name="sourceProperty">The source property.</param>
		/// <param name="targetElement">The target element.</param>
		/// <param name="targetProperty">The target property.</param>
		/// <param name="updateSourceTrigger">The <see cref="UpdateSourceTrigger" /> to use for setting the source's value.</param>
		public static SyncBindingWorker CreateBinding(FrameworkElement sourceElement, DependencyProperty sourceProperty, FrameworkElement targetElement, DependencyProperty targetProperty, UpdateSourceTrigger updateSourceTrigger) {
			return CreateBinding(sourceElement, sourceProperty, targetElement, targetProperty, updateSourceTrigger, null, null);
		}

		/// <summary>
		/// Creates a binding between the specified source element and property and target element and property.
		/// </summary>
		/// <param name="sourceElement">The source element.</param>
		/// <param name="sourceProperty">The source property.</param>
		/// <param name="targetElement">The target element.</param>
		/// <param name="targetProperty">The target property.</param>
		/// <param name="updateSourceTrigger">The <see cref="UpdateSourceTrigger" /> to use for setting the source's value.</param>
		/// <param name="converter">The <see cref="IValueConverter" /> to use for converting values between the properties.</param>
		public static SyncBindingWorker CreateBinding(FrameworkElement sourceElement, DependencyProperty sourceProperty, FrameworkElement targetElement, DependencyProperty targetProperty, UpdateSourceTrigger updateSourceTrigger, IValueConverter converter) {
			return CreateBinding(sourceElement, sourceProperty, targetElement, targetProperty, updateSourceTrigger, converter, null);
		}

		/// <summary>
		/// Creates a binding between the specified source element and property and target element and property.
		/// </summary>
		/// <param name="sourceElement">The source element.</param>
		/// <param name="sourceProperty">The source property.</param>
		/// <param name="targetElement">The target element.</param>
		/// <param name="targetProperty">The target property.</param>
		/// <param name="updateSourceTrigger">The <see cref="UpdateSourceTrigger" /> to use for setting the source's value.</param>
		/// <param name="converter">The <see cref="IValueConverter" /> to use for converting values between the properties.</param>
		/// <param name="updatedBoundPropertyCallback">The <see cref="UpdatedBoundPropertyCallback" />.</param>
		public static SyncBindingWorker CreateBinding(FrameworkElement sourceElement, DependencyProperty sourceProperty, FrameworkElement targetElement, DependencyProperty targetProperty, UpdateSourceTrigger updateSourceTrigger, IValueConverter converter, UpdatedBoundPropertyCallback updatedBoundPropertyCallback) {

			// Create the processor
			SyncBindingWorker worker = new SyncBindingWorker(sourceElement, sourceProperty, targetElement, targetProperty, updateSourceTrigger, converter, updatedBoundPropertyCallback);
			worker.UpdateTarget();

			return worker;
		}

		/// <summary>
		/// Gets or sets the name of the element that the binding's source comes from.
		/// </summary>
		/// <value>A string containing the element's name in XAML; otherwise a null reference if the element is not named.</value>
		public string ElementName {
			get { return this.elementName; }
			set { this.elementName = value; }
		}

		/// <summary>
		/// Gets or sets the property path.
		/// </summary>
		/// <value>A path, consisting of an optional sequence of property names separated by periods.</value>
		[ConstructorArgument("path")]
		public string Path {
			get { return this.path; }
			set { this.path = value; }
		}

		/// <summary>
		/// Returns an object that is set as the value of the target property for this markup extension.
		/// </summary>
		/// <param name="serviceProvider">Object that that can provide services for the markup extension.</param>
		/// <returns>The value of this extension, which is the value to be set on the binding target property.</returns>
		/// <exception cref="InvalidOperationException"><paramref name="serviceProvider" /> does not provide an <see cref="IProvideValueTarget" /> service.</exception>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			if (serviceProvider == null)
				throw new InvalidOperationException(Resources.GetString(Resources.Name.SyncBinding_MissingSyncTarget));
				
			// Get the target object and property being given the value of this markup extension
			IProvideValueTarget iProvideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
			if (iProvideValueTarget == null)
				throw new InvalidOperationException(Resources.GetString(Resources.Name.SyncBinding_MissingSyncTarget));
			FrameworkElement targetElement = iProvideValueTarget.TargetObject as FrameworkElement;
			if (targetElement == null)
				throw new InvalidOperationException(Resources.GetString(Resources.Name.SyncBinding_MissingTargetElement));

			return this.CreateInternalBindingWorker(targetElement, iProvideValueTarget.TargetProperty).GetSourceValue();
		}

		/// <summary>
		/// Gets or sets the <see cref="RelativeSource" /> to use to find the source.
		/// </summary>
		/// <value>A <see cref="RelativeSource" />.</value>
		public RelativeSource RelativeSource {
			get { return this.relativeSource; }
			set { this.relativeSource = value; }
		}

		/// <summary>
		/// Gets or sets the source object to use instead of the default source object.
		/// </summary>
		/// <value>A XAML-defined object.</value>
		public FrameworkElement Source {
			get { return this.source; }
			set { this.source = value; }
		}

		/// <summary>
		/// Gets or sets a callback that will be executed when the source property changes or when to set the target's value.
		/// </summary>
		/// <value>An <see cref="UpdatedBoundPropertyCallback" />.</value>
		public UpdatedBoundPropertyCallback UpdatedBoundPropertyCallback {
			get { return this.updatedBoundPropertyCallback; }
			set { this.updatedBoundPropertyCallback = value; }
		}

		/// <summary>
		/// Gets or sets a value that indicates under whichcircumstances the source will update itself.
		/// </summary>
		/// <value>An <see cref="UpdateSourceTrigger" /> enumeration value.</value>
		/// <remarks>The default value is <see cref="UpdateSourceTrigger.Default" />.</remarks>
		/// <seealso cref="UpdateSourceTrigger" />
		public UpdateSourceTrigger UpdateSourceTrigger {
			get { return this.updateSourceTrigger; }
			set { this.updateSourceTrigger = value; }
		}

	}
}
