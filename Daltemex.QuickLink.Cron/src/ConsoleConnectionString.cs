/*
 * Returns the configured connection string for a fixed key, after pointing the app domain's
 * DataDirectory setting at an App_Data folder.
 */
using System;
using System.Configuration;
using Daltemex.QuickLink.ConnectionStrings;

namespace Daltemex.QuickLink.Cron
{
    public class ConsoleConnectionString : IQuickLinkConnectionString
    {
        private const string CONNECTION_KEY = "QuickLinkConnection";

        public string GetConnectionString()
        {
            try
            {
                //HACK - Remove the bin subdir from the directory for EF to find the potentially copied in database file
                var directoryPath = Environment.CurrentDirectory.Split('\\');
                // Replaces the last path segment, so C:\app\bin becomes C:\app\App_Data; splitting
                // only on backslash expects a Windows-style path.
                directoryPath[directoryPath.Length - 1] = "App_Data";
                var dataDir = String.Join("\\", directoryPath);
                AppDomain.CurrentDomain.SetData("DataDirectory", dataDir);

                // The indexer returns null for an absent key, so ToString then throws
                // NullReferenceException.
                return ConfigurationManager.ConnectionStrings[CONNECTION_KEY].ToString();
            }
            catch
            {
                throw;
            }
        }

        public string ConnectionKey
        {
            get { return CONNECTION_KEY; }
        }
    }
}
