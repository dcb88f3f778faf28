/*
 * Maps a menu icon name, passed as the binding's ConverterParameter, to a shared image and ignores
 * the bound value; converting back is unsupported.
 */
using Daltemex.Controls;
using Daltemex.Moxie.ImageResources;
using System;
using System.Windows.Data;

namespace Daltemex.DataManager.ImgHelpers
{
    public class MenuIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string iconName = parameter as string;
            if (string.IsNullOrEmpty(iconName)) return null;

            // Names match case-sensitively. An unknown name yields the Dataserver tree image,
            // while a null or empty parameter yields null.
            switch (iconName)
            {
                case "FolderOpen16":
                    return Daltemex.Controls.TreeImages.FolderOpen;
                case "Sheet":
                    return Daltemex.Controls.TreeImages.DataPipeSheet;
                case "Rename16":
                    return DataManagerImages.Rename16;
                case "Promote16":
                    return DataManagerImages.Promote16;
                case "ImportItems16":
                    return DataManagerImages.ImportItems16;
                case "Relationships":
                    // This image is fetched from ImageDpiHelper on each conversion instead of
                    // coming from a static field.
                    return ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/Relationship_Small");
                default:
                    return Daltemex.Controls.TreeImages.Dataserver;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
