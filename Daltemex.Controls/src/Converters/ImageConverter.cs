/*
 * Turns application GUIDs, known application types, backbone type numbers and boolean-like values
 * into small images for WPF bindings, and turns booleans into localized Yes/No text.
 * AppImageHelper holds the two lookup switches. The GUID and known-type converters both end in its
 * enum overload and fall back to the Unknown member when the input does not fit.
 * BooleanToImageSourceConverter maps the text of a value to connection-state images and caches
 * some of them per instance. Most images come from ImageDpiHelper by a resource path without
 * extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Common;
using Daltemex.Moxie.ImageResources;
using Localized = Daltemex.Controls.Localized;


namespace Daltemex.Controls.Converters
{
    #region AppGuidToImageSourceConvertor Class
    /// <summary>
    /// AppImageHelper returns the image for a known application or backbone type.  This is used for 
    /// the tray image feed
    /// </summary>
    public class AppImageHelper
    {
        /// <summary>
        /// Each case returns the small image of one module, and several types share a path:
        /// DataManagerModule and DataManagerQuickEdit both give DataManager_Small. Unknown and any
        /// other member without a case fall to Missing_Small.
        /// </summary>
        public static BitmapImage GetImageForKnownType(KnownMoxieFullTrustApps.KnownMoxieApp appType)
        {
            switch (appType)
            {
                case KnownMoxieFullTrustApps.KnownMoxieApp.DataManagerModule:
                case KnownMoxieFullTrustApps.KnownMoxieApp.DataManagerQuickEdit:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.PlayerManagerModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.LayoutDesignerModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/LayoutDesigner_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.MapBuilderModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/MapBuilder_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.PermissionManagerModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/PermissionManager_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.PlayerApplication:
                case KnownMoxieFullTrustApps.KnownMoxieApp.PlayerDisplayMode:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/Player_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.PlaylistBuilderModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.ScheduleBuilderModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEditorModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.ScriptManagerModule:
                case KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEngineService:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptManager_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.StudioApplication:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/Studio_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.SyncManagerModule:
                case KnownMoxieFullTrustApps.KnownMoxieApp.SyncService:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/SyncManager_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.SystemManagerModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/SystemManager_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.LogViewerModule:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/LogServer_Small");

                case KnownMoxieFullTrustApps.KnownMoxieApp.DataConverter:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataConverter_Small");

                default:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/Missing_Small");
            }
        }

        /// <summary>
        /// Overload keyed by a raw backbone type number, which is compared directly as an integer,
        /// so 37 and 38 share the Gallery image and any unlisted number, including a negative one,
        /// returns Missing_Small.
        /// </summary>
        public static BitmapImage GetImageForKnownType(int backboneType)
        {
            switch (backboneType)
            {
                case 21:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/LayoutDesigner_Small");

                // This path lies under Modules/LayoutDesigner, the same one TreeImages uses for
                // its DataConverter field, while the enum overload uses Common/ModuleImages.
                case 73:
                    return ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/DataConverter/DataConverter_Small");

                case 65:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/MapBuilder_Small");

                case 39:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Small");

                case 22:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");

                case 64:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Small");

                case 37:
                case 38:
                    return ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/Gallery_Small");

                case 69:
                    return ImageDpiHelper.GetImageResourse("Common/Tasks/New_Small");

                default:
                    return ImageDpiHelper.GetImageResourse("Common/ModuleImages/Missing_Small");
            }
        }
    }

    /// <summary>
    /// Converts any bound object to text with ToString, resolves it to a known application type and
    /// returns that type's small image.
    /// </summary>
    public class AppGuidToImageSourceConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string appGuid = value.ToString();

                // GetApplicationTypeFromGuid resolves the text to an enum member, and the image
                // then comes from the enum overload, so both converters share one mapping.
                var appType = KnownMoxieFullTrustApps.GetApplicationTypeFromGuid(appGuid);

                return AppImageHelper.GetImageForKnownType(appType);
            }

            // A null value is treated as Unknown, which has no case in the switch, so the
            // Missing_Small image is returned.
            return AppImageHelper.GetImageForKnownType(KnownMoxieFullTrustApps.KnownMoxieApp.Unknown);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No reverse mapping from image to GUID exists, so null is returned for every input.
            return null;
        }
    }
    #endregion

    #region KnownAppTypeToImageSourceConverter Class
    /// <summary>
    /// KnownAppTypeToImageSourceConverter converts a known application type to an image source.
    /// </summary>
    public class KnownAppTypeToImageSourceConverter : IValueConverter
    {

        /// <summary>
        /// Accepts only a boxed KnownMoxieApp value; anything else, such as a string naming a
        /// member, is treated as Unknown and yields Missing_Small.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value != null) && (value is KnownMoxieFullTrustApps.KnownMoxieApp))
            {
                var appType = (KnownMoxieFullTrustApps.KnownMoxieApp)value;

                return AppImageHelper.GetImageForKnownType(appType);
            }

            return AppImageHelper.GetImageForKnownType(KnownMoxieFullTrustApps.KnownMoxieApp.Unknown);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion

    /// <summary>
    /// BooleanToImageSourceConverter Class converts a boolean value to an image source.  This is
    /// used to show the connection state in both data server and transmitters
    /// Image Source: boolean to image (From string to ImageSource)
    /// </summary>
    public class BooleanToImageSourceConverter : IValueConverter
    {
        // Locals variables used to act as collection of modes.
        private BitmapImage _unknownBmp;
        private BitmapImage _undefinedBmp;
        /// <summary>
        /// Filled on first request by GetEmptyImage and then reused by the same converter instance,
        /// just as UnknownImage fills and reuses _unknownBmp.
        /// </summary>
        private BitmapImage _emptyBmp;
        /// <summary>
        /// Holds the text of the last non-null ConverterParameter; a call with a null parameter
        /// leaves the earlier value in place.
        /// </summary>
        private string _typeServer;

        /// <summary>
        /// Compares the text of the value case-insensitively. "true" or "0" gives the True image,
        /// "false" or "1" gives the False image, "undefined" or empty text gives the empty image,
        /// and null or any other text gives the Unknown image. A bool true becomes "True" through
        /// ToString and so matches the first test.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                _typeServer = parameter.ToString();
            }

            if (value != null)
            {
                var strVal = value.ToString();

                if ((string.Compare(strVal, "true", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(strVal, "0", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return GetTrueImage();
                }
                else if ((string.Compare(strVal, "false", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(strVal, "1", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return GetFalseImage();
                }
                else if ((string.Compare(strVal, "undefined", StringComparison.OrdinalIgnoreCase) == 0) ||
                    string.Compare(strVal, string.Empty, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Empty text, such as a bound empty string, lands here rather than on the
                    // Unknown image.
                    return GetEmptyImage();
                }
            }

            // Reached for null and for any text not matched above, such as "yes" or "2".
            return UnknownImage();
        }

        // Return the image for image for the given mode
        private object GetEmptyImage()
        {
            if (this._emptyBmp == null)
                this._emptyBmp = ImageDpiHelper.GetImageResourse("Common/Colors/EmptyImage.png");
            return this._emptyBmp;
        }

        // Return the image for image for the given mode
        private object GetUndefinedImage()
        {
            if (this._undefinedBmp == null)
                this._undefinedBmp = ImageDpiHelper.GetImageResourse("Common/Connection/Undefined_Small");
            return this._undefinedBmp;
        }

        // Return the image for image for the given mode
        private object UnknownImage()
        {
            if (this._unknownBmp == null)
                this._unknownBmp = ImageDpiHelper.GetImageResourse("Common/Connection/Unknown_Small");
            return this._unknownBmp;
        }

        /// <summary>
        /// Unlike the empty and unknown images, the False and True images are fetched through
        /// ImageDpiHelper on every call instead of being kept in a field.
        /// </summary>
        private object GetFalseImage()
        {
            return ImageDpiHelper.GetImageResourse("Common/Connection/False_Small");
        }

        private object GetTrueImage()
        {
            return ImageDpiHelper.GetImageResourse("Common/Connection/True_Small");
        }

        /// <summary>
        /// Builds the relative URI "/Name;Component/path" from the simple name of the assembly
        /// holding this code; for example, "images/x.png" in Daltemex.Controls gives
        /// "/Daltemex.Controls;Component/images/x.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            // FullName has the form "Name, Version=…, Culture=…, PublicKeyToken=…", so the part
            // before the first comma is the simple name.
            string[] parts = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',');
            if (parts.Length > 0)
            {
                string imageUri = string.Format("/{0};Component/{1}", parts[0], imageFileName);
                return new BitmapImage(new Uri(imageUri, UriKind.Relative));
            }
            return null;
        }

        /// <summary>
        /// Turns localized Yes/No text back into a bool. The Yes lookup is tried first and returns
        /// true on a match, then the No lookup returns false on a match, and null, empty or
        /// unmatched text returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value should be a string (Yes or No)
            string strValue = value as string;
            if (!string.IsNullOrEmpty(strValue))
            {
                // Conver the string to a YesNoEnum
                if (Localized.GetEnumFromString(strValue, Localized.YesNoEnum.Yes) == Localized.YesNoEnum.Yes)
                {
                    return true;
                }
                else if (Localized.GetEnumFromString(strValue, Localized.YesNoEnum.No) == Localized.YesNoEnum.No)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the localized text for a bool, passing "Yes" or "No" as the second argument of the
        /// lookup; since it is static and takes a bool, it does not override object.ToString.
        /// </summary>
        public static string ToString(bool value)
        {
            if (value)
            {
                return Localized.GetStringFromEnum(Localized.YesNoEnum.Yes, "Yes");
            }
            else
            {
                return Localized.GetStringFromEnum(Localized.YesNoEnum.No, "No");
            }
        }
    }

    /// <summary>
    /// BooleanToStringConverter class converts a boolean value to its equavalent string
    /// 'True' to 'Yes' and 'False' to 'No'.
    /// </summary>
    public class BooleanToStringConverter : IValueConverter
    {
        /// <summary>
        /// Only a boxed bool is converted, through the static ToString below; null, a string such
        /// as "true" and any other type give an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool val = (bool)value;
                return ToString(val);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value should be a string (Yes or No)
            string strValue = value as string;
            // Same order as BooleanToImageSourceConverter.ConvertBack: the Yes lookup first, then
            // No, and null when the text is null, empty or matches neither.
            if (!string.IsNullOrEmpty(strValue))
            {
                // Conver the string to a YesNoEnum
                if (Localized.GetEnumFromString(strValue, Localized.YesNoEnum.Yes) == Localized.YesNoEnum.Yes)
                {
                    return true;
                }
                else if (Localized.GetEnumFromString(strValue, Localized.YesNoEnum.No) == Localized.YesNoEnum.No)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Identical to BooleanToImageSourceConverter.ToString; Convert above calls this one.
        /// </summary>
        public static string ToString(bool value)
        {
            if (value)
            {
                return Localized.GetStringFromEnum(Localized.YesNoEnum.Yes, "Yes");
            }
            else
            {
                return Localized.GetStringFromEnum(Localized.YesNoEnum.No, "No");
            }

        }
    }
}
