/*
 * View that can be closed with a nullable result and holds a settable model.
 */
namespace Daltemex.Presentation.Players
{
    public interface ISelectPlayerView
    {
        void Close(bool? result);

        ISelectPlayerViewModel Model { get; set; }
    }
}
