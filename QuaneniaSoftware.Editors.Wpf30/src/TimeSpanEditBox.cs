using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>
	/// Represents a customizable text editor for TimeSpan values.
	/// </summary>
	public class TimeSpanEditBox : RangeTypeSpecificEditBoxBase<TimeSpan?>
	{
		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = TimeSpanPartGroup.EditablePartsProperty.AddOwner(typeof(TimeSpanEditBox));

		/// <summary>
		/// Identifies the <see cref="ExportFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ExportFormatProperty = TimeSpanPartGroup.ExportFormatProperty.AddOwner(typeof(TimeSpanEditBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TimeSpanEditBox.OnExportFormatChanged)));

		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = TimeSpanPartGroup.FormatProperty.AddOwner(typeof(TimeSpanEditBox));

		/// <summary>
		/// Initializes the static members of the <see cref="TimeSpanEditBox" /> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanEditBox()
		{
			// Ensure that WPF knows to look up the appropriate style
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanEditBox), new FrameworkPropertyMetadata(typeof(TimeSpanEditBox)));

			// Override the PartEditBox.SpinBehavior dependency property's default value metadata
			PartEditBox.SpinBehaviorProperty.OverrideMetadata(typeof(TimeSpanEditBox), new FrameworkPropertyMetadata(SpinBehavior.Wrap, PartEditBox.SpinBehaviorProperty.DefaultMetadata.PropertyChangedCallback, PartEditBox.SpinBehaviorProperty.DefaultMetadata.CoerceValueCallback));
		}

		/// <summary>
		/// Gets the format that should be used when exporting the value.
		/// </summary>
		/// <value>The format that should be used when exporting the value.</value>
		private string ExportFormatResolved
		{
			get
			{
				string value = this.ExportFormat;
				if (string.IsNullOrEmpty(value))
					return this.Format;
				else
					return value;
			}
		}

		/// <summary>
		/// Called when the <see cref="ExportFormat"/> dependency property value is changed.
		/// </summary>
		/// <param name="d">A <see cref="DependencyObject" /> on which the operation is being performed.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs" /> which provides additional information about the event.</param>
		private static void OnExportFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimeSpanEditBox editBox = d as TimeSpanEditBox;
			if (editBox != null)
			{
				var peer = UIElementAutomationPeer.FromElement(editBox);
				if (peer != null)
					peer.InvalidatePeer();
			}
		}

		/// <summary>
		/// Converts the specified <see cref="string" /> to the appropriate typed value.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The converted value.</returns>
		protected internal override TimeSpan? ConvertFromString(string text)
		{
			try
			{
				IStringValueConverter<TimeSpan?> converter = this.StringValueConverter;
				if ((converter != null) && (converter.CanConvertFromString(text)))
					return converter.ConvertFromString(text);
				else
				{
					var tsValue = TimeSpanHelper.ParseString(text, this.ExportFormatResolved, "c", "G", "g");
					return TimeSpanHelper.ConstrainTimeSpan(this.EditableParts, this.EffectiveValue, tsValue);
				}
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.IsCatchableException(ex))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Converts the specified typed <see cref="TimeSpanEditBox.EffectiveValue" /> to a <see cref="string" />.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted text.</returns>
		protected internal override string ConvertToString(TimeSpan? value)
		{
			try
			{
				IStringValueConverter<TimeSpan?> converter = this.StringValueConverter;
				if ((converter != null) && (converter.CanConvertToString(value)))
					return converter.ConvertToString(value);
				else
					return TimeSpanHelper.FormatString(value, this.ExportFormatResolved);
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.IsCatchableException(ex))
					throw;
			}

			return null;
		}

		/// <summary>
		/// Gets or sets the parts of the TimeSpan value that can be edited.
		/// </summary>
		/// <value>A combination of <see cref="TimeSpanEditableParts" /> values.</value>
		public TimeSpanEditableParts EditableParts
		{
			get { return (TimeSpanEditableParts)this.GetValue(TimeSpanEditBox.EditablePartsProperty); }
			set { this.SetValue(TimeSpanEditBox.EditablePartsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the format used when converting the value to and from a string.
		/// If empty, the <see cref="Format" /> is used.
		/// </summary>
		/// <value>The export format string.</value>
		public string ExportFormat
		{
			get { return (string)this.GetValue(TimeSpanEditBox.ExportFormatProperty); }
			set { this.SetValue(TimeSpanEditBox.ExportFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the format used to display the value.
		/// </summary>
		/// <value>The display format string.</value>
		public string Format
		{
			get { return (string)this.GetValue(TimeSpanEditBox.FormatProperty); }
			set { this.SetValue(TimeSpanEditBox.FormatProperty, value); }
		}

		/// <summary>
		/// Generates the default items for the templated control.
		/// </summary>
		/// <param name="defaultItems">The set of items to contain the primary visual elements for the templated control.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems)
		{
			// Call the base method
			base.GenerateDefaultItems(defaultItems);

			// Set the contents
			TimeSpanPartGroup partGroup = new TimeSpanPartGroup();
			SyncBinding.CreateBinding(this, TimeSpanEditBox.InitialValueProperty, partGroup, TimeSpanPartGroup.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TimeSpanEditBox.ValueProperty, partGroup, TimeSpanPartGroup.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(partGroup);
		}
	}
}
