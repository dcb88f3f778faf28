/*
 * Converts an ActionType into a localized display name, a description or an icon, chosen by the
 * converter parameter "Name", "Description" or "Image". Names and descriptions sit in static
 * arrays indexed by the enum's integer value. The icons are loaded once in the static constructor
 * through an ImageDpiConverter and cached in static fields. Any value that is not an ActionType,
 * or any other parameter, gives null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Infralution.Localization.Wpf;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Presentation.Controls
{
    public class ActionTypeDescriptionConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// Index i holds the description for the ActionType whose integer value is i, in the same
        /// order as _names.
        /// </summary>
        static readonly string[] _descriptions;
        static readonly string[] _names;
        /// <summary>
        /// Shared DPI-aware image loader, used only by the static constructor.
        /// </summary>
        private static readonly ImageDpiConverter _imageDPIConverter = new ImageDpiConverter();

        /// <summary>
        /// The image source
        /// </summary>
        internal static readonly ImageSource ImageSourceUpdateData;
        internal static readonly ImageSource ImageSourceUpdateZoneProperty;
        internal static readonly ImageSource ImageSourceCopyData;
        internal static readonly ImageSource ImageSourceNumericManipulation;
        internal static readonly ImageSource ImageSourceStringManipulation;
        internal static readonly ImageSource ImageSourceDelay;
        internal static readonly ImageSource ImageSourceLookupRange;
        internal static readonly ImageSource ImageSourceInvokeScriptAction;
        /// <summary>
        /// Fallback icon for action types that have no entry of their own in GetImageForActionType.
        /// </summary>
        internal static readonly ImageSource ImageSource;

        #endregion Fields

        #region Ctors

        /// <summary>
        /// Initializes static members of the <see cref="ActionTypeDescriptionConverter"/> class.
        /// </summary>
        static ActionTypeDescriptionConverter()
        {
            // Convert reads these entries by (int)type, so their order has to follow the
            // ActionType values. With eight entries, a value outside 0 to 7 makes Convert throw
            // IndexOutOfRangeException.
            _names = new string[] { ControlResources.UpdateData,
            ControlResources.UpdateZoneProperty, 
            ControlResources.CopyData,
            ControlResources.NumericManipulation, 
            ControlResources.StringManipulation,
            ControlResources.Delay, 
            ControlResources.LookupData,
            ControlResources.InvokeScriptAction };

            _descriptions = new string[] { ControlResources.UpdateDataDescription, 
            ControlResources.UpdateZoneDescription, 
            ControlResources.CopyDataDescription,
            ControlResources.NumericalManipulationDescription, 
            ControlResources.StringManipulationDescription,
            ControlResources.DelayExecutionDescription, 
            ControlResources.LookupDataDescription,
            ControlResources.InvokeScriptActionDescription };

            // Each icon is resolved once here. The as BitmapImage cast leaves a field null if the
            // loader returns any other kind of object, and the fallback uses the same resource
            // path as UpdateData.
            ImageSource = _imageDPIConverter.Convert(null, null, "Studio/SimplifiedUi/DataServerStatus_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceUpdateData = _imageDPIConverter.Convert(null, null, "Studio/SimplifiedUi/DataServerStatus_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceUpdateZoneProperty = _imageDPIConverter.Convert(null, null, "Common/Actions/UpdateContentProperties_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceCopyData = _imageDPIConverter.Convert(null, null, "Common/Edit/Copy_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceNumericManipulation = _imageDPIConverter.Convert(null, null, "Common/Actions/NumericManipulation_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceStringManipulation = _imageDPIConverter.Convert(null, null, "Common/Actions/StringManipulation_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceDelay = _imageDPIConverter.Convert(null, null, "Common/Actions/Delay_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceLookupRange = _imageDPIConverter.Convert(null, null, "Common/Actions/LookUpData_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            ImageSourceInvokeScriptAction = _imageDPIConverter.Convert(null, null, "Modules/ScriptManager/Script/RunOnce_Medium", CultureInfo.CurrentUICulture) as BitmapImage;            
        }
        #endregion Ctors

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed ActionType is converted; integers and strings fall through to null.
            if (value is ActionType)
            {
                ActionType type = (ActionType)value;

                if ((parameter as string) == "Name")
                {
                    // For example, a type whose integer value is 2 returns _names[2], the third
                    // resource string.
                    return _names[(int)type];
                }
                else if ((parameter as string) == "Description")
                {
                    return _descriptions[(int)type];
                }
                else if ((parameter as string) == "Image")
                {
                    return GetImageForActionType(type);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack repeats the forward conversion, so it returns a result only when the
            // value passed back is itself an ActionType.
            return Convert(value, targetType, parameter, culture);
        }

        #endregion IValueConverter Members

        #region Image Helpers
        /// <summary>
        /// Unlike the name and description lookups, this switch falls back to ImageSource for
        /// unknown values instead of throwing.
        /// </summary>
        private ImageSource GetImageForActionType(ActionType actionType)
        {
            ImageSource retImageSource = null; 
            switch (actionType)
            {
                case ActionType.UpdateData:
                    retImageSource = ImageSourceUpdateData;
                    break;
                case ActionType.UpdateZoneProperty:
                    retImageSource = ImageSourceUpdateZoneProperty;
                    break;
                case ActionType.CopyData:
                    retImageSource = ImageSourceCopyData;
                    break;
                case ActionType.NumericManipulation:
                    retImageSource = ImageSourceNumericManipulation;
                    break;
                case ActionType.StringManipulation:
                    retImageSource = ImageSourceStringManipulation;
                    break;
                case ActionType.Delay:
                    retImageSource = ImageSourceDelay;
                    break;
                case ActionType.LookupRange:
                    retImageSource = ImageSourceLookupRange;
                    break;
                case ActionType.InvokeScriptAction:
                    retImageSource = ImageSourceInvokeScriptAction;
                    break;
                default:
                    retImageSource = ImageSource;
                    break;
            }

            return retImageSource;
        }
        #endregion
    }
}
