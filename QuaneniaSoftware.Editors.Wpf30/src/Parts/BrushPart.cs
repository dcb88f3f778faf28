using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using CultureInfo = System.Globalization.CultureInfo;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;
using TypeConverterHelper = QuaneniaSoftware.Windows.Data.TypeConverterHelper;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>
	/// Represents a UI part that hosts a <see cref="Brush"/> and provides color-related editing features.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class BrushPart : TypeSpecificPartBase<Brush> {
		
		#region Dependency Properties
		
		/// <summary>Identifies the <see cref="IsAlphaComponentEditable"/> dependency property.</summary>
		public static readonly DependencyProperty IsAlphaComponentEditableProperty = DependencyProperty.Register("IsAlphaComponentEditable", typeof(bool), typeof(BrushPart),
			new FrameworkPropertyMetadata((bool)true, new PropertyChangedCallback(OnIsAlphaComponentEditableChanged)));
		
		/// <summary>Identifies the <see cref="IsAlphaComponentVisible"/> dependency property.</summary>
		public static readonly DependencyProperty IsAlphaComponentVisibleProperty = ColorPart.IsAlphaComponentVisibleProperty.AddOwner(typeof(BrushPart),
			new FrameworkPropertyMetadata((bool)true, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnIsAlphaComponentVisibleChanged)));
		
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static BrushPart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushPart), new FrameworkPropertyMetadata(typeof(BrushPart)));
		}
		
		#endregion
		
		#region Constructors/Destructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="BrushPart"/> class.
		/// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public BrushPart() : base() {
			UpdateText();
		}
		
		#endregion

		#region Property Changed Handlers
		
		/// <summary>
		/// Called when the value of the <see cref="IsAlphaComponentEditable"/> dependency property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> on which the property has changed value.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void OnIsAlphaComponentEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BrushPart control = d as BrushPart;
			if (control != null)
				control.UpdateText();
		}
			
		/// <summary>
		/// Called when the value of the <see cref="IsAlphaComponentVisible"/> dependency property has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> on which the property has changed value.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void OnIsAlphaComponentVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BrushPart control = d as BrushPart;
			if (control != null)
				control.UpdateText();
		}
		
		#endregion
		
		#region Base Class Overrides

		/// <summary>
		/// Updates the mask based on the current alpha component visibility and editability.
		/// </summary>
		private void UpdateText() {
			String mask;
			if (this.IsAlphaComponentEditable) {
				if (this.IsAlphaComponentVisible)
					mask = "AA000000";
				else
					mask = "000000";
			}
			else {
				Color editableValue;
				BrushHelper.ConvertBrushToColor(this.EffectiveValue, out editableValue);
				String visualValue = String.Empty;
				if (this.IsAlphaComponentVisible)
					visualValue = editableValue.A.ToString("X2", CultureInfo.CurrentCulture);
				mask = String.Format(CultureInfo.CurrentCulture, "{0}000000", visualValue);
			}
			
			if (mask != this.Mask) {
				this.Mask = mask;
				this.BeginStringValueUpdate();
				try {
					this.StringValue = this.GetString(this.DisplayValue);
				}
				finally {
					this.EndStringValueUpdate();
				}
			}
		}

		/// <summary>
		/// Converts the specified value to a <see cref="String"/>.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A <see cref="String"/>, or <see langword="null"/>, if the specified value could not be converted.</returns>
		protected override string GetString(Brush value) {
			return BrushHelper.ToString(value, this.IsAlphaComponentVisible);
		}
		
		/// <summary>
		/// Tries to convert the specified string to a value.
		/// </summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">The converted value.</param>
		/// <returns>
		/// <see langword="true"/> if the specified string could be converted to a value; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Brush value) {
			value = null;

			// Check if a string was specified
			if (!String.IsNullOrEmpty(stringValue)) {
				ColorEditableParts activeEditableParts;

				try {
					Color originalColor;
					BrushHelper.ConvertBrushToColor(this.EffectiveValue, out originalColor);

					if (this.IsAlphaComponentEditable)
						activeEditableParts = ColorEditableParts.Alpha | ColorEditableParts.RGB;
					else
						activeEditableParts = ColorEditableParts.RGB;

					// Parse input string
					Color? editableColor = ColorHelper.ParseColor(activeEditableParts, originalColor, ColorHelper.Tokenize(stringValue, new string[0]));

					if (editableColor.HasValue)
						value = BrushHelper.ConvertColorToBrush(editableColor.Value);
					else
						return false; // Parsed to no color
				}
				catch (FormatException) { return false; } // Couldn't parse string as brush
			}
			else {
				// null string is the only way to set null brush
				return this.IsNullAllowed;
			}
			return true;
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether the alpha component is editable.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the alpha component is editable; otherwise, <see langword="false"/>. The default is <see langword="true"/>.
		/// </value>
		public bool IsAlphaComponentEditable {
			get { return (bool)GetValue(IsAlphaComponentEditableProperty); }
			set { SetValue(IsAlphaComponentEditableProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the alpha component is visible.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the alpha component is visible; otherwise, <see langword="false"/>. The default is <see langword="true"/>.
		/// </value>
		public bool IsAlphaComponentVisible {
			get { return (bool)GetValue(IsAlphaComponentVisibleProperty); }
			set { SetValue(IsAlphaComponentVisibleProperty, value); }
		}

		#endregion
	}
}
