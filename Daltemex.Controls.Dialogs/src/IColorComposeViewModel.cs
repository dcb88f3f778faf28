/*
 * Exposes one color as HSB components held as doubles and ARGB channels held as bytes, all
 * settable.
 */
namespace Daltemex.Controls.Dialogs
{
    public interface IColorComposeViewModel
    {
        double Hue { get; set; }
        double Saturation { get; set; }
        double Brightness { get; set; }
        byte Alpha { get; set; }
        byte Red { get; set; }
        byte Green { get; set; }
        byte Blue { get; set; }
    }
}
