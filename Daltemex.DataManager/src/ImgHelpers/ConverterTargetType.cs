/*
 * Lists the image types a converter can target, numbered from 0 in declaration order.
 */
namespace Daltemex.DataManager.ImgHelpers
{
    public enum ConverterTargetType
    {
        ImageSource,
        Image,
        BitmapImage,
        ImageSource16,
        Image16
    }
}
