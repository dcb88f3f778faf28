using System;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>The end of a table zone's edit: whether the edited cells are kept.</summary>
    public class TableZoneEditorEndEditEventArgs : EventArgs
    {
        public TableZoneEditorEndEditEventArgs(bool keep)
        {
            Keep = keep;
        }

        public bool Keep { get; private set; }
    }
}
