/*
 * Names the seven channels that IColorViewModel.State can select.
 */
namespace Daltemex.Controls.Dialogs
{
    public enum HSBState
    {
        Hue,
        Saturation,
        Brightness,
        Alpha,
        Red,
        Green,
        Blue
    }
}
