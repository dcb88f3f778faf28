/*
 * Builds a PropertyValueValidatorManager for one property category by looking up a validator for
 * each descriptor's name. The category name selects a rule table, and that table maps a property
 * name to a new DoubleRangeValidator, WidthHeightPropertyValidator or AxisMaximumRangeValidator.
 * Names with no matching rule are left without a validator, so an empty descriptor array yields an
 * empty manager.
 */
using System;
using System.Linq;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Dialogs
{
	static class PropertyValidationFactory
	{
		public static PropertyValueValidatorManager BuildProperyValidatorManager(ICategory category, IPropertyEditDescriptor[] descriptors)
		{
			return BuildProperyValidatorManagerInternal(category, descriptors);
		}

		/// <summary>
		/// Each descriptor gets its own new validator instance, so descriptors never share
		/// validator state.
		/// </summary>
		private static PropertyValueValidatorManager BuildProperyValidatorManagerInternal(ICategory category, IPropertyEditDescriptor[] descriptors)
		{
			PropertyValueValidatorManager validatorManager = new PropertyValueValidatorManager();

			foreach (var descriptor in descriptors)
			{
				// A null rule means the property is not validated and is not registered with the
				// manager.
				var rule = GetValidationRule(category, descriptor.Name);
				if (rule != null)
				{
					validatorManager.AddValueValidator(descriptor.Name, rule);
				}
			}

			return validatorManager;
		}

		private static IPropertyValueValidator GetValidationRule(ICategory category, string propertyName)
		{
			IPropertyValueValidator rule = null;

			// Category names are compared with ordinal, case-sensitive string equality. An unknown
			// category such as "Fill" yields null for every property.
			if (category.Name == "Content")
			{
				rule = GetContentValidationRules(propertyName);
			}
			else if (category.Name == "Reflection")
			{
				rule = GetReflectionValidationRules(propertyName);
			}
			else if (category.Name == "SizeAndPosition")
			{
				rule = GetSizePositionValidationRules(propertyName);
			}
			else if (category.Name == "ChartAppearance")
			{
				rule = GetChartAppearanceValidationRules(propertyName);
			}
			else if (category.Name == "ChartAxisXPrimary")
			{
				rule = GetChartAxisXPrimaryValidationRules(propertyName);
			}
			else if (category.Name == "ChartAxisYPrimary")
			{
				// The Y primary axis category uses the same rule table as the X primary axis.
				rule = GetChartAxisXPrimaryValidationRules(propertyName);
			}
			else if (category.Name == "ChartConstantLine")
			{
				rule = GetChartConstantLineValidationRules(propertyName);
			}

			return rule;
		}

		private static IPropertyValueValidator GetContentValidationRules(string propertyName)
		{
			IPropertyValueValidator rule = null;

			if (propertyName == "Transparency")
			{
				rule = new DoubleRangeValidator(0.0, 100.0);
			}

			return rule;
		}

		private static IPropertyValueValidator GetReflectionValidationRules(string propertyName)
		{
			IPropertyValueValidator rule = null;

			if (propertyName == "ReflectionHeight" || propertyName == "ReflectionTransparency")
			{
				// Transparency and Height are percent values
				rule = new DoubleRangeValidator(0.0, 100.0);
			}
			else if (propertyName == "ReflectionDistance")
			{
				// A reflection distance has no upper limit other than double.MaxValue but may not
				// be negative.
				rule = new DoubleRangeValidator(0.0, double.MaxValue);
			}

			return rule;
		}

		private static IPropertyValueValidator GetSizePositionValidationRules(string propertyName)
		{
			IPropertyValueValidator rule = null;

			if (propertyName == "Width" || propertyName == "Height")
			{
				rule = new WidthHeightPropertyValidator();

			}

			return rule;
		}

		private static IPropertyValueValidator GetChartAppearanceValidationRules(string propertyName)
		{
			IPropertyValueValidator rule = null;

			if (propertyName == "DataPointLabelFontSize")
			{
				rule = new DoubleRangeValidator(0.0, 100.0);
			}

			return rule;
		}

		private static IPropertyValueValidator GetChartAxisXPrimaryValidationRules(string propertyName)
		{
			IPropertyValueValidator rule = null;

			string[] axisRangeProperties = { "MaxValue", "MinValue", "Origin" };

			// FontSize is matched exactly and is checked before the range names.
			if (propertyName == "FontSize")
			{
				rule = new DoubleRangeValidator(0, 100);
			}
			else if (axisRangeProperties.Contains(propertyName, StringComparer.OrdinalIgnoreCase))
			{
				rule = new AxisMaximumRangeValidator();
			}

			return rule;
		}

		private static IPropertyValueValidator GetChartConstantLineValidationRules(string propertyName)
		{
			IPropertyValueValidator rule = null;

			if (propertyName == "Thickness")
			{
				rule = new DoubleRangeValidator(0, double.MaxValue);
			}

			return rule;
		}
	}
}
