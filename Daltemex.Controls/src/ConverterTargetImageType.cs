/*
 * Picks which image kind a converter produces, in four variants.
 */
namespace Daltemex.Controls
{
    public enum ConverterTargetImageType
    {
        ImageSource,
        Image,
        ImageSource16,
        Image16,
    }
}
