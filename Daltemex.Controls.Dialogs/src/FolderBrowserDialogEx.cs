using System.Windows.Forms;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>The folder picker of the file system (the Windows Forms folder browser), as the Sync Manager's task dialog calls it.</summary>
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }

        public bool ShowNewFolderButton { get; set; }

        /// <summary>The folder shown first, and after OK the folder chosen.</summary>
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description, ShowNewFolderButton = ShowNewFolderButton, SelectedPath = SelectedPath ?? string.Empty })
            {
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    SelectedPath = dialog.SelectedPath;
                }
                return result;
            }
        }
    }
}
