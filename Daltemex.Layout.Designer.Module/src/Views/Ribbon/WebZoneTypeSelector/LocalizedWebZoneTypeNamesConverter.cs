using System;
using System.Text;
using System.Windows.Data;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    /// <summary>
    /// Converter to localize the labels for Web Zone Types.
    /// </summary>
    public class LocalizedWebZoneTypeNamesConverter : IValueConverter
    {
        /// <summary>
        /// Localize the items with the properties defined in the resources file.
        /// </summary>
        /// <param name="value">Web Zone Type as a string</param>
        /// <param name="targetType">N/A</param>
        /// <param name="parameter">If true, get the web zone's description instead of it's kind.</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Resource keys are built from the enum name, so WebBrowserType.Chromium reads
            // "WebBrowser_Chromium", or "WebBrowserDescr_Chromium" when any parameter is given. A
            // missing key yields null.
            if (value is WebBrowserType)
            {
                WebBrowserType wbt = (WebBrowserType)value;

                // Any non-null parameter selects the description, even the string "false".
                if (parameter != null)
                    return Daltemex.Presentation.Design.Resources.WebZoneTypeSelectorRes.ResourceManager.GetString(String.Format("WebBrowserDescr_{0}", wbt.ToString()), Infralution.Localization.Wpf.CultureManager.UICulture);
                else
                    return Daltemex.Presentation.Design.Resources.WebZoneTypeSelectorRes.ResourceManager.GetString(String.Format("WebBrowser_{0}", wbt.ToString()), Infralution.Localization.Wpf.CultureManager.UICulture);
            }
            else if (value is WebZoneFeaturesAndRenderingCategory)
            {
                WebZoneFeaturesAndRenderingCategory wbt = (WebZoneFeaturesAndRenderingCategory)value;
                return Daltemex.Presentation.Design.Resources.WebZoneTypeSelectorRes.ResourceManager.GetString(String.Format("WebZoneType_{0}", wbt.ToString()), Infralution.Localization.Wpf.CultureManager.UICulture);
            }
            else if (value != null && !String.IsNullOrEmpty(value.ToString()))
            {
                return Daltemex.Presentation.Design.Resources.WebZoneTypeSelectorRes.ResourceManager.GetString(String.Format("WebZoneType_{0}", value), Infralution.Localization.Wpf.CultureManager.UICulture);
            }

            // A null value, or one whose text is empty, is returned unchanged.
            return value;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
