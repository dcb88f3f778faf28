/*
 * Lets a color selection view expose and replace its ISelectColorViewModel.
 */
namespace Daltemex.Controls.Dialogs
{
    public interface ISelectColorView
    {
        ISelectColorViewModel Model { get; set; }
    }
}
