/*
 * One-way value converter that treats the bound value as a resource key and reads its text from
 * the assigned ResourceManager in the converter's culture.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Data;

namespace Daltemex.Controls.Localization
{
    // The resource manager of System.Resources, not Daltemex.Controls.ResourceManager (the property templates).
    using ResourceManager = System.Resources.ResourceManager;

    public sealed class LocalizationStringConverter : IValueConverter
    {
        public ResourceManager ResourceManager { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ResourceManager must be set before any conversion; a missing one throws rather than
            // returning null.
            if (ResourceManager == null)
            {
                throw new InvalidOperationException("Resource Manager must be specified prior to calling convert.");
            }

            if (value == null)
            {
                return null;
            }

            // Non-string values use their ToString text as the key, so the enum value Yes looks up
            // "Yes"; an empty key yields null.
            var key = value as string ?? value.ToString();
            return !string.IsNullOrEmpty(key)
                       ? ResourceManager.GetString(key, culture)
                       : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
