using System.Windows;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;

namespace Daltemex.Script.Module.Core
{
    /// <summary>
    /// Lets the user pick a data-server locator (a folder, an item or a cell) for the script dialogs: 043's task and
    /// manual run windows and 046's test-run window. Daltemex.Module, which holds this namespace, cannot reach the
    /// item picker of Daltemex.Controls, so the helper is built here.
    /// </summary>
    public static class LocatorHelper
    {
        /// <summary>
        /// Shows the item picker at the given locator; the picked locator, or null when the user cancels.
        /// allowDataPipeOffsets lets the picked cell carry data-pipe offsets; a player task's picker is the same.
        /// </summary>
        public static string GetLocator(LocalBackboneServer server, BackboneConnection connection, Window owner, string locator,
            bool allowDataPipeOffsets = false, bool playerTask = false)
        {
            var dialog = owner == null ? new SelectBackboneDataDialog(false) : new SelectBackboneDataDialog(owner, false);
            dialog.AllowMultiselect = false;
            dialog.AllowDataPipeOffsets = allowDataPipeOffsets;
            dialog.LocalServer = server;
            dialog.Selection = locator;
            return dialog.ShowDialog() == true ? dialog.Selection : null;
        }
    }
}
