using Daltemex.Module;

namespace Daltemex.Presentation
{
    /// <summary>
    /// The Studio's one preview window, shared by the modules: the module that has the focus tells it that it is the
    /// one the preview works for; and the player selected in a player view, whose offsets a preview applies (null
    /// while none or several players are selected).
    /// </summary>
    public static partial class PreviewDialogManager
    {
        private static readonly object Gate = new object();
        private static AddInBase _module;
        private static SelectedPlayerData _SelectedPlayer;

        /// <summary>Makes the module the one the preview works for (called when a module gets the focus).</summary>
        public static void SetModule(AddInBase module)
        {
            _module = module;
        }

        public static SelectedPlayerData SelectedPlayer
        {
            get
            {
                lock (Gate)
                {
                    return _SelectedPlayer;
                }
            }
        }

        public static void SetSelectedPlayer(SelectedPlayerData selectedPlayer)
        {
            lock (Gate)
            {
                _SelectedPlayer = selectedPlayer;
            }
        }
    }
}
