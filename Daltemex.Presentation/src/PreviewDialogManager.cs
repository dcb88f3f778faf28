namespace Daltemex.Presentation
{
    /// <summary>
    /// What the preview dialogs share across the Studio's modules: the player selected in a player view, whose offsets a
    /// preview applies; null while none or several players are selected.
    /// </summary>
    public static class PreviewDialogManager
    {
        private static readonly object Gate = new object();
        private static SelectedPlayerData _SelectedPlayer;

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
