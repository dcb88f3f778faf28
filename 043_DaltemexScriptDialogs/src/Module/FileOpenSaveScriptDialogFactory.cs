using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Script.Dialogs;
using Daltemex.Script.Dialogs.Properties;

namespace Daltemex.Script.Module.Core
{
    /// <summary>
    /// The file dialogs of script items (".script") that the script dialogs open. Daltemex.Module, which holds this
    /// namespace, cannot reach the file dialog of Daltemex.Controls, so the factory is built here.
    /// </summary>
    public static class FileOpenSaveScriptDialogFactory
    {
        /// <summary>A dialog to pick a script, on the data server (and on the local disk when showLocalFileSystem).</summary>
        public static FileOpenSaveDialog GetSelectScriptDialog(bool showLocalFileSystem, bool isOpenDialog, LocalBackboneServer server,
            BackboneConnection connection, FileOpenSaveDialog.FileViews defaultView)
        {
            var dialog = new FileOpenSaveDialog(TaskUtils.ScriptExtension, Resources.LoadScript,
                Localized.GetCommonString(Localized.MoxieCommon.Select), showLocalFileSystem, isOpenDialog, server, defaultView);
            dialog.DefaultExtension = TaskUtils.ScriptExtension;
            dialog.AddFileFilter(Resources.MoxieScripts + "|*." + TaskUtils.ScriptExtension);
            dialog.AddFileFilter(Resources.AllFiles + " (*.*)|*.*");
            return dialog;
        }
    }
}
