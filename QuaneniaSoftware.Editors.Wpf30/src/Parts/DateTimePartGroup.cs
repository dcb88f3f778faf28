using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	
	/// <summary>
	/// Represents a group of composite date and time parts.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class DateTimePartGroup : RangeTypeSpecificPartGroupBase<DateTime?> {

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register(
			"EditableParts",
			typeof(DateTimeEditableParts),
			typeof(DateTimePartGroup),
			new FrameworkPropertyMetadata(DateTimeEditableParts.DateAndTime)
		);

		/// <summary>
		/// Identifies the <see cref="ExportFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ExportFormatProperty = DependencyProperty.Register(
			"ExportFormat",
			typeof(string),
			typeof(DateTimePartGroup),
			new FrameworkPropertyMetadata(null, ExportFormatPropertyChanged)
		);

		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DateTimePartBase.FormatProperty.AddOwner(
			typeof(DateTimePartGroup),
			new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(FormatPropertyChanged))
		);

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DateTimePartGroup() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePartGroup), new FrameworkPropertyMetadata(typeof(DateTimePartGroup)));
		}

		private string ExportFormatResolved {
			get {
				string exportFormat = this.ExportFormat;
				if (string.IsNullOrEmpty(exportFormat)) return this.Format;
				return exportFormat;
			}
		}

		/// <summary>
		/// Called when the <see cref="ExportFormat"/> dependency property has changed.
		/// </summary>
		/// <param name="o">The object that exposes the dependency property.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void ExportFormatPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			DateTimePartGroup part = o as DateTimePartGroup;
			AutomationPeer peer;
			
			if (part != null) {
				peer = UIElementAutomationPeer.FromElement(part);
				if (peer != null) peer.InvalidatePeer();
			}
		}

		/// <summary>
		/// Called when the <see cref="Format"/> dependency property has changed.
		/// </summary>
		/// <param name="o">The object that exposes the dependency property.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void FormatPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			DateTimePartGroup part = o as DateTimePartGroup;
			if (part != null) part.UpdateDefaultItems();
		}
		
		/// <summary>
		/// Converts a string to a <see cref="DateTime"/> value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <returns>A <see cref="DateTime"/> value that the text represents.</returns>
		protected internal override DateTime? ConvertFromString(string text) {
			DateTime? retVal = null;
			
			try {
				IStringValueConverter<DateTime?> stringValueConverter = this.StringValueConverter;
				if (stringValueConverter != null && stringValueConverter.CanConvertFromString(text)) {
					retVal = stringValueConverter.ConvertFromString(text);
				}
				else {
					DateTime? conversion = DateTimeHelper.ConvertFromString(text, this.ExportFormatResolved);
					retVal = DateTimeHelper.UpdateDateTime(this.EditableParts, this.EffectiveValue, conversion);
				}

				return retVal;
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex)) throw;
			}

			return null;
		}
		
		/// <summary>
		/// Converts a <see cref="DateTime"/> to a string.
		/// </summary>
		/// <param name="value">The <see cref="DateTime"/> to convert.</param>
		/// <returns>A string that represents the <see cref="DateTime"/>.</returns>
		protected internal override string ConvertToString(DateTime? value) {
			string retVal = null;
			
			try {
				IStringValueConverter<DateTime?> stringValueConverter = this.StringValueConverter;
				if (stringValueConverter != null && stringValueConverter.CanConvertToString(value)) {
					retVal = stringValueConverter.ConvertToString(value);
				}
				else {
					retVal = DateTimeHelper.ConvertToString(value, this.ExportFormatResolved);
				}
				
				return retVal;
			}
			catch (Exception ex) {
				if (ExceptionHelper.IsCriticalException(ex)) throw;
			}

			return null;
		}

		/// <summary>
		/// Gets or sets the <see cref="DateTimeEditableParts"/> that are editable.
		/// A dependency property.
		/// </summary>
		public DateTimeEditableParts EditableParts {
			get { return (DateTimeEditableParts)this.GetValue(DateTimePartGroup.EditablePartsProperty); }
			set { this.SetValue(DateTimePartGroup.EditablePartsProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the format used to export the <see cref="DateTimePartGroup"/> control.
		/// A dependency property.
		/// </summary>
		public string ExportFormat {
			get { return (string)this.GetValue(DateTimePartGroup.ExportFormatProperty); }
			set { this.SetValue(DateTimePartGroup.ExportFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the format of the <see cref="DateTimePartGroup"/>.
		/// A dependency property.
		/// </summary>
		public string Format {
			get { return (string)this.GetValue(DateTimePartGroup.FormatProperty); }
			set { this.SetValue(DateTimePartGroup.FormatProperty, value); }
		}

		/// <summary>
		/// Populates a collection of default items for the element.
		/// </summary>
		/// <param name="defaultItems">A collection that will contain the default items.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);
			defaultItems.AddItemRange(DateTimeHelper.GetDateTimeParts(this, this.Format));
		}

	}
}
