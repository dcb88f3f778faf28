/*
 * A WindowsFormsHost that hosts Windows Forms content in WPF, with a Dispose override that only
 * calls the base class.
 */
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Windows;

namespace Daltemex.Controls.FileOpenSaveDialog.FileSystemControl
    {
    public class CustomWindowsFormsHost : WindowsFormsHost
        {
        protected override void Dispose(bool disposing)
            {
            base.Dispose(disposing);
            }
        }
    }
