using System;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Security.Interfaces;
using Unity;

namespace Daltemex.QuickLink.WebSite.App_Start
{
    /// <summary>
    /// Stands in for the set-up the configuration wizard (107, a WPF program that does not run here) does
    /// before the site first starts: each of the three databases named in Web.config that does not exist yet is
    /// created from the wizard's scripts; a new main database gets the library and synchronization roots
    /// (Content/Library and Content/Sync of the site) and, as administrators, the directory accounts named by
    /// the appSettings entry "QuickLinkAdministrators" (comma-separated account names).
    /// </summary>
    public static class DatabaseConfig
    {
        private static readonly string[][] Databases =
        {
            new[] { "QuickLinkConnection", "QuickLinkDatabase", "QuickLinkPermissionLevelsData", "QuickLinkGroupsAdmin", "QuickLinkGroupsEditor", "QuickLinkGroupsContributor", "ApplicationSettingData" },
            new[] { "QuickLinkAuditLogConnection", "QuickLinkAuditLogDatabase" },
            new[] { "QuickLinkNotificationsConnection", "QuickLinkNotificationsDatabase" }
        };

        public static void EnsureDatabases(IUnityContainer container, string siteFolder)
        {
            var mainCreated = false;
            foreach (var database in Databases)
            {
                var connectionString = ConfigurationManager.ConnectionStrings[database[0]].ConnectionString;
                using (var connection = new SqlCeConnection(connectionString))
                {
                    if (File.Exists(Resolve(connection.DataSource, siteFolder)))
                    {
                        continue;
                    }
                }

                Create(connectionString, database.Skip(1));
                mainCreated |= database[0] == "QuickLinkConnection";
            }

            if (mainCreated)
            {
                Configure(container, siteFolder);
            }
        }

        private static void Create(string connectionString, System.Collections.Generic.IEnumerable<string> scripts)
        {
            using (var engine = new SqlCeEngine(connectionString))
            {
                engine.CreateDatabase();
            }

            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                foreach (var script in scripts)
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Daltemex.QuickLink.WebSite.Scripts." + script + ".sql"))
                    using (var reader = new StreamReader(stream))
                    {
                        foreach (var statement in reader.ReadToEnd().Split(new[] { "\nGO" }, StringSplitOptions.RemoveEmptyEntries).Where(s => s.Trim().Length > 0))
                        {
                            using (var command = new SqlCeCommand(statement, connection))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }

        private static void Configure(IUnityContainer container, string siteFolder)
        {
            var settings = container.Resolve<IApplicationSettingRepository>();
            foreach (var folder in new[] { FolderType.Library, FolderType.Sync })
            {
                var path = Path.Combine(siteFolder, "Content", folder == FolderType.Library ? "Library" : "Sync");
                Directory.CreateDirectory(path);
                var mediaFolder = new MediaFolder { FolderLocation = path, FolderType = folder };
                if (folder == FolderType.Library)
                {
                    settings.SaveLibraryFolder(mediaFolder);
                }
                else
                {
                    settings.SaveSyncFolder(mediaFolder);
                }
            }

            var groups = container.Resolve<IGroupManager>();
            var administrators = groups.GetAllGroups(false).First(g => g.ReadOnly && g.PermissionLevelId == (int)PermissionLevel.Administrator);
            var directory = container.Resolve<IActiveDirectoryQuerier>();
            var names = (ConfigurationManager.AppSettings["QuickLinkAdministrators"] ?? string.Empty).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0);
            foreach (var member in names.SelectMany(n => directory.SearchUsers(n, true)))
            {
                groups.AssociateUserToGroup(member, administrators, "QuickLink set-up");
            }
        }

        /// <summary>The file a data source names: |DataDirectory| is the site's App_Data folder.</summary>
        private static string Resolve(string dataSource, string siteFolder)
        {
            return dataSource.Replace("|DataDirectory|", Path.Combine(siteFolder, "App_Data") + Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar.ToString());
        }
    }
}
