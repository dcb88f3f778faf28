using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// The site's settings, kept as named values in the main QuickLink database (seeded by
    /// ApplicationSettingData.sql).
    /// </summary>
    public class ApplicationSettingRepository : SqlCeRepositoryBase, IApplicationSettingRepository
    {
        private const string LibraryFolder = "LibraryFolder";
        private const string SyncFolder = "SyncFolder";

        public ApplicationSettingRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public SmtpConfig GetSmtpConfig()
        {
            return Run(() =>
                {
                    var settings = ReadSettings();
                    if (!settings.Keys.Any(k => k.StartsWith("Smtp", StringComparison.Ordinal)))
                    {
                        return null;
                    }

                    return new SmtpConfig
                    {
                        UseEmail = Flag(settings, "SmtpUseEmail"),
                        Host = Value(settings, "SmtpHost"),
                        Port = Value(settings, "SmtpPort"),
                        FromEmail = Value(settings, "SmtpFromEmail"),
                        FromName = Value(settings, "SmtpFromName"),
                        UseCredentials = Flag(settings, "SmtpUseCredentials"),
                        UserName = Value(settings, "SmtpUserName"),
                        Password = Value(settings, "SmtpPassword")
                    };
                },
                MethodBase.GetCurrentMethod());
        }

        public string GetLibraryFolder()
        {
            return Run(() => Value(ReadSettings(), LibraryFolder), MethodBase.GetCurrentMethod());
        }

        public string GetSyncFolder()
        {
            return Run(() => Value(ReadSettings(), SyncFolder), MethodBase.GetCurrentMethod());
        }

        public bool SaveLibraryFolder(MediaFolder mediaFolder)
        {
            return SaveFolder(LibraryFolder, mediaFolder, MethodBase.GetCurrentMethod());
        }

        public bool SaveSyncFolder(MediaFolder mediaFolder)
        {
            return SaveFolder(SyncFolder, mediaFolder, MethodBase.GetCurrentMethod());
        }

        private bool SaveFolder(string name, MediaFolder mediaFolder, MethodBase method)
        {
            if (mediaFolder == null)
            {
                throw new ArgumentNullException("mediaFolder");
            }

            return Run(() => Execute(DataAccessSql.UpdateApplicationSetting, "@NAME", name, "@VALUE", mediaFolder.FolderLocation) > 0
                    || Execute(DataAccessSql.InsertApplicationSetting, "@NAME", name, "@VALUE", mediaFolder.FolderLocation) > 0,
                method, mediaFolder);
        }

        private IDictionary<string, string> ReadSettings()
        {
            return Read(DataAccessSql.GetAllApplicationSettings, reader => new KeyValuePair<string, string>(Text(reader, "Name"), Text(reader, "Value")))
                .ToDictionary(p => p.Key, p => p.Value);
        }

        private static string Value(IDictionary<string, string> settings, string name)
        {
            string value;
            return settings.TryGetValue(name, out value) ? value : null;
        }

        private static bool Flag(IDictionary<string, string> settings, string name)
        {
            bool value;
            return bool.TryParse(Value(settings, name), out value) && value;
        }
    }
}
