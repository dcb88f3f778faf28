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

        /// <summary>The script editor's open dialog: scripts on the data server (includeBackbone) and on the local disk (includeFileSystem).</summary>
        public static FileOpenSaveDialog GetFileOpenScriptDialog(bool includeBackbone, bool includeFileSystem, LocalBackboneServer server,
            BackboneConnection connection, FileOpenSaveDialog.FileViews allowedView)
        {
            return GetScriptDialog(Resources.LoadScript, Localized.GetCommonString(Localized.MoxieCommon.Open), true,
                includeBackbone, includeFileSystem, server, allowedView);
        }

        /// <summary>The script editor's save dialog; without a server (not connected) only the local disk is offered.</summary>
        public static FileOpenSaveDialog GetFileSaveScriptDialog(bool includeBackbone, bool includeFileSystem, LocalBackboneServer server,
            BackboneConnection connection, FileOpenSaveDialog.FileViews allowedView)
        {
            return GetScriptDialog(Resources.Save, Localized.GetCommonString(Localized.MoxieCommon.Save), false,
                includeBackbone, includeFileSystem, server, allowedView);
        }

        private static FileOpenSaveDialog GetScriptDialog(string title, string selectCaption, bool isOpenDialog, bool includeBackbone,
            bool includeFileSystem, LocalBackboneServer server, FileOpenSaveDialog.FileViews defaultView)
        {
            var dialog = new FileOpenSaveDialog(TaskUtils.ScriptExtension, title, selectCaption, includeFileSystem, isOpenDialog,
                includeBackbone ? server : null, defaultView);
            dialog.DefaultExtension = TaskUtils.ScriptExtension;
            dialog.AddFileFilter(Resources.MoxieScripts + "|*." + TaskUtils.ScriptExtension);
            dialog.AddFileFilter(Resources.AllFiles + " (*.*)|*.*");
            return dialog;
        }
    }
}
