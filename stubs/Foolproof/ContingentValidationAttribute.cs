// Stand-in for Foolproof's conditional validation (not served by any registry): a rule that applies only
// while another property of the same object equals a given value. The other property is read from the
// object being validated (MVC hands it in as the validation context's instance); numbers of different
// types are compared by value, so a long Id of 0 equals the literal 0.
using System;
using System.ComponentModel.DataAnnotations;

namespace Foolproof
{
    public abstract class ContingentValidationAttribute : ValidationAttribute
    {
        protected ContingentValidationAttribute(string dependentProperty, object dependentValue)
        {
            DependentProperty = dependentProperty;
            DependentValue = dependentValue;
        }

        public string DependentProperty { get; private set; }

        public object DependentValue { get; private set; }

        /// <summary>Whether the value passes the rule, once the rule applies.</summary>
        protected abstract bool IsValidWhenApplied(object value);

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var instance = validationContext == null ? null : validationContext.ObjectInstance;
            var property = instance == null ? null : instance.GetType().GetProperty(DependentProperty);
            if (property == null)
            {
                throw new InvalidOperationException("The object being validated has no property " + DependentProperty + ".");
            }

            if (!Matches(property.GetValue(instance, null), DependentValue) || IsValidWhenApplied(value))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.MemberName });
        }

        private static bool Matches(object actual, object expected)
        {
            if (actual == null || expected == null)
            {
                return actual == null && expected == null;
            }

            if (IsNumber(actual) && IsNumber(expected))
            {
                return Convert.ToDecimal(actual) == Convert.ToDecimal(expected);
            }

            return actual.Equals(expected) || string.Equals(actual.ToString(), expected.ToString(), StringComparison.Ordinal);
        }

        private static bool IsNumber(object value)
        {
            return value is Enum || value is byte || value is short || value is int || value is long || value is decimal || value is double || value is float;
        }
    }

    /// <summary>Required while the other property equals the value: null, empty or blank text fails.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class RequiredIfAttribute : ContingentValidationAttribute
    {
        public RequiredIfAttribute(string dependentProperty, object dependentValue)
            : base(dependentProperty, dependentValue)
        {
        }

        protected override bool IsValidWhenApplied(object value)
        {
            return value != null && !(value is string && string.IsNullOrWhiteSpace((string)value));
        }
    }

    /// <summary>While the other property equals the value, a given value must match the whole pattern.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class RegularExpressionIfAttribute : ContingentValidationAttribute
    {
        public RegularExpressionIfAttribute(string pattern, string dependentProperty, object dependentValue)
            : base(dependentProperty, dependentValue)
        {
            Pattern = pattern;
        }

        public string Pattern { get; private set; }

        protected override bool IsValidWhenApplied(object value)
        {
            var text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            var match = System.Text.RegularExpressions.Regex.Match(text, Pattern);
            return match.Success && match.Index == 0 && match.Length == text.Length;
        }
    }
}
