/*
 * Player-choice model exposing an untyped player list, a settable selected player, an OK command
 * and its view.
 */
namespace Daltemex.Presentation.Players
{
    using System.Collections;
    using System.Windows.Input;

    public interface ISelectPlayerViewModel
    {
        ICommand OKCommand { get; }

        ISelectPlayerView View { get; }

        IEnumerable Players { get; }

        object SelectedPlayer { get; set; }
    }
}
