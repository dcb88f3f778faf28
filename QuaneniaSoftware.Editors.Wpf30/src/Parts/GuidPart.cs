namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>Represents a part with built-in support for GUID-based values.</summary>
	[DesignTimeVisible(false)]
	public class GuidPart : TypeSpecificPartBase<Guid?> {

		/// <summary>Identifies the <see cref="Format"/> dependency property.</summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(GuidPart), new FrameworkPropertyMetadata("B", Format_Changed), Format_Validate);

		/// <summary>Initializes static members of the <see cref="GuidPart"/> class.</summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static GuidPart() { 
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GuidPart), new FrameworkPropertyMetadata(typeof(GuidPart)));
		}

		/// <summary>Initializes a new instance of the <see cref="GuidPart"/> class.</summary>
		public GuidPart() {
			ResyncMask();
		}
		
		/// <summary>Gets or sets the format that controls how <see cref="Guid"/> representations are rendered as strings.</summary>
		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		private static void Format_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			GuidPart guidPart = d as GuidPart;
			if (guidPart != null)
				guidPart.ResyncMask();
		}

		private static bool Format_Validate(object value) {
			return GuidHelper.IsValidFormat(value as string);
		}

		private void ResyncMask() {
			GuidHelper.GetMask(this.Format, out string mask);
			this.Mask = mask;

			BeginStringValueUpdate();
			try {
				this.StringValue = GetString(this.DisplayValue);
			}
			finally {
				EndStringValueUpdate();
			}
		}

		/// <summary>Returns a string representation of the specified value.</summary>
		/// <param name="value">A value.</param>
		/// <returns>A string representation of the value.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
		protected override sealed string GetString(Guid? value) {
			return GuidHelper.ConvertToString(value, this.Format);
		}

		/// <summary>Gets the effective value represented by the specified string value.</summary>
		/// <param name="stringValue">The string value to convert.</param>
		/// <param name="value">The effective value represented by <paramref name="stringValue"/>.</param>
		/// <returns>
		///   <see langword="true"/> if the <paramref name="stringValue"/> could be converted to an effective value; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Guid? value) {
			value = null;
			
			if (string.IsNullOrEmpty(stringValue))
				return IsNullAllowed;

			try {
				value = new Guid(stringValue);
				return true;
			}
			catch (FormatException) {}
			catch (OverflowException) {}

			return false;
		}
	}
}
