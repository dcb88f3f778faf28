/*
 * Turns an application type value into its display string via KnownMoxieFullTrustApps. It falls
 * back to the MoxiePlayerID text whenever the value is missing or unknown, or when its text comes
 * out empty.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Daltemex.Common;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Converter used in the UI to convert an application type value to a readable string
    /// </summary>
    public sealed class ApplicationTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value makes value.ToString() throw. That, and any exception from the
                // lookup, ends at the MoxiePlayerID fallback below.
                return ToString(value.ToString());
            }
            catch (Exception)
            {
            }
            return KnownMoxieFullTrustApps.GetMoxieKnowAppString(KnownMoxieFullTrustApps.KnownMoxieApp.MoxiePlayerID);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string value)
        {
            // MoxiePlayerID is passed as the fallback enum value for text that doesn't match a
            // known app.
            KnownMoxieFullTrustApps.KnownMoxieApp app = KnownMoxieFullTrustApps.GetKnownMoxieAppEnumFromString<KnownMoxieFullTrustApps.KnownMoxieApp>(value, KnownMoxieFullTrustApps.KnownMoxieApp.MoxiePlayerID);
            string appText = KnownMoxieFullTrustApps.GetMoxieKnowAppString(app);
            if (string.IsNullOrEmpty(appText) == false)
            {
                return appText;
            }

            // Reached when the matched app has no display text, so the cell still shows the player
            // label.
            return KnownMoxieFullTrustApps.GetMoxieKnowAppString(KnownMoxieFullTrustApps.KnownMoxieApp.MoxiePlayerID);
        }
    }
}
