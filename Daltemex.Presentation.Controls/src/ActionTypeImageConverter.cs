/*
 * Maps an Action object to an icon for data binding, choosing between a small icon set held in
 * this class and a medium set read from static properties of ActionTypeDescriptionConverter. The
 * small icons are resolved once, in the static constructor, by passing image paths through an
 * ImageDpiConverter, so every instance shares them. Convert picks the size from whether a
 * converter parameter is given. A chain of type checks then picks the icon, falling back to a
 * default image for any other Action.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation.Actions;

namespace Daltemex.Presentation.Controls
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public class ActionTypeImageConverter : IValueConverter
    {
        #region Publics

        /// <summary>
        /// Any non-null parameter, whatever its value, selects the medium icon, and null selects
        /// the small one. A value that is not an Action, including null, yields null.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Action)
            {
                if (parameter == null)
                {
                    return GetSmallImageForAction(value as Action);
                }
                else
                {
                    return GetMediumImageForAction(value as Action);
                }
            }
            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Runs the same forward mapping, so it returns null unless the bound value is itself
            // an Action.
            return Convert(value, targetType, parameter, culture);
        }

        #endregion

        #region Privates

        private ImageSource GetSmallImageForAction(Action action)
        {
            // Starts from the default icon, which is loaded from the same path as the update-data
            // icon, so an Action of an unlisted type gets that image.
            var imageSource = _imageSource;
            // Checks use 'is', so subclasses match too, and the first match in this order wins; a
            // type deriving from two listed types gets the earlier one's icon.
            if (action is UpdateDataValueAction)
            {
                imageSource = _imageSourceSmallUpdateData;
            }
            else if (action is ZonePropertyUpdateValueAction)
            {
                imageSource = _imageSourceSmallUpdateZoneProperty;
            }
            else if (action is CopyDataValueAction)
            {
                imageSource = _imageSourceSmallCopyData;
            }
            else if (action is StringManipulationAction)
            {
                imageSource = _imageSourceSmallStringManipulation;
            }
            else if (action is NumericalManipulationAction)
            {
                imageSource = _imageSourceSmallNumericManipulation;
            }
            else if(action is DelayAction)
            {
                imageSource = _imageSourceSmallDelay;
            }
            else if (action is LookupDataValueAction)
            {
                imageSource = _imageSourceSmallLookupRange;
            }
            else if (action is InvokeScriptAction)
            {
                imageSource = _imageSourceSmallInvokeScriptAction;
            }
            return imageSource;
        }

        private ImageSource GetMediumImageForAction(Action action)
        {
            // Same fallback-then-first-match scheme as the small lookup; the medium icons are
            // whatever ActionTypeDescriptionConverter's static properties hold at call time.
            var imageSource = ActionTypeDescriptionConverter.ImageSource;
            if (action is UpdateDataValueAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceUpdateData;
            }
            else if (action is ZonePropertyUpdateValueAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceUpdateZoneProperty;
            }
            else if (action is CopyDataValueAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceCopyData;
            }
            else if (action is StringManipulationAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceStringManipulation;
            }
            else if (action is NumericalManipulationAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceNumericManipulation;
            }
            else if (action is DelayAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceDelay;
            }
            else if (action is LookupDataValueAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceLookupRange;
            }
            else if (action is InvokeScriptAction)
            {
                imageSource = ActionTypeDescriptionConverter.ImageSourceInvokeScriptAction;
            }
            return imageSource;
        }

        // action source
        private static readonly ImageSource _imageSourceSmallUpdateData;
        /// <summary>
        /// Small icons, one per listed action type, filled only by the static constructor below.
        /// </summary>
        private static readonly ImageSource _imageSourceSmallUpdateZoneProperty;
        private static readonly ImageSource _imageSourceSmallCopyData;
        private static readonly ImageSource _imageSourceSmallNumericManipulation;
        private static readonly ImageSource _imageSourceSmallStringManipulation;        
        
        private static readonly ImageSource _imageSourceSmallDelay;
        private static readonly ImageSource _imageSourceSmallLookupRange;
        private static readonly ImageSource _imageSourceSmallInvokeScriptAction;
        private static readonly ImageSource _imageSource;
        /// <summary>
        /// Field initializers run before the static constructor body, so this converter already
        /// exists when the constructor uses it.
        /// </summary>
        private static readonly ImageDpiConverter _imageDPIConverter = new ImageDpiConverter();

        #endregion Privates

        /// <summary>
        /// Runs once, before first use of the type, and reads CurrentUICulture at that moment. Each
        /// 'as BitmapImage' leaves a field null if the converter returns anything other than a
        /// BitmapImage, and the lookups then return that null unchanged.
        /// </summary>
        static ActionTypeImageConverter()
        {
            _imageSource = _imageDPIConverter.Convert(null, null, "Studio/SimplifiedUi/DataServerStatus_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallUpdateData = _imageDPIConverter.Convert(null, null, "Studio/SimplifiedUi/DataServerStatus_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallUpdateZoneProperty = _imageDPIConverter.Convert(null, null, "Common/Actions/UpdateContentProperties_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallCopyData = _imageDPIConverter.Convert(null, null, "Common/Edit/Copy_Medium", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallNumericManipulation = _imageDPIConverter.Convert(null, null, "Common/Actions/NumericManipulation_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallStringManipulation = _imageDPIConverter.Convert(null, null, "Common/Actions/StringManipulation_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallDelay = _imageDPIConverter.Convert(null, null, "Common/Actions/Delay_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallLookupRange = _imageDPIConverter.Convert(null, null, "Common/Actions/LookUpData_Small", CultureInfo.CurrentUICulture) as BitmapImage;
            _imageSourceSmallInvokeScriptAction = _imageDPIConverter.Convert(null, null, "Modules/ScriptEngineManager/Script/RunOnce_Small", CultureInfo.CurrentUICulture) as BitmapImage;
        }
    }
}
