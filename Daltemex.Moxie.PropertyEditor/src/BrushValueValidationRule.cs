/*
 * Validates a bound value as a brush. Null passes, while an empty string or any other object that
 * is not a Brush fails with the invalid-colour message.
 */
using Daltemex.Moxie.PropertyEditor.View;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.Moxie.PropertyEditor
{
	public class BrushValueValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			if (value == null)
				return ValidationResult.ValidResult;

			// A non-empty string skips this check but still fails below, because a string is never
			// a Brush.
			if (value is string colorText)
				if (String.IsNullOrEmpty(colorText))
					return new ValidationResult(false, ViewResources.InvalidColorValidationMessage);

			var brush = value as Brush;
			if (brush == null)
				return new ValidationResult(false, ViewResources.InvalidColorValidationMessage);

			return ValidationResult.ValidResult;
		}
	}
}
