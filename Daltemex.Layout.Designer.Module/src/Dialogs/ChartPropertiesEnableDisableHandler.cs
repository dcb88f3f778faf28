/*
 * Same pattern for chart properties: a changed boolean switch sets IsEnabled on the group of
 * target descriptors it controls. ShowPointLabels controls the data point label font and colour
 * descriptors, ShowLabels the axis label descriptors, and ShowLine the constant line descriptors.
 * A null descriptor or any other property name leaves every target unchanged.
 */
using Daltemex.Moxie.PropertyEditor;
using System;
using System.Linq;

namespace Daltemex.Presentation.Design.Dialogs
{
    /// <summary>
    /// This class is used to enable or disable target properties according to source property value.
    /// </summary>
    static class ChartPropertiesEnableDisableHandler
    {
        public static void EvaluatePropertyChanged(IPropertyEditDescriptor descriptorForChangedProperty, object proposedValue, IPropertyEditDescriptor[] enableDisableTargets, object othervalues)
        {
            EvaluatePropertyChangedInternal(descriptorForChangedProperty, proposedValue, enableDisableTargets, othervalues);
        }

        private static void EvaluatePropertyChangedInternal(IPropertyEditDescriptor descriptorForChangedProperty, object proposedValue, IPropertyEditDescriptor[] enableDisableTargets, object othervalues)
        {
            if (descriptorForChangedProperty != null)
            {
                string propName = descriptorForChangedProperty.Name;

                // Case labels match exactly, with case, whereas each group's names are matched
                // against targets ignoring case.
                switch (propName)
                {
                    case ("ShowPointLabels"):
                        OnShowDataPointLabels(enableDisableTargets, proposedValue);
                        break;

                    case ("ShowLabels"):
                        OnAxisShowLabels(enableDisableTargets, proposedValue);
                        break;

                    case ("ShowLine"):
                        OnConstantLineShowLabels(enableDisableTargets, proposedValue);
                        break;
                }
            }

        }

        /// <summary>
        /// Only targets whose Name equals one of these strings, ignoring case, are switched; for
        /// example ShowPointLabels set to false disables "DataPointLabelFontSize" and leaves all
        /// other targets as they are.
        /// </summary>
        private static string[] _DataPointLabelPropertyNames = new string[]
        {
            "DataPointLabelFontFamily",
            "DataPointLabelFontSize",
            "DataPointLabelFontStyle",
            "DataPointLabelFontWeight",
            "DataPointLabelForeground",
            "DataPointLabelBackground"
        };

        /// <summary>
        /// These names are generic, so any target called "FontSize" or "Step" is switched when
        /// ShowLabels changes; the set of targets passed in decides which settings that reaches.
        /// </summary>
        private static string[] _AxisLabelPropertyNames = new string[]
        {
            "FontFamily", 
            "FontSize", 
            "FontStyle", 
            "FontWeight", 
            "Foreground", 
            "LabelRotation",
            "LabelFormat",
            "Step"
           
        };

        /// <summary>
        /// ShowLine toggles the constant line's value, brush and thickness descriptors together.
        /// </summary>
        private static string[] _ConstantLinePropertyNames = new string[]
        {
            "Value", "Brush", "Thickness"
        };

        private static void OnShowDataPointLabels(IPropertyEditDescriptor[] enableDisableTargets, object proposedValue)
        {
            // proposedValue must be a boxed bool; null or another type makes this unboxing throw
            // before any target changes.
            bool val = (bool)proposedValue;

            //Get desired items
            var items = enableDisableTargets.Where(p => _DataPointLabelPropertyNames.Contains(p.Name, StringComparer.InvariantCultureIgnoreCase));

            foreach (var item in items)
            {
                item.IsEnabled = val;
            }
        }

        private static void OnAxisShowLabels(IPropertyEditDescriptor[] enableDisableTargets, object proposedValue)
        {
            // Same cast rule as above; the flag is applied to every axis label target found.
            bool val = (bool)proposedValue;

            var items = enableDisableTargets.Where(p => _AxisLabelPropertyNames.Contains(p.Name, StringComparer.InvariantCultureIgnoreCase));

            foreach (var item in items)
            {
                item.IsEnabled = val;
            }
        }

        private static void OnConstantLineShowLabels(IPropertyEditDescriptor[] enableDisableTargets, object proposedValue)
        {
            // Same cast rule; true enables and false disables the three constant line targets.
            bool val = (bool)proposedValue;

            //Get desired items
            var items = enableDisableTargets.Where(p => _ConstantLinePropertyNames.Contains(p.Name, StringComparer.InvariantCultureIgnoreCase));

            foreach (var item in items)
            {
                item.IsEnabled = val;
            }
        }
    }
}
