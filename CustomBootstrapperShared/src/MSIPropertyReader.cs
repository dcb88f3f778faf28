using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Linq;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Reads a property of an .msi package's Property table through the Windows Installer.
    /// </summary>
    public static class MSIPropertyReader
    {
        /// <summary>
        /// The property's value, or null when the package does not define it.
        /// </summary>
        public static string GetMsiPropertyUsingLINQ(string msiPath, string property)
        {
            using (var database = new QDatabase(msiPath, DatabaseOpenMode.ReadOnly))
            {
                return database.Properties.Where(row => row.Property == property).Select(row => row.Value).FirstOrDefault();
            }
        }
    }
}
