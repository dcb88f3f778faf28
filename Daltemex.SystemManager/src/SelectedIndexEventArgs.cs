using System;

namespace Daltemex.SystemManager
{
    /// <summary>The row a view model selected, for its view to show (PassPhraseViewModel.SelectedIndexChanged).</summary>
    public class SelectedIndexEventArgs : EventArgs
    {
        public SelectedIndexEventArgs(int selectedIndex)
        {
            SelectedIndex = selectedIndex;
        }

        public int SelectedIndex { get; private set; }
    }
}
