// Stand-in for the outside library Infralution.Localization.Wpf (not served by any registry),
// written from its callers for this suite's build: only the members the parts call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Infralution.Localization.Wpf
{
    /// <summary>
    /// Converts enum values to and from display texts held in a <see cref="ResourceManager"/>.
    /// The text of a value is the resource string "&lt;EnumTypeName&gt;_&lt;ValueName&gt;"
    /// (for example "StatusState_ServiceStarted"); a value without text shows its name.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        private readonly ResourceManager _resourceManager;

        public ResourceEnumConverter(Type type, ResourceManager resourceManager)
            : base(type)
        {
            _resourceManager = resourceManager;
        }

        /// <summary>
        /// Localized text of an enum value, in the given culture (the UI culture when null); a
        /// binding's target type of object also gets the text.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && (destinationType == typeof(string) || destinationType == typeof(object)) && EnumType.IsInstanceOfType(value))
            {
                return GetValueText(culture, value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Enum value of a localized text (or of a value name), in the given culture (the UI
        /// culture when null).
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                string trimmed = text.Trim();
                foreach (object enumValue in Enum.GetValues(EnumType))
                {
                    if (string.Equals(GetValueText(culture, enumValue), trimmed, StringComparison.OrdinalIgnoreCase))
                    {
                        return enumValue;
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Localized text of an enum value in the UI culture, through the converter registered for
        /// its type.
        /// </summary>
        public static string ConvertToString(Enum value)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
            return converter.ConvertToString(null, CultureManager.UICulture, value);
        }

        /// <summary>
        /// Every value of an enum type with its localized text in the UI culture, in declaration
        /// order, through the converter registered for the type.
        /// </summary>
        public static List<KeyValuePair<Enum, string>> GetValues(Type enumType)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(enumType);
            var result = new List<KeyValuePair<Enum, string>>();
            foreach (Enum value in Enum.GetValues(enumType))
            {
                result.Add(new KeyValuePair<Enum, string>(value, converter.ConvertToString(null, CultureManager.UICulture, value)));
            }
            return result;
        }

        private string GetValueText(CultureInfo culture, object value)
        {
            string name = value.ToString();
            string key = string.Format("{0}_{1}", EnumType.Name, name);
            string text = _resourceManager == null
                ? null
                : _resourceManager.GetString(key, culture ?? CultureManager.UICulture);
            return text ?? name;
        }
    }
}
