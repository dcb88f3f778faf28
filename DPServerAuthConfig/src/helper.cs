/*
 * Static helpers that show Windows Forms folder pickers and write the chosen folder back into a
 * view model, plus small path builders. Each picker starts from a folder taken from the view
 * model's current value when one is set. A cancelled dialog leaves that value unchanged.
 */
using System.IO;
using System.Windows;
using System.Windows.Forms;
using DPServerAuthConfig.ViewModel;

namespace DPServerAuthConfig
{
    static class Helper
    {
        /// <summary>
        /// Joins a random file name with the extension onto the folder. For example, "C:\out" and
        /// ".pfx" give "C:\out\" plus a random name ending in ".pfx".
        /// </summary>
        public static string BuildCertficateExportPath(string path, string extension)
        {
            var certificateFileName = Path.GetRandomFileName() + extension;
            certificateFileName = Path.Combine(path, certificateFileName);
            return certificateFileName;
        }

        public static string BuildPath(string folderPath, string fileName)
        {
            return Path.Combine(folderPath, fileName);
        }

        public static void SelectStorageFilePath(DPSClientRecordsViewModel viewModel, string fileName)
        {
            var fld = new FolderBrowserDialog();
            if (!string.IsNullOrEmpty(viewModel.StorageFilePath))
            {
                // StorageFilePath holds a folder, so this opens the picker at its parent. For
                // example, C:\data\records starts the picker at C:\data.
                fld.SelectedPath = Path.GetDirectoryName(viewModel.StorageFilePath);
            }
            if (fld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewModel.StorageFilePath = fld.SelectedPath;
            }
        }


        public static void SelectPowershellFilePath(DPSClientRecordsViewModel viewModel)
        {
            var fld = new FolderBrowserDialog();
            if (!string.IsNullOrEmpty(viewModel.PowershellScriptsPath))
            {
                // Unlike the storage picker, this one opens at the stored folder itself.
                fld.SelectedPath = viewModel.PowershellScriptsPath;
            }
            if (fld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewModel.PowershellScriptsPath = fld.SelectedPath;
            }
        }

        public static void SelectExportCertificatePath(ClientRecordViewModel viewModel, System.Windows.Window owner, string fileNameExtension)
        {
            var fld = new FolderBrowserDialog();
            if (!string.IsNullOrEmpty(viewModel.CertificateExportFilePath))
            {
                fld.SelectedPath = Path.GetDirectoryName(viewModel.CertificateExportFilePath);
            }
            if (fld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the folder is stored, and the controller passes it to the generate script
                // as the export path.
                viewModel.CertificateExportFilePath = fld.SelectedPath;
            }

        }



    }
}
