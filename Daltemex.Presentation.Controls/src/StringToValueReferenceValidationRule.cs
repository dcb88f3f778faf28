using System;
using System.Globalization;
using System.Linq;

using System.Windows.Controls;

using Daltemex.Data;

namespace Daltemex.Presentation.Controls
{
    // Validation rule to verify a string is a valid ValuePointer.
    public sealed class StringToValueReferenceValidationRule : ValidationRule
    {
        // Fields...
        private Func<IDataPointer, IDataSource, bool> _ValidationRule;

        //Properties...       
        public Func<IDataPointer, IDataSource, bool> ValidationRule
        {
            set { _ValidationRule = value; }
            get { return _ValidationRule; }       
        }

        // Methods...
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            object[] values = (object[])value;
            if (values == null || values.Count() != 2)
                return new ValidationResult(false, null);

            // A first item that is anything other than a ValueReference,
            // including UnsetValue, fails validation.
            Presentation.Data.ValueReference valueRef = values[0] as Presentation.Data.ValueReference;
            if (valueRef == null)
                return new ValidationResult(false, null);

            // Without a ValidationRule delegate, every value fails validation.
            if (_ValidationRule != null && _ValidationRule(valueRef.Pointer, valueRef.DataSource))
                return ValidationResult.ValidResult;

            return new ValidationResult(false, null);
        }
    }
}
