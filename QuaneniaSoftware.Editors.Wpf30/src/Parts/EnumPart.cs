using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Windows;

using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

	/// <summary>
	/// Represents a part of an enum.
	/// </summary>
	[DesignTimeVisible(false)]
	public class EnumPart : TypeSpecificPartBase<Enum> {

		/// <summary>
		/// Identifies the EnumType dependency property.
		/// </summary>
		public static readonly DependencyProperty EnumTypeProperty = EnumListBox.EnumTypeProperty.AddOwner(typeof(EnumPart), new FrameworkPropertyMetadata(null, null, new CoerceValueCallback(CoerceEnumType)));

		/// <summary>
		/// Identifies the UseDescriptionAttributes dependency property.
		/// </summary>
		public static readonly DependencyProperty UseDescriptionAttributesProperty = EnumListBox.UseDescriptionAttributesProperty.AddOwner(typeof(EnumPart), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnUseDescriptionAttributesChanged)));

		/// <summary>
		/// Initializes the <see cref="EnumPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EnumPart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumPart), new FrameworkPropertyMetadata(typeof(EnumPart)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public EnumPart() {
			this.UpdateMask();
		}

		/// <summary>
		/// Coerces the EnumType value.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="baseValue">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object CoerceEnumType(DependencyObject d, object baseValue) {
			EnumPart owner = d as EnumPart;
			if ((owner != null) && (owner.Value != null) && (baseValue == null))
				return owner.Value.GetType();
			return baseValue;
		}

		/// <summary>
		/// Called when the UseDescriptionAttributes property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="e"></param>
		private static void OnUseDescriptionAttributesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			EnumPart owner = d as EnumPart;
			if (owner != null)
				owner.UpdateStringValueFromValue();
		}

		/// <summary>
		/// Updates the mask property.
		/// </summary>
		private void UpdateMask() {
			string newValue = @"\d";
			if (this.Mask != newValue) {
				this.Mask = newValue;
				this.UpdateStringValueFromValue();
			}
		}

		/// <summary>
		/// Updates the internal string value when the value changes.
		/// </summary>
		private void UpdateStringValueFromValue() {
			this.BeginStringValueUpdate();
			try {
				this.StringValue = this.GetString(this.DisplayValue);
			}
			finally {
				this.EndStringValueUpdate();
			}
		}

		/// <summary>
		/// Gets or sets the type of the enum this part represents.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An <see cref="Type"/> instance.
		/// </returns>
		public Type EnumType {
			get { return (Type)this.GetValue(EnumTypeProperty); }
			set { this.SetValue(EnumTypeProperty, value); }
		}

		/// <summary>
		/// Gets a string representing the specified value.
		/// </summary>
		/// <param name="value">The value to retrieve the string for.</param>
		/// <returns>The string for the specified value.</returns>
		protected override string GetString(Enum value) {
			return EnumHelper.GetValueText(value, this.UseDescriptionAttributes);
		}

		/// <summary>
		/// Called when the Value property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnValueChanged(Enum oldValue, Enum newValue) {
			this.CoerceValue(EnumTypeProperty);
			base.OnValueChanged(oldValue, newValue);
		}

		/// <summary>
		/// Attempts to update the value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string value to retrieve the value from.</param>
		/// <param name="value">If the method returns <c>true</c>, contains the retrieved value.</param>
		/// <returns>
		/// <c>true</c> if the value retrieval is successful; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Enum value) {
			bool success;
			value = null;

			if (string.IsNullOrEmpty(stringValue))
				return this.IsNullAllowed;

			try {
				value = EnumHelper.GetValue(this.EnumType, stringValue, this.UseDescriptionAttributes);
				success = (value != null) || this.IsNullAllowed;
			}
			catch (ArgumentException) {
				success = false;
			}
			catch (FormatException) {
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="DescriptionAttribute"/> is used for name values.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// <c>true</c> if the <see cref="DescriptionAttribute"/> is used for name values; otherwise, <c>false</c>. The default
		/// is <c>false</c>.
		/// </returns>
		public bool UseDescriptionAttributes {
			get { return (bool)this.GetValue(UseDescriptionAttributesProperty); }
			set { this.SetValue(UseDescriptionAttributesProperty, value); }
		}
	}
}
