/*
 * Sets up and maintains the three SQL Server Compact database files an installation uses, whose
 * paths all derive from the registry install folder through QuickLinkDatabaseCollection. Creation
 * makes each file with SqlCeEngine and then runs embedded .sql scripts against it, split into
 * pieces and executed over one connection. Once the files exist, the user, group and setting
 * methods build repositories on a direct-path connection string to the main database.
 * UpdateWebConfigConnectionString writes the matching |DataDirectory| form of each string into
 * Web.config. The three user and group methods end by calling SqlWrapper.Close, and DropDatabase
 * calls it before deleting the files.
 */
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess;
using Daltemex.QuickLink.DataAccess.ConnectionProvider;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.DataObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Daltemex.QuickLink.Configuration.Business;
using System.Xml;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// Provide business methods for database management.
    /// </summary>
    public class DatabaseManager
    {
        /// <summary>
        /// Format template for a SQL Server Compact connection string whose {0} is a database file;
        /// ADO.NET resolves |DataDirectory| to the application's data directory.
        /// ApplyConnectionString keeps the token and fills in only the file name for Web.config,
        /// while GetLocalDatabaseConnectionString strips the token and its backslash and fills in
        /// the full path for direct local access. Max Database Size is a SQL Server Compact
        /// connection property that caps the file size.
        /// </summary>
        private readonly string CONNECTION_STRING = "Data Source=|DataDirectory|\\{0};Max Database Size = 128;"; 
        /// <summary>
        /// Gets the quick link database collection.
        /// </summary>
        public static IDictionary<QuickLinkDatabase, string> QuickLinkDatabaseCollection
        {
            get
            {
                // A new dictionary is built on every read from the current registry install
                // folder. The folder is concatenated without a separator, so it must end in a
                // backslash for the paths to land in its App_Data subfolder; for example a folder
                // of C:\QL\ gives C:\QL\App_Data\QuickLink.sdf.
                IDictionary<QuickLinkDatabase, string> databaseCollection = new Dictionary<QuickLinkDatabase, string>();
                databaseCollection.Add(QuickLinkDatabase.QuickLink, RegistryManager.QuickLinkInstallFolder + @"App_Data\QuickLink.sdf");
                databaseCollection.Add(QuickLinkDatabase.QuickLinkAuditLog, RegistryManager.QuickLinkInstallFolder + @"App_Data\QuickLinkAuditLog.sdf");
                databaseCollection.Add(QuickLinkDatabase.QuickLinkNotification, RegistryManager.QuickLinkInstallFolder + @"App_Data\QuickLinkNotification.sdf");

                return databaseCollection;
            }            
        }

        /// <summary>
        /// Gets a value indicating whether [IS all database files created].
        /// </summary>
        public static bool IsAllDatabaseFilesCreated
        {
            // True only when all three files in QuickLinkDatabaseCollection exist; the first
            // missing path ends the check with false.
            get
            {
                foreach (var databaseItem in QuickLinkDatabaseCollection)
                {
                    if (!File.Exists(databaseItem.Value))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <returns></returns>
        public bool CreateDatabase()
        {
            // The && chain creates the main, audit log and notification databases in that order
            // and stops at the first failure. Each creator throws DatabaseAlreadyExistsException
            // when its file is already present, so a rerun after a partial setup fails at the
            // first surviving file, and files created earlier in the same call stay on disk.
            try
            {
                ///Trying to create database.
                if (CreateQuickLinkDatabase() &&
                    CreateQuickLinkAuditLogDatabase() && 
                    CreateQuickLinkNotificationDatabase())
                {
                    return true;
                }

                // Reached only when a creator returns false instead of throwing.
                throw new UnkownDatabaseStateException(QuickLink.Resources.QLC.UnkownDatabaseStateException);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Drops the database.
        /// </summary>
        /// <returns></returns>
        public bool DropDatabase()
        {
            SqlWrapper.Close();

            // Paths whose file is already absent are skipped, so dropping twice does not fail and
            // the method returns true either way; SqlWrapper is closed first, ahead of the
            // deletes.
            foreach (var databaseItem in QuickLinkDatabaseCollection)
            {
                ///Drop database if exists.
                if (File.Exists(databaseItem.Value))
                {
                    File.Delete(databaseItem.Value);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Inserts the first administrator.
        /// </summary>
        /// <param name="administrator">The administrator.</param>
        /// <returns></returns>
        public bool InsertFirstAdministrator(IUser administrator)
        {
            try
            {
                // All three database files must exist, not only the main one, even though only the
                // main database is written here.
                if (!IsDatabaseExists)
                {
                    throw new DatabaseNotFoundException(QuickLink.Resources.QLC.DatabaseNotFoundException);
                }

                // The repositories get the direct-path connection string to the main database, not
                // the |DataDirectory| form written into Web.config.
                var connectionString = new ConfigurationConnection(GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLink));
                ILogService logService = new LogService();
                IUserRepository userRepository = new UserRepository(logService, connectionString);
                // The value returned by AddUser replaces the argument, and its Id is what the
                // group membership below uses.
                administrator = userRepository.AddUser(administrator);

                GroupRepository groupRepository = new GroupRepository(connectionString, userRepository, logService);
                var administratorGroup = GetAdministratorGroup(groupRepository);
                
                // When no group carries the Administrator permission level, the user is still
                // added but joins no group, and the method still returns true.
                if (administratorGroup != null)
                {
                    groupRepository.AddUserToGroup(administrator.Id, administratorGroup.Id);                    
                }
                
                // SqlWrapper is closed only on this success path; an exception from the
                // repositories propagates before this line runs.
                SqlWrapper.Close();

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the user from database.
        /// </summary>
        /// <param name="user">The user.</param>
        public void RemoveUserFromDatabase(IUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (!IsDatabaseExists)
            {
                throw new DatabaseNotFoundException(QuickLink.Resources.QLC.DatabaseNotFoundException);
            }

            var connectionString = new ConfigurationConnection(GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLink));
            ILogService logService = new LogService();
            IUserRepository userRepository = new UserRepository(logService, connectionString);
            GroupRepository groupRepository = new GroupRepository(connectionString, userRepository, logService);
            // The stored user is looked up by UniqueIdentifier, so only that field of the argument
            // matters; the Id used for deletion comes from the database record.
            IUser admin = userRepository.GetUserByUniqueIdentifier(user.UniqueIdentifier);
            Group group = GetAdministratorGroup(groupRepository);
            
            // Nothing is deleted unless both the user and an administrator group are found. The
            // membership row is removed before the user, so no membership in that group is left
            // for the deleted id.
            if (admin != null && group != null)
            {
                groupRepository.DeleteUserFromGroup(admin.Id, group.Id);
                userRepository.DeleteUserById(admin.Id);
            }

            SqlWrapper.Close();
        }

        /// <summary>
        /// Gets the current administrators.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IUser> GetCurrentAdministrators()
        {
            List<IUser> administratorCollection = new List<IUser>();

            // Returns an empty array when the files are missing or any step throws: exceptions are
            // swallowed, and the list is replaced only as the last step, so a failure cannot yield
            // a partial result. The finally block closes SqlWrapper in every case.
            try
            {
                if (!IsDatabaseExists)
                {
                    return administratorCollection.ToArray();
                }

                var connectionString = new ConfigurationConnection(GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLink));
                ILogService logService = new LogService();
                IUserRepository userRepository = new UserRepository(logService, connectionString);
                GroupRepository groupRepository = new GroupRepository(connectionString, userRepository, logService);
                var administratorGroup = GetAdministratorGroup(groupRepository);

                if (administratorGroup != null)
                {
                    administratorCollection = userRepository.GetUserListByGroupId(administratorGroup.Id).ToList();
                }
            }
            catch
            {

            }
            finally
            {
                SqlWrapper.Close();
            }

            return administratorCollection.ToArray();
        }

        /// <summary>
        /// Determines whether [the QuickLink database is exists].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [QuickLink database exists]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDatabaseExists
        {
            // Checks the same three paths as IsAllDatabaseFilesCreated and gives the same answer:
            // true only if every file exists.
            get
            {
                foreach (var databaseItem in QuickLinkDatabaseCollection)
                {
                    if (!File.Exists(databaseItem.Value))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the media folder.
        /// </summary>
        /// <param name="folderType">Type of the folder.</param>
        /// <returns>The path of library or content sync folder</returns>
        public string GetMediaFolder(FolderType folderType)
        {
            var connectionString = new ConfigurationConnection(GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLink));
            ILogService logService = new LogService();
            IApplicationSettingRepository aspRepository = new ApplicationSettingRepository(logService, connectionString);

            // Only the Library and ContentSync types are read from the application settings; any
            // other value returns an empty string without consulting the repository.
            switch (folderType)
            {
                case FolderType.Library:
                    return aspRepository.GetLibraryFolder();
                case FolderType.ContentSync:
                    return aspRepository.GetSyncFolder();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Saves the media folder.
        /// </summary>
        /// <param name="mediaFolder">The media folder.</param>
        /// <returns></returns>
        public bool SaveMediaFolder(MediaFolder mediaFolder)
        {
            if (mediaFolder == null)
            {
                throw new ArgumentNullException("mediaFolder");
            }

            // A null or empty FolderLocation is rejected with an exception before any repository
            // is built, whereas failures while saving are reported as false.
            if (string.IsNullOrEmpty(mediaFolder.FolderLocation))
            {
                throw new ArgumentException(QuickLink.Resources.QLC.ErrorMustSetFolderLocation, "mediaFolder");
            }

            var connectionString = new ConfigurationConnection(GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLink));
            ILogService logService = new LogService();
            IApplicationSettingRepository aspRepository = new ApplicationSettingRepository(logService, connectionString);

            // Repository exceptions are swallowed and reported as false, the same result as an
            // unrecognised folder type, so callers cannot tell the two apart.
            try
            {
                switch (mediaFolder.FolderType)
                {
                    case FolderType.Library:
                        return aspRepository.SaveLibraryFolder(mediaFolder);
                    case FolderType.ContentSync:
                        return aspRepository.SaveSyncFolder(mediaFolder);
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the administrator group.
        /// </summary>
        /// <param name="groupRepository">The group repository.</param>
        /// <returns></returns>
        private Group GetAdministratorGroup(GroupRepository groupRepository)
        {
            // Takes the first group whose permission level is Administrator; a null or empty
            // result gives null, which each caller in this class checks for before using the
            // group.
            var groupCollection = groupRepository.GetGroupByPermissionLevel(PermissionLevel.Administrator);

            if (groupCollection != null && groupCollection.Count() > 0)
            {
                return groupCollection.First();
            }

            return null;
        }

        /// <summary>
        /// Updates the connection string in web.config.
        /// </summary>
        /// <returns></returns>
        public bool UpdateWebConfigConnectionString()
        {
            // The install folder is again concatenated directly, so Web.config is read from and
            // written back to that folder.
            var webConfigFilePath = RegistryManager.QuickLinkInstallFolder + @"Web.config";
            var xmlWebConfigDocument = new XmlDocument();
            xmlWebConfigDocument.Load(webConfigFilePath);

            var connectionRootNodeCollection = xmlWebConfigDocument.SelectNodes(@"/configuration/connectionStrings/add");
            XmlAttribute nameAttribute;

            // Only add entries named QuickLinkConnection, QuickLinkAuditLogConnection and
            // QuickLinkNotificationsConnection are rewritten; others are left as they are. The
            // file is saved even when none match, and an exception before Save, such as a matching
            // entry without a connectionString attribute, leaves the file on disk unchanged.
            foreach (XmlNode connectionRootNode in connectionRootNodeCollection)
            {
                nameAttribute = connectionRootNode.Attributes["name"];

                switch (nameAttribute.Value)
                {
                    case "QuickLinkConnection" :
                        ApplyConnectionString(connectionRootNode.Attributes["connectionString"], QuickLinkDatabase.QuickLink);
                        break;
                    case "QuickLinkAuditLogConnection":
                        ApplyConnectionString(connectionRootNode.Attributes["connectionString"], QuickLinkDatabase.QuickLinkAuditLog);
                        break;
                    case "QuickLinkNotificationsConnection":
                        ApplyConnectionString(connectionRootNode.Attributes["connectionString"], QuickLinkDatabase.QuickLinkNotification);
                        break;
                }
            }

            xmlWebConfigDocument.Save(webConfigFilePath);

            return true;
        }

        /// <summary>
        /// Applies the connection string.
        /// </summary>
        /// <param name="connectionStringAttribute">The connection string attribute.</param>
        /// <param name="database">The database.</param>
        private void ApplyConnectionString(XmlAttribute connectionStringAttribute, QuickLinkDatabase database)
        {
            if (connectionStringAttribute == null)
            {
                throw new ArgumentNullException("connectionStringAttribute");
            }

            // Only the file name is kept, since |DataDirectory| supplies the folder; for
            // QuickLinkAuditLog the attribute becomes Data
            // Source=|DataDirectory|\QuickLinkAuditLog.sdf;Max Database Size = 128;.
            var localDataBaseFileName = Path.GetFileName(QuickLinkDatabaseCollection[database]);

            connectionStringAttribute.Value = string.Format(CultureInfo.InvariantCulture, CONNECTION_STRING, localDataBaseFileName);
        }

        /// <summary>
        /// Generates the new password.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        private string GenerateNewPassword(int size)
        {
            // Each output character comes from one cryptographic random byte taken modulo the
            // 61-character alphabet: a byte of 200 gives 200 % 61 = 17, which selects 'R', and a
            // byte of 70 gives 9, which selects 'J'. A size of zero returns an empty string.
            string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYabcdefghijklmnopqrstuvwyxz1234567890";
            char[] chArray = new char[size];
            byte[] data = new byte[size];

            using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
            {
                provider.GetBytes(data);
            }

            for (int count = 0; count < chArray.Length; count++)
            {
                int index = data[count] % chars.Length;

                chArray[count] = chars[index];
            }

            return new string(chArray);
        }
        
        /// <summary>
        /// Gets the local database connection string.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        private string GetLocalDatabaseConnectionString(QuickLinkDatabase database)
        {
            // Produces a path-based string for opening the file directly, outside |DataDirectory|
            // resolution. Removing |DataDirectory|\ leaves Data Source={0};Max Database Size =
            // 128;, so for QuickLink the result is Data Source= followed by the install folder
            // path and App_Data\QuickLink.sdf.
            string localDataBaseFileName = QuickLinkDatabaseCollection[database];
            
            return string.Format(CultureInfo.InvariantCulture, 
                                    CONNECTION_STRING.Replace(@"|DataDirectory|\", string.Empty),
                                    localDataBaseFileName);
        }
        
        /// <summary>
        /// Creates the quick link database.
        /// </summary>
        /// <returns></returns>
        private bool CreateQuickLinkDatabase()
        {
            try
            {
                ///Prepare connection string.
                string connectionString = GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLink);

                // An existing file raises DatabaseAlreadyExistsException instead of being reused
                // or overwritten; the surrounding try/catch rethrows everything unchanged.
                if (!File.Exists(QuickLinkDatabaseCollection[QuickLinkDatabase.QuickLink]))
                {
                    ///Create the database.
                    using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                    {
                        // CreateDatabase makes an empty file at the Data Source path; the scripts
                        // below then build its contents.
                        engine.CreateDatabase();
                    }

                    // The schema script runs first, then seed data. Permission levels are inserted
                    // before the three group scripts, and GetAdministratorGroup later finds the
                    // administrator group by that permission level. If any script throws, the file
                    // already exists, and a later CreateDatabase call stops at the existence
                    // check.
                    RunSqlFileFromResource(connectionString, "QuickLinkDatabase");
                    RunSqlFileFromResource(connectionString, "QuickLinkPermissionLevelsData");
                    RunSqlFileFromResource(connectionString, "QuickLinkGroupsAdmin");
                    RunSqlFileFromResource(connectionString, "QuickLinkGroupsEditor");
                    RunSqlFileFromResource(connectionString, "QuickLinkGroupsContributor");
                    RunSqlFileFromResource(connectionString, "ApplicationSettingData");    
                }
                else
                {
                    throw new DatabaseAlreadyExistsException(String.Format(CultureInfo.InvariantCulture, QuickLink.Resources.QLC.DatabaseAlreadyExistsException, "QuickLink"));
                }

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the QuickLink audit log database.
        /// </summary>
        /// <returns></returns>
        private bool CreateQuickLinkAuditLogDatabase()
        {
            try
            {
                ///Prepare connection string.
                string connectionString = GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLinkAuditLog);
                
                // Same pattern as the main database, with a single script supplying the audit log
                // contents.
                if (!File.Exists(QuickLinkDatabaseCollection[QuickLinkDatabase.QuickLinkAuditLog]))
                {
                    ///Create the database.
                    using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                    {
                        engine.CreateDatabase();
                    }

                    RunSqlFileFromResource(connectionString, "QuickLinkAuditLogDatabase");
                }
                else
                {
                    throw new DatabaseAlreadyExistsException(String.Format(CultureInfo.InvariantCulture, QuickLink.Resources.QLC.DatabaseAlreadyExistsException, "QuickLinkAuditLog"));
                }
                
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the quick link notification database.
        /// </summary>
        /// <returns></returns>
        private bool CreateQuickLinkNotificationDatabase()
        {
            try
            {
                ///Prepare connection string.
                string connectionString = GetLocalDatabaseConnectionString(QuickLinkDatabase.QuickLinkNotification);

                // Same pattern again; the resource is QuickLinkNotificationsDatabase and the
                // exception names QuickLinkNotifications, while the dictionary key is
                // QuickLinkNotification.
                if (!File.Exists(QuickLinkDatabaseCollection[QuickLinkDatabase.QuickLinkNotification]))
                {
                    ///Create the database.
                    using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                    {
                        engine.CreateDatabase();
                    }

                    RunSqlFileFromResource(connectionString, "QuickLinkNotificationsDatabase");
                }
                else
                {
                    throw new DatabaseAlreadyExistsException(String.Format(CultureInfo.InvariantCulture, QuickLink.Resources.QLC.DatabaseAlreadyExistsException, "QuickLinkNotifications"));
                }

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the SQL file from resource.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="sqlResourceName">Name of the SQL resource.</param>
        private void RunSqlFileFromResource(string connectionString,  string sqlResourceName)
        {
            try
            {
                string sqlCommandText;
                Assembly ass = Assembly.GetExecutingAssembly();

                // Scripts are embedded resources of this assembly named
                // Daltemex.QuickLink.Configuration.Resources.Scripts.<name>.sql; if no such
                // resource exists, GetManifestResourceStream returns null and the StreamReader
                // constructor throws ArgumentNullException.
                using (var ms = ass.GetManifestResourceStream(string.Format(CultureInfo.InvariantCulture, "Daltemex.QuickLink.Configuration.Resources.Scripts.{0}.sql", sqlResourceName)))
                using (StreamReader reader = new StreamReader(ms))
                {
                    sqlCommandText = reader.ReadToEnd();
                }

                // The text is split at every occurrence of the exact, case-sensitive text GO,
                // wherever it appears, and empty pieces are dropped; the scripts therefore must
                // contain uppercase GO only as their separator.
                var commandCollection = sqlCommandText.Split(new string[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                
                ExecuteDatabaseCommand(connectionString, commandCollection);
            }
            catch
            {
                throw;
            }
        }        

        /// <summary>
        /// Executes the database command.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="commandCollection">The command collection.</param>
        private void ExecuteDatabaseCommand(string connectionString, string[] commandCollection)
        {
            try
            {
                ///Run sql server ce database queries from string array.
                ///Skip entries that hold nothing but line ends.
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    // One open connection and one command object are reused for every piece, in
                    // array order. No transaction is used, so a failing statement stops the run
                    // with the earlier statements already applied.
                    using (SqlCeCommand command = new SqlCeCommand())
                    {
                        command.Connection = connection;
                        connection.Open();

                        foreach (string commandItem in commandCollection)
                        {
                            // Only CRLF pairs are removed for this test, so a piece holding spaces
                            // or bare LF characters is still sent to the engine.
                            if (!string.IsNullOrEmpty(commandItem.Replace("\r\n", "")))
                            {
                                command.CommandText = commandItem;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
