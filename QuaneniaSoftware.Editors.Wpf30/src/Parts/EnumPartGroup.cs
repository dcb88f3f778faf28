using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Windows;
using System.Windows.Data;

using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	/// <summary>
	/// Represents a group of an enum part.
	/// </summary>
	[DesignTimeVisible(false)]
	public class EnumPartGroup : TypeSpecificPartGroupBase<Enum> {

		/// <summary>
		/// Identifies the EnumType dependency property.
		/// </summary>
		public static readonly DependencyProperty EnumTypeProperty = EnumPart.EnumTypeProperty.AddOwner(typeof(EnumPartGroup), new FrameworkPropertyMetadata(null, null, new CoerceValueCallback(CoerceEnumType)));

		/// <summary>
		/// Identifies the IsEditable dependency property.
		/// </summary>
		public static readonly DependencyProperty IsEditableProperty = Part.IsEditableProperty.AddOwner(typeof(EnumPartGroup));
		/// <summary>
		/// Identifies the UseDescriptionAttributes dependency property.
		/// </summary>
		public static readonly DependencyProperty UseDescriptionAttributesProperty = EnumPart.UseDescriptionAttributesProperty.AddOwner(typeof(EnumPartGroup));

		/// <summary>
		/// Initializes the <see cref="EnumPartGroup"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EnumPartGroup() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumPartGroup), new FrameworkPropertyMetadata(typeof(EnumPartGroup)));
		}

		/// <summary>
		/// Coerces the EnumType value.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="baseValue">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object CoerceEnumType(DependencyObject d, object baseValue) {
			EnumPartGroup owner = d as EnumPartGroup;
			if ((owner != null) && (owner.Value != null) && (baseValue == null))
				return owner.Value.GetType();
			return baseValue;
		}

		/// <summary>
		/// Converts string text to the specified value type.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The converted value.</returns>
		protected internal override Enum ConvertFromString(string text) {
			Enum result;
			try {
				IStringValueConverter<Enum> stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && (stringValueConverter.CanConvertFromString(text))) {
					result = stringValueConverter.ConvertFromString(text);
				}
				else {
					result = EnumHelper.GetValue(this.EnumType, text, this.UseDescriptionAttributes);
				}
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex))
					throw;
				return null;
			}
			return result;
		}

		/// <summary>
		/// Converts the specified value type to a string value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The string value.</returns>
		protected internal override string ConvertToString(Enum value) {
			string result;
			try {
				IStringValueConverter<Enum> stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && (stringValueConverter.CanConvertToString((Enum)value))) {
					result = stringValueConverter.ConvertToString(value);
				}
				else {
					result = EnumHelper.GetValueText(value, this.UseDescriptionAttributes);
				}
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex))
					throw;
				return null;
			}
			return result;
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
		/// Generates the default items.
		/// </summary>
		/// <param name="defaultItems">The default items to alter or add to.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			EnumPart enumPart = new EnumPart();
			SyncBinding.CreateBinding(this, InitialValueProperty, enumPart, EnumPart.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, ValueProperty, enumPart, EnumPart.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(enumPart);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="PartGroupBase.DefaultItems"/> can be modified.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// <c>true</c> if the <see cref="PartGroupBase.DefaultItems"/> can be modified; otherwise, <c>false</c>. The default
		/// is <c>false</c>.
		/// </returns>
		public bool IsEditable {
			get { return (bool)this.GetValue(IsEditableProperty); }
			set { this.SetValue(IsEditableProperty, value); }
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
