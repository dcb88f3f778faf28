/*
 * Checks that a width or height value is a double between 0 and Double.MaxValue. It returns a
 * localized message for the first rule that fails, or null when the value passes.
 */
using System;
using System.Windows.Controls;
using Daltemex.Moxie.PropertyEditor;

namespace Daltemex.Presentation.Design
{
    public class WidthHeightPropertyValidator : IPropertyValueValidator
    {
        public double MinValue
        {
            get;
            private set;
        }

        public double MaxValue
        {
            get;
            private set;
        }

        public WidthHeightPropertyValidator()
        {
            this.MaxValue = Double.MaxValue;
            this.MinValue = 0.0;
        }

        /// <summary>
        /// Null means valid. A boxed int or null is not a double, so it gets the not-a-double
        /// message. -1.0 gets the below-minimum message, and positive infinity gets the
        /// above-maximum message.
        /// </summary>
        public string GetValidationMessage(object value)
        {
            if (value is double)
            {
                double doubleValue = (double)value;
                if (doubleValue < this.MinValue)
                {
                    return Properties.Resources.DoubleRangeValidatorValueLessThanMinimum;
                }
                if (doubleValue > this.MaxValue)
                {
                    return Properties.Resources.DoubleRangeValidatorValueMoreThanMaximum;
                }
            }
            else
            {
                return Properties.Resources.DoubleRangeValidatorValueNotDouble;
            }
            return null;
        }
    }
}
