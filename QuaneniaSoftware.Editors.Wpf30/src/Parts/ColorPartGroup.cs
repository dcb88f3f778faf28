using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;

using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;


namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using Media = System.Windows.Media;

	/// <summary>
	/// Represents a group of a color parts.
	/// </summary>
	[DesignTimeVisible(false)]
	public class ColorPartGroup : RangeTypeSpecificPartGroupBase<Media.Color?> {

		/// <summary>
		/// Identifies the EditableParts dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = ColorPart.EditablePartsProperty.AddOwner(typeof(ColorPartGroup));

		/// <summary>
		/// Identifies the ExportFormat dependency property.
		/// </summary>
		public static readonly DependencyProperty ExportFormatProperty = DependencyProperty.Register("ExportFormat", typeof(string), typeof(ColorPartGroup), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnExportFormatChanged)));

		/// <summary>
		/// Identifies the Format dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(ColorPartGroup), new FrameworkPropertyMetadata("#,#,#,#", new PropertyChangedCallback(OnFormatChanged)));

		/// <summary>
		/// Identifies the IsAlphaComponentVisible dependency property.
		/// </summary>
		public static readonly DependencyProperty IsAlphaComponentVisibleProperty = ColorPart.IsAlphaComponentVisibleProperty.AddOwner(typeof(ColorPartGroup));

		/// <summary>
		/// Initializes the <see cref="ColorPartGroup"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ColorPartGroup() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPartGroup), new FrameworkPropertyMetadata(typeof(ColorPartGroup)));
		}

		/// <summary>
		/// Gets a resolved export format to use during string conversions.
		/// </summary>
		/// <returns>Export format.</returns>
		private string ExportFormatResolved {
			get {
				string format = this.ExportFormat;
				if (string.IsNullOrEmpty(format))
					return this.Format;
				return format;
			}
		}

		/// <summary>
		/// Called when the ExportFormat property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="e"></param>
		private static void OnExportFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ColorPartGroup owner = d as ColorPartGroup;
			if (owner != null) {
				AutomationPeer peer = UIElementAutomationPeer.FromElement(owner);
				if (peer != null)
					peer.InvalidatePeer();
			}
		}

		/// <summary>
		/// Called when the Format property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> that the property exists on.</param>
		/// <param name="e"></param>
		private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ColorPartGroup owner = d as ColorPartGroup;
			if (owner != null)
				owner.UpdateDefaultItems();
		}

		/// <summary>
		/// Converts string text to the specified value type.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The converted value.</returns>
		protected internal override Media.Color? ConvertFromString(string text) {
			Media.Color? result;
			try {
				IStringValueConverter<Media.Color?> stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && (stringValueConverter.CanConvertFromString(text))) {
					result = stringValueConverter.ConvertFromString(text);
				}
				else {
					Media.Color? color = ColorHelper.ParseHex(text, this.ExportFormatResolved, "#,#,#,#", "#,#,#", "#,#");
					result = ColorHelper.MaskComponents(this.EditableParts, this.EffectiveValue, color);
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
		protected internal override string ConvertToString(Media.Color? value) {
			string result;
			try {
				IStringValueConverter<Media.Color?> stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && (stringValueConverter.CanConvertToString(value))) {
					result = stringValueConverter.ConvertToString(value);
				}
				else {
					result = ColorHelper.ToString(value, this.ExportFormatResolved, this.IsAlphaComponentVisible);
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
		/// Gets or sets which parts of the color are editable.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A bitwise combination of <see cref="ColorEditableParts"/> values.
		/// </returns>
		public ColorEditableParts EditableParts {
			get { return (ColorEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Gets or sets a custom format structure for exporting the color.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The export format. The default is <see langword="null"/>.
		/// </returns>
		public string ExportFormat {
			get { return (string)this.GetValue(ExportFormatProperty); }
			set { this.SetValue(ExportFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the format structure for displaying the color.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A format. The default is <c>"#,#,#,#"</c>.
		/// </returns>
		public string Format {
			get { return (string)this.GetValue(FormatProperty); }
			set { this.SetValue(FormatProperty, value); }
		}

		/// <summary>
		/// Generates the default items.
		/// </summary>
		/// <param name="defaultItems">The default items to alter or add to.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			defaultItems.AddItemRange(ColorHelper.CreateParts(this, this.Format));
		}

		/// <summary>
		/// Gets or sets a value indicating whether the alpha component is visible.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// <c>true</c> if the the alpha component is visible; otherwise, <c>false</c>. The default is
		/// <c>false</c>.
		/// </returns>
		public bool IsAlphaComponentVisible {
			get { return (bool)this.GetValue(IsAlphaComponentVisibleProperty); }
			set { this.SetValue(IsAlphaComponentVisibleProperty, value); }
		}

	}
}
