using Daltemex.Data;

namespace Daltemex.Presentation
{
    /// <summary>The player the preview dialogs show content for: its folder and its data-pipe offsets.</summary>
    public class SelectedPlayerData
    {
        public SelectedPlayerData(BackboneDataFolder playerFolder, int sheetOffset, int rowOffset, int columnOffset)
        {
            PlayerFolder = playerFolder;
            SheetOffset = sheetOffset;
            RowOffset = rowOffset;
            ColumnOffset = columnOffset;
        }

        public BackboneDataFolder PlayerFolder { get; private set; }

        public int SheetOffset { get; private set; }

        public int RowOffset { get; private set; }

        public int ColumnOffset { get; private set; }
    }
}
