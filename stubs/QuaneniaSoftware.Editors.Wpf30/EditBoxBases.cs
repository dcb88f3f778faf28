// Stand-in for the edit box base classes of the vendor's Editors assembly that 001's edit boxes derive from. They
// carry, on the edit box, the range and number-format properties of the matching part group bases that 001 holds.
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>An edit box whose value lies between <see cref="Minimum"/> and <see cref="Maximum"/>.</summary>
	public abstract class RangeTypeSpecificEditBoxBase<T> : TypeSpecificEditBoxBase<T> {

		public static readonly DependencyProperty MaximumProperty = RangeTypeSpecificPartGroupBase<T>.MaximumProperty.AddOwner(typeof(RangeTypeSpecificEditBoxBase<T>));

		public static readonly DependencyProperty MinimumProperty = RangeTypeSpecificPartGroupBase<T>.MinimumProperty.AddOwner(typeof(RangeTypeSpecificEditBoxBase<T>));

		public T Maximum {
			get { return (T)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public T Minimum {
			get { return (T)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}
	}

	/// <summary>An edit box of Double-based values.</summary>
	public abstract class DoubleEditBoxBase<T> : RangeTypeSpecificEditBoxBase<T> {

		public static readonly DependencyProperty AllowInfinityProperty = DoublePartGroupBase<T>.AllowInfinityProperty.AddOwner(typeof(DoubleEditBoxBase<T>));

		public static readonly DependencyProperty AllowNaNProperty = DoublePartGroupBase<T>.AllowNaNProperty.AddOwner(typeof(DoubleEditBoxBase<T>));

		public static readonly DependencyProperty ExportFormatProperty = DoublePartGroupBase<T>.ExportFormatProperty.AddOwner(typeof(DoubleEditBoxBase<T>));

		public static readonly DependencyProperty FormatProperty = DoublePartGroupBase<T>.FormatProperty.AddOwner(typeof(DoubleEditBoxBase<T>));

		public static readonly DependencyProperty StepValueProperty = DoublePartGroupBase<T>.StepValueProperty.AddOwner(typeof(DoubleEditBoxBase<T>));

		public bool AllowInfinity {
			get { return (bool)GetValue(AllowInfinityProperty); }
			set { SetValue(AllowInfinityProperty, value); }
		}

		public bool AllowNaN {
			get { return (bool)GetValue(AllowNaNProperty); }
			set { SetValue(AllowNaNProperty, value); }
		}

		/// <summary>Gets or sets the format of the value as text outside the box (copy, conversions); <c>null</c> uses <see cref="Format"/>.</summary>
		public string ExportFormat {
			get { return (string)GetValue(ExportFormatProperty); }
			set { SetValue(ExportFormatProperty, value); }
		}

		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		public double StepValue {
			get { return (double)GetValue(StepValueProperty); }
			set { SetValue(StepValueProperty, value); }
		}

		/// <summary>Gets <see cref="ExportFormat"/>, or <see cref="Format"/> when it is not set.</summary>
		internal string ExportFormatResolved {
			get {
				string format = ExportFormat;
				return string.IsNullOrEmpty(format) ? Format : format;
			}
		}
	}

	/// <summary>An edit box of Int32-based values.</summary>
	public abstract class Int32EditBoxBase<T> : RangeTypeSpecificEditBoxBase<T> {

		public static readonly DependencyProperty ExportFormatProperty = Int32PartGroupBase<T>.ExportFormatProperty.AddOwner(typeof(Int32EditBoxBase<T>));

		public static readonly DependencyProperty FormatProperty = Int32PartGroupBase<T>.FormatProperty.AddOwner(typeof(Int32EditBoxBase<T>));

		public static readonly DependencyProperty StepValueProperty = Int32PartGroupBase<T>.StepValueProperty.AddOwner(typeof(Int32EditBoxBase<T>));

		/// <summary>Gets or sets the format of the value as text outside the box; <c>null</c> uses <see cref="Format"/>.</summary>
		public string ExportFormat {
			get { return (string)GetValue(ExportFormatProperty); }
			set { SetValue(ExportFormatProperty, value); }
		}

		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		public int StepValue {
			get { return (int)GetValue(StepValueProperty); }
			set { SetValue(StepValueProperty, value); }
		}

		/// <summary>Gets <see cref="ExportFormat"/>, or <see cref="Format"/> when it is not set.</summary>
		internal string ExportFormatResolved {
			get {
				string format = ExportFormat;
				return string.IsNullOrEmpty(format) ? Format : format;
			}
		}
	}
}
