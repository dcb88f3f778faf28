using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    public partial class FileOpenSaveDialog
    {
        /// <summary>The dialog showing its files in the details view (010's pickers give no view).</summary>
        public FileOpenSaveDialog(string dialogId, string dialogTitle, string selectButtonCaption, bool showLocalFileSystem,
            bool isOpenDialog, LocalBackboneServer localBackboneConnection)
            : this(dialogId, dialogTitle, selectButtonCaption, showLocalFileSystem, isOpenDialog, localBackboneConnection, FileViews.Details)
        {
        }
    }
}
