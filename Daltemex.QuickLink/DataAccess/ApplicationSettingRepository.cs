/*
 * Reads and writes the site's settings as name/value rows of one table, grouped by name prefix
 * into mail, data pipe, news feed, branding and folder objects. Every getter loads the whole table
 * into a dictionary through ReadSettings and picks its names out of it, so a missing name yields
 * null or false rather than an error. Every save writes one row per field through Save, which
 * updates an existing row and inserts only when no row was updated. Each body runs inside Run
 * together with the calling method and its arguments.
 */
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
    /// ApplicationSettingData.sql); a group of settings is read as missing when none of its names is stored.
    /// </summary>
    public class ApplicationSettingRepository : SqlCeRepositoryBase, IApplicationSettingRepository
    {
        /// <summary>
        /// Setting names shared by the folder getters and savers, so reading and writing use the
        /// same row.
        /// </summary>
        private const string LibraryFolder = "LibraryFolder";
        private const string SyncFolder = "SyncFolder";

        public ApplicationSettingRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        /// <summary>
        /// Returns null only when no stored name starts with "Smtp" (ordinal, so case-sensitive); a
        /// single stored name such as "SmtpHost" yields an object with Host set, the other strings
        /// null and both flags false.
        /// </summary>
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

        /// <summary>
        /// Null when no library folder has been saved.
        /// </summary>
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

        /// <summary>
        /// Shared by both folder saves; the null check runs before Run, so the
        /// ArgumentNullException reaches the caller directly. Only FolderLocation is stored.
        /// </summary>
        private bool SaveFolder(string name, MediaFolder mediaFolder, MethodBase method)
        {
            if (mediaFolder == null)
            {
                throw new ArgumentNullException("mediaFolder");
            }

            return Run(() => Save(name, mediaFolder.FolderLocation), method, mediaFolder);
        }

        public bool SaveSmtpConfig(SmtpConfig smtpConfig)
        {
            if (smtpConfig == null)
            {
                throw new ArgumentNullException("smtpConfig");
            }

            // The non-short-circuit & makes all eight Save calls run even after one returns false,
            // and the result is true only if every row was written. Booleans are stored as "True"
            // or "False", which Flag reads back; the password value is passed to Save unchanged.
            return Run(() => Save("SmtpUseEmail", smtpConfig.UseEmail.ToString()) & Save("SmtpHost", smtpConfig.Host) & Save("SmtpPort", smtpConfig.Port)
                    & Save("SmtpFromEmail", smtpConfig.FromEmail) & Save("SmtpFromName", smtpConfig.FromName)
                    & Save("SmtpUseCredentials", smtpConfig.UseCredentials.ToString()) & Save("SmtpUserName", smtpConfig.UserName)
                    & Save("SmtpPassword", smtpConfig.Password),
                MethodBase.GetCurrentMethod(), smtpConfig);
        }

        public DataPipeConfig GetDataPipeConfig()
        {
            return Run(() =>
                {
                    var settings = ReadSettings();
                    // Same prefix rule as for mail: null only when no stored name starts with
                    // "DataPipe".
                    if (!settings.Keys.Any(k => k.StartsWith("DataPipe", StringComparison.Ordinal)))
                    {
                        return null;
                    }

                    return new DataPipeConfig
                    {
                        UseDataPipe = Flag(settings, "DataPipeUse"),
                        ClientIdentifier = Value(settings, "DataPipeClientIdentifier"),
                        ApplicationName = Value(settings, "DataPipeApplicationName"),
                        Host = Value(settings, "DataPipeHost"),
                        Port = Value(settings, "DataPipePort"),
                        UseSecondary = Flag(settings, "DataPipeUseSecondary"),
                        SecondaryHost = Value(settings, "DataPipeSecondaryHost"),
                        SecondaryPort = Value(settings, "DataPipeSecondaryPort"),
                        StayConnected = Flag(settings, "DataPipeStayConnected")
                    };
                },
                MethodBase.GetCurrentMethod());
        }

        public bool SaveDataPipeConfig(DataPipeConfig dataPipeConfig)
        {
            if (dataPipeConfig == null)
            {
                throw new ArgumentNullException("dataPipeConfig");
            }

            // As with the mail settings, & runs all nine saves and is true only when every one
            // wrote a row.
            return Run(() => Save("DataPipeUse", dataPipeConfig.UseDataPipe.ToString()) & Save("DataPipeClientIdentifier", dataPipeConfig.ClientIdentifier)
                    & Save("DataPipeApplicationName", dataPipeConfig.ApplicationName) & Save("DataPipeHost", dataPipeConfig.Host)
                    & Save("DataPipePort", dataPipeConfig.Port) & Save("DataPipeUseSecondary", dataPipeConfig.UseSecondary.ToString())
                    & Save("DataPipeSecondaryHost", dataPipeConfig.SecondaryHost) & Save("DataPipeSecondaryPort", dataPipeConfig.SecondaryPort)
                    & Save("DataPipeStayConnected", dataPipeConfig.StayConnected.ToString()),
                MethodBase.GetCurrentMethod(), dataPipeConfig);
        }

        public RssFeed GetNewsRssFeed()
        {
            return Run(() =>
                {
                    var settings = ReadSettings();
                    Uri link;
                    // TryCreate fails on a missing (null) or relative link and leaves link null,
                    // so the feed is still returned, with a null link; the title is null when not
                    // stored.
                    Uri.TryCreate(Value(settings, "RssFeedLink"), UriKind.Absolute, out link);
                    return new RssFeed { FeedTitle = Value(settings, "RssFeedTitle"), FeedLink = link };
                },
                MethodBase.GetCurrentMethod());
        }

        public bool SaveNewsRssFeed(RssFeed rssFeed)
        {
            if (rssFeed == null)
            {
                throw new ArgumentNullException("rssFeed");
            }

            // A null link is saved as a null value, which GetNewsRssFeed turns back into a null
            // link.
            return Run(() => Save("RssFeedTitle", rssFeed.FeedTitle) & Save("RssFeedLink", rssFeed.FeedLink == null ? null : rssFeed.FeedLink.ToString()),
                MethodBase.GetCurrentMethod(), rssFeed);
        }

        public Branding GetBranding()
        {
            // Never null; LogoFileName is null when no logo name is stored.
            return Run(() => new Branding { LogoFileName = Value(ReadSettings(), "BrandingLogoFileName") }, MethodBase.GetCurrentMethod());
        }

        public bool SaveBranding(Branding branding)
        {
            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            return Run(() => Save("BrandingLogoFileName", branding.LogoFileName), MethodBase.GetCurrentMethod(), branding);
        }

        private bool Save(string name, string value)
        {
            // Update first; the || means the insert runs only when the update touched no row, so a
            // name already stored is not inserted again. Returns true when either statement
            // affected a row.
            return Execute(DataAccessSql.UpdateApplicationSetting, "@NAME", name, "@VALUE", value) > 0
                || Execute(DataAccessSql.InsertApplicationSetting, "@NAME", name, "@VALUE", value) > 0;
        }

        private IDictionary<string, string> ReadSettings()
        {
            // ToDictionary throws when two rows share a name, and each call queries the whole
            // table anew.
            return Read(DataAccessSql.GetAllApplicationSettings, reader => new KeyValuePair<string, string>(Text(reader, "Name"), Text(reader, "Value")))
                .ToDictionary(p => p.Key, p => p.Value);
        }

        private static string Value(IDictionary<string, string> settings, string name)
        {
            string value;
            // A missing name gives null rather than throwing.
            return settings.TryGetValue(name, out value) ? value : null;
        }

        private static bool Flag(IDictionary<string, string> settings, string name)
        {
            // Anything bool.TryParse rejects, including null or "yes", counts as false; "True" and
            // "true" both count as true.
            bool value;
            return bool.TryParse(Value(settings, name), out value) && value;
        }
    }
}
