using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>
	/// Represents a <see cref="Part"/> for editing a <see cref="Color"/> value.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class ColorPart : RangeTypeSpecificPartBase<Color?>
	{

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register("EditableParts", typeof(ColorEditableParts), typeof(ColorPart), new FrameworkPropertyMetadata(ColorEditableParts.All, OnEditablePartsChanged));
		/// <summary>
		/// Identifies the <see cref="IsAlphaComponentVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsAlphaComponentVisibleProperty = DependencyProperty.Register("IsAlphaComponentVisible", typeof(bool), typeof(ColorPart), new FrameworkPropertyMetadata(true, OnIsAlphaComponentVisibleChanged));

		/// <summary>
		/// Initializes the <see cref="ColorPart"/> type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ColorPart()
			=> DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPart), new FrameworkPropertyMetadata(typeof(ColorPart)));

		/// <summary>
		/// Initializes a new instance of the <see cref="ColorPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ColorPart()
			=> this.UpdateMaskAndString();

		/// <summary>
		/// Gets or sets the component-based editable parts.
		/// </summary>
		/// <value></value>
		public ColorEditableParts EditableParts
		{
			get { return (ColorEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Returns a string representation of the specified value.
		/// </summary>
		/// <param name="value">The <see cref="Object"/> representing the value.</param>
		/// <returns>
		/// The string.
		/// </returns>
		protected override string GetString(Color? value)
			=> ColorHelper.GetColorString(value, "#", this.IsAlphaComponentVisible);

		/// <summary>
		/// Gets or sets a value indicating whether the alpha color component is visible.
		/// </summary>
		/// <value></value>
		public bool IsAlphaComponentVisible
		{
			get { return (bool)this.GetValue(IsAlphaComponentVisibleProperty); }
			set { this.SetValue(IsAlphaComponentVisibleProperty, value); }
		}

		/// <summary>
		/// Handles when the value changes.
		/// </summary>
		/// <param name="oldValue">The old value of the <see cref="DependencyProperty"/>.</param>
		/// <param name="newValue">The new value of the <see cref="DependencyProperty"/>.</param>
		protected override void OnValueChanged(Color? oldValue, Color? newValue)
		{
			base.OnValueChanged(oldValue, newValue);
			this.UpdateMaskAndString();
		}

		/// <summary>
		/// Attempts to get an effective value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">The value this method returns when it completes.</param>
		/// <returns>
		/// <see langword="true"/> if the string could be parsed; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Color? value)
		{
			value = default;

			if (string.IsNullOrEmpty(stringValue))
				return this.IsNullAllowed;

			try
			{
				value = ColorHelper.GetColor(this.EditableParts, this.EffectiveValue, ColorHelper.ParseColorComponentStrings(stringValue, new string[0]));
			}
			catch (FormatException)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Handles when the <see cref="EditableParts"/> property changes.
		/// </summary>
		/// <param name="d">The source <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnEditablePartsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ColorPart sender)
				sender.UpdateMaskAndString();
		}

		/// <summary>
		/// Handles when the <see cref="IsAlphaComponentVisible"/> property changes.
		/// </summary>
		/// <param name="d">The source <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnIsAlphaComponentVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ColorPart sender)
				sender.UpdateMaskAndString();
		}

		/// <summary>
		/// Handles when the <see cref="Mask"/> is updated or the value is set.
		/// </summary>
		private void UpdateMaskAndString()
		{
            Color? value;
            string stringToAppend = string.Empty;
            string redStr = string.Empty;
            string greenStr = string.Empty;
            string blueStr = string.Empty;
            string alphaStr = string.Empty;
			if (this.EditableParts != ColorEditableParts.All)
			{
				value = this.EffectiveValue;
				if (!value.HasValue)
					value = new Color?(Color.FromArgb(0, 0, 0, 0));
				if (this.IsAlphaComponentVisible)
				{
                    if ((ColorEditableParts.Alpha & this.EditableParts) == ColorEditableParts.Alpha)
                    {
						alphaStr = "@@";
                    }
                    else
                    {
                        var alpha = value.Value.A;
						alphaStr = alpha.ToString("X2", System.Globalization.CultureInfo.CurrentCulture);
                    }
				}
				if ((ColorEditableParts.Red & this.EditableParts) == ColorEditableParts.Red)
                {
					redStr = "@@";
                }
				else
                {
                    var red = value.Value.R;
					redStr = red.ToString("X2", System.Globalization.CultureInfo.CurrentCulture);
                }
				if ((ColorEditableParts.Green & this.EditableParts) == ColorEditableParts.Green)
				{
					greenStr = "@@";
                }
				else
                {
                    var green = value.Value.G;
					greenStr = green.ToString("X2", System.Globalization.CultureInfo.CurrentCulture);
                }
				if ((ColorEditableParts.Blue & this.EditableParts) == ColorEditableParts.Blue)
				{
					blueStr = "@@";
                }
				else
                {
                    var blue = value.Value.B;
					blueStr = blue.ToString("X2", System.Globalization.CultureInfo.CurrentCulture);
				}
				stringToAppend = string.Format(System.Globalization.CultureInfo.CurrentCulture, "#{0}{1}{2}{3}", new object[] { alphaStr, redStr, greenStr, blueStr });
			}

			if (stringToAppend == this.Mask)
				return;

			this.Mask = stringToAppend;
			this.BeginStringValueUpdate();
			try
			{
				this.StringValue = this.GetString(this.DisplayValue);
			}
			finally
			{
				this.EndStringValueUpdate();
			}
		}
	}
}
