using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// Moves QuickLink's data to a new install folder: the databases and the content folders are copied
    /// from the folder the data was last known in (files already in the new folder are kept), the IIS
    /// site is pointed at the new folder, and the new folder is recorded as the data's place.
    /// </summary>
    public class MigrationManager
    {
        private static readonly string[][] DataFolders =
        {
            new[] { "App_Data" },
            new[] { "Content", "LibraryLayout" },
            new[] { "Content", "LibraryZone" },
            new[] { "Content", "Upload" },
            new[] { "Content", "PendingApproval" }
        };

        private readonly string _sourcePath;
        private readonly string _targetPath;

        public MigrationManager(string sourcePath, string targetPath)
        {
            if (string.IsNullOrEmpty(sourcePath)) throw new ArgumentNullException("sourcePath");
            if (string.IsNullOrEmpty(targetPath)) throw new ArgumentNullException("targetPath");

            _sourcePath = sourcePath;
            _targetPath = targetPath;
        }

        public bool TryPerformMigration(out List<OperationNotification> notificationCollection)
        {
            notificationCollection = new List<OperationNotification>();
            try
            {
                foreach (var folder in DataFolders)
                {
                    var source = Path.Combine(_sourcePath, Path.Combine(folder));
                    if (Directory.Exists(source))
                    {
                        var target = Path.Combine(_targetPath, Path.Combine(folder));
                        CopyFolder(source, target);
                        notificationCollection.Add(new OperationNotification(string.Format(CultureInfo.CurrentCulture, QLC.MigrationDataCopied, source, target), MessageType.Information));
                    }
                }

                if (new InternetInformationServicesManager().UpdateWebsitePath())
                {
                    notificationCollection.Add(new OperationNotification(string.Format(CultureInfo.CurrentCulture, QLC.MigrationWebsiteUpdated, _targetPath), MessageType.Information));
                }

                RegistryManager.LastQuickLinkKnownPath = _targetPath;
                return true;
            }
            catch (Exception exception)
            {
                ILogService logService = new LogService();
                logService.LogError(exception, MethodBase.GetCurrentMethod());
                notificationCollection.Add(new OperationNotification(string.Format(CultureInfo.CurrentCulture, QLC.MigrationFailed, exception.Message), MessageType.Error));
                return false;
            }
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                var copy = Path.Combine(target, Path.GetFileName(file));
                if (!File.Exists(copy))
                {
                    File.Copy(file, copy);
                }
            }

            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
