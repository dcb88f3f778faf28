namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Automation.Peers;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>Represents a group of parts with built-in support for decimal based values.</summary>
	/// <typeparam name="T">A type inherited from <see cref="Object"/>.</typeparam>
	public class DoublePartGroupBase<T> : RangeTypeSpecificPartGroupBase<T> {

		/// <summary>Identifies the <see cref="AllowInfinity"/> dependency property.</summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty AllowInfinityProperty = DoublePartBase<T>.AllowInfinityProperty.AddOwner(typeof(DoublePartGroupBase<T>));

		/// <summary>Identifies the <see cref="AllowNaN"/> dependency property.</summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty AllowNaNProperty = DoublePartBase<T>.AllowNaNProperty.AddOwner(typeof(DoublePartGroupBase<T>));

		/// <summary>Identifies the <see cref="ExportFormat"/> dependency property.</summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty ExportFormatProperty = DependencyProperty.Register("ExportFormat", typeof(string), typeof(DoublePartGroupBase<T>), new FrameworkPropertyMetadata(null, ExportFormatProperty_Changed), ExportFormatProperty_ValidateValue);

		/// <summary>Identifies the <see cref="Format"/> dependency property.</summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty FormatProperty = DoublePartBase<T>.FormatProperty.AddOwner(typeof(DoublePartGroupBase<T>));

		/// <summary>Identifies the <see cref="StepValue"/> dependency property.</summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty StepValueProperty = DoublePartBase<T>.StepValueProperty.AddOwner(typeof(DoublePartGroupBase<T>));

		/// <summary>Performs static initialization before properties are accessed.</summary>
		static DoublePartGroupBase() {}

		internal string ExportFormatResolved {
			get {
				string format = this.ExportFormat;
				if (string.IsNullOrEmpty(format))
					return this.Format;

				return format;
			}
		}

		/// <summary>Gets or sets a value indicating whether the part supports positive and negative infinity.</summary>
		public bool AllowInfinity {
			get { return (bool)GetValue(AllowInfinityProperty); }
			set { SetValue(AllowInfinityProperty, value); }
		}

		/// <summary>Gets or sets a value indicating whether the part supports the value <see cref="Double.NaN"/>.</summary>
		public bool AllowNaN {
			get { return (bool)GetValue(AllowNaNProperty); }
			set { SetValue(AllowNaNProperty, value); }
		}

		/// <summary>Gets or sets the numeric format to use with the <see cref="IStringValueConverter{Double}"/> interface to convert the <see cref="DoublePartGroupBase{T}"/> value to and from text.</summary>
		public string ExportFormat {
			get { return (string)GetValue(ExportFormatProperty); }
			set { SetValue(ExportFormatProperty, value); }
		}

		/// <summary>Gets or sets the standard or custom numeric format string to use in the part.</summary>
		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		/// <summary>Gets or sets the value to add when incrementing or subtract when decrementing the value.</summary>
		public double StepValue {
			get { return (double)GetValue(StepValueProperty); }
			set { SetValue(StepValueProperty, value); }
		}

		private static void ExportFormatProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DoublePartGroupBase<T> group = d as DoublePartGroupBase<T>;
			if (group == null)
				return;

			// Invalidate the owning automation peer (to ensure it is subscribed to the correct events)
			AutomationPeer peer = UIElementAutomationPeer.FromElement(group);
			if (peer == null)
				return;

			peer.InvalidatePeer();
		}

		private static bool ExportFormatProperty_ValidateValue(object value) {
			return DoubleHelper.IsNumericStringFormat(value as string);
		}
	}
}
