/*
 * Lets a color view expose and replace its IColorViewModel.
 */
namespace Daltemex.Controls.Dialogs
{
    public interface IColorView
    {
        IColorViewModel Model { get; set; }
    }
}
