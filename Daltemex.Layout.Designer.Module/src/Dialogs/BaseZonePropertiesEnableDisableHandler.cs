/*
 * Turns related descriptors on or off when a property changes in the dialog. The public entry
 * point forwards to a private method, which does nothing for a null descriptor and otherwise
 * dispatches on the changed property's name. Only "Reflection" has an effect: its proposed boolean
 * becomes the IsEnabled value of the reflection detail descriptors found among the targets.
 */
using Daltemex.Moxie.PropertyEditor;
using System;
using System.Linq;

namespace Daltemex.Presentation.Design.Dialogs
{
    /// <summary>
    /// This class is used to enable or disable target properties according to source property value.
    /// </summary>
    static class BaseZonePropertiesEnableDisableHandler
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

                // The switch compares names exactly, with case, while the target lookup below
                // ignores case; any other property name changes nothing.
                switch (propName)
                {
                    case ("Reflection"):
                        {
                            OnReflectionChanges(enableDisableTargets, proposedValue);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private static string[] _ReflectionPropertyNames = new string[] { "ReflectionTransparency", "ReflectionHeight", "ReflectionDistance" };

        private static void OnReflectionChanges(IPropertyEditDescriptor[] enableDisableTargets, object proposedValue)
        {
            // proposedValue must be a boxed bool; a null value or another type makes this unboxing
            // throw.
            bool val = (bool)proposedValue;

            // Targets whose names are not in the list are left unchanged, so setting Reflection to
            // false disables ReflectionHeight but does not touch Width.
            var items = enableDisableTargets.Where(p => _ReflectionPropertyNames.Contains(p.Name, StringComparer.InvariantCultureIgnoreCase));

            foreach (var item in items)
            {
                item.IsEnabled = val;
            }
        }
    }
}
