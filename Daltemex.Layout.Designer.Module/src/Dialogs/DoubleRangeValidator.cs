/*
 * Checks that a value is a double within an inclusive range, returning a resource message for the
 * first failed check or null when the value passes.
 */
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Design.Properties;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Daltemex.Presentation.Design.Dialogs
{
	public class DoubleRangeValidator : IPropertyValueValidator
	{
		public double MinValue 
		{
			get;
			set;
		}

		public double MaxValue
		{
			get;
			set;
		}

		public DoubleRangeValidator()
			: this(double.MinValue, double.MaxValue) { }

		public DoubleRangeValidator(double minValue, double maxValue)
		{
			this.MinValue = minValue;
			this.MaxValue = maxValue;
		}

		/// <summary>
		/// Both bounds are inclusive. With 0 and 100, a value of 100.0 passes and 100.5 gets the
		/// above-maximum message, while a boxed int such as 5 fails the double test first.
		/// </summary>
		public string GetValidationMessage(object value)
		{
			if (!(value is double))
			{
				return Properties.Resources.DoubleRangeValidatorValueNotDouble;
			}

			var d = (double)value;
			if (d < MinValue)
			{
				return Properties.Resources.DoubleRangeValidatorValueLessThanMinimum;
			}

			if (d > MaxValue)
			{
				return Properties.Resources.DoubleRangeValidatorValueMoreThanMaximum;
			}

			return null;
		}
	}
}
