/*
 * View contracts for the two selection dialogs; each exposes its view model and closes with a
 * nullable dialog result.
 */
namespace Daltemex.PlayerView.Common
{
    public interface ISelectPlayerView
    {
        ISelectPlayerViewModel Model { get; set; }

        void Close(bool? result);
    }

    public interface ITaskSelectionView
    {
        ITaskSelectionViewModel Model { get; set; }

        void Close(bool? result);
    }
}
