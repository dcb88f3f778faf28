using System.Windows;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// A data-pipe reference of a player's assignment as the local data viewer (SheetDataViewer) lists it: the sheet's
    /// path, the cell or range on it, the whole reference, and whether it is the one shown.
    /// </summary>
    public class DataReference
    {
        public DataReference()
        {
            IsSelected = Visibility.Hidden;
        }

        public string Path { get; set; }

        public string CellRange { get; set; }

        public string FullPath { get; set; }

        public Visibility IsSelected { get; set; }

        public override string ToString()
        {
            return FullPath ?? string.Empty;
        }
    }
}
