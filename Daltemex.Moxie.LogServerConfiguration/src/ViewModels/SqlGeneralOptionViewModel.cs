/*
 * Backs the wizard step that collects the SQL Server account used for general log operations, and
 * checks that this account can read and write each of the four log databases. Every property
 * setter writes its value straight into the shared ConfigOptions.ConfigurationOptions instance. It
 * then calls EnsureUiUpdatesOnAuthTypeChanges, which under Windows authentication clears the
 * status list and grants access, and otherwise clears it and revokes access until
 * CheckUserAccessRights runs again. CheckUserAccessRights fills VerificationStatus with
 * timestamped lines for each database, and IsNextButtonAllowed reads the resulting
 * _WeHaveAccessRights flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;
using Daltemex.Moxie.ContentLogging.Configuration.Utilities;
using Daltemex.Moxie.LogServer.Database.Management.Security;


namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
	public class SqlGeneralOptionViewModel : ViewModelBase
	{
		#region fields

		/// <summary>
		/// Result of the last verification: true under Windows authentication, otherwise true only
		/// after every database passed CheckUserAccessRights with no credential change since.
		/// </summary>
		bool _WeHaveAccessRights;
		/// <summary>
		/// Both authentication setters keep these two flags as exact opposites.
		/// </summary>
		bool _UseWindowsAuthentication;
		bool _UseSqlServerAuthentication;
		/// <summary>
		/// Holds ConfigOptions.ConfigurationOptions; every setter below writes its edit into it.
		/// </summary>
		ConfigOptions _ConfigOptions = ConfigOptions.ConfigurationOptions;
		string _UserName = "";
		string _Password = "";
		/// <summary>
		/// Status lines shown to the user; cleared by every credential or mode change and at the
		/// start of each verification run.
		/// </summary>
		ObservableCollection<string> _VerificationStatus = new ObservableCollection<string>();

		#endregion

		#region ctors

		/// <summary>
		/// UserName and Password are set while _UseWindowsAuthentication still has its default
		/// false, so their setters clear status and revoke access; the authentication setters that
		/// follow settle the final state.
		/// </summary>
		public SqlGeneralOptionViewModel()
		{
			UserName = _ConfigOptions.SqlServerUserNameForGenOperations;
			Password = _ConfigOptions.SqlServerPasswordForGenOperations;

			UseWindowsAuthentication = _ConfigOptions.UseWindowsAuthenticationForGenOperations;
			UseSqlServerAuthentication = !_ConfigOptions.UseWindowsAuthenticationForGenOperations;

			EnsureUiUpdatesOnAuthTypeChanges(true);
		}

		#endregion


		#region props

		public bool UseWindowsAuthentication
		{
			get
			{
				return _UseWindowsAuthentication;
			}
			set
			{
				_UseWindowsAuthentication = value;
				_UseSqlServerAuthentication = !value;
				_ConfigOptions.UseWindowsAuthenticationForGenOperations = _UseWindowsAuthentication;
				// Passing true drops the verification results when switching away from Windows
				// authentication, so the SQL Server credentials must be checked again.
				EnsureUiUpdatesOnAuthTypeChanges(true);
				NotifyPropertyChanged("UseWindowsAuthentication");
			}
		}

		public bool UseSqlServerAuthentication
		{
			get
			{
				return _UseSqlServerAuthentication;
			}
			set
			{
				_UseSqlServerAuthentication = value;
				_UseWindowsAuthentication = !value;
				_ConfigOptions.UseWindowsAuthenticationForGenOperations = _UseWindowsAuthentication;
				EnsureUiUpdatesOnAuthTypeChanges(true);
				NotifyPropertyChanged("UseSqlServerAuthentication");
			}
		}

		public string UserName
		{
			get
			{
				return _UserName;
			}
			set
			{
				_UserName = value;
				_ConfigOptions.SqlServerUserNameForGenOperations = value;
				EnsureUiUpdatesOnAuthTypeChanges(true);
				NotifyPropertyChanged("UserName");
			}
		}

		public string Password
		{
			get
			{
				return _Password;
			}
			set
			{
				_Password = value;
				_ConfigOptions.SqlServerPasswordForGenOperations = value;
				EnsureUiUpdatesOnAuthTypeChanges(true);
				NotifyPropertyChanged("Password");
			}
		}

		public ObservableCollection<string> VerificationStatus
		{
			get
			{
				return _VerificationStatus;
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Under SQL Server authentication both fields need at least one non-whitespace character
		/// and the last verification must have passed; for example a password of two spaces returns
		/// false.
		/// </summary>
		public override bool IsNextButtonAllowed()
		{
			// No need to check user and password in Windows Authentication, since there is no user/password in windows auth
			if (_UseWindowsAuthentication)
			{
				return true;
			}

			bool userNameIsOK = !string.IsNullOrEmpty(UserName) && !string.IsNullOrWhiteSpace(UserName);
			bool passwordIsOK = !string.IsNullOrEmpty(_Password) && !string.IsNullOrWhiteSpace(_Password);

			return userNameIsOK && passwordIsOK && _WeHaveAccessRights;
		}

		public void CheckUserAccessRights()
		{
			VerifyReaderWriterAccessForAllLogDatabases();
		}

		void VerifyReaderWriterAccessForAllLogDatabases()
		{
			string[] missingPerms = null;
			// All four databases are checked in this order, each with the same server, port and
			// general-operations credentials.
			string[] dbs = { _ConfigOptions.StatusDatabaseName, _ConfigOptions.Stage1DatabaseName, _ConfigOptions.Stage2DatabaseName, _ConfigOptions.LogDatabaseName };
			double dbPort;
			LogServerDatabaseConfiguration dbConfig;
			DatabaseAccessVerifierResponse triageResponse = DatabaseAccessVerifierResponse.General_Error;
			bool verificationStatusForAllDatabases;
			bool allDatabasesVerified = true;

			VerificationStatus.Clear();

			// _WeHaveAccessRights ends up true only when every database in the list verifies.
			foreach (var dbName in dbs)
			{
				// Read on each pass and widened to double for GetDbConfiguration.
				dbPort = _ConfigOptions.DatabasePortNumber;
				// The fourth argument is fixed at true, in the position where
				// SqlInfoAndStructureViewModel passes its UseSqlServerAuthentication flag.
				dbConfig = LogServerConfigUtils.GetDbConfiguration(_ConfigOptions.DatabaseServerName, dbPort, dbName, true, _ConfigOptions.SqlServerUserNameForGenOperations, _ConfigOptions.SqlServerPasswordForGenOperations);
				verificationStatusForAllDatabases = DatabaseAccessVerifier.VerifyWriterReaderDatabaseAccess(dbConfig, out missingPerms, out triageResponse);
				// A database passes only when the verifier succeeds and reports no missing
				// permissions; a success that still lists permissions falls through to the failure
				// path.
				if (verificationStatusForAllDatabases)
				{
					if(missingPerms == null || missingPerms.Count() == 0)
					{
						VerificationStatus.Add(AddDateTimeStampPrefix(dbName, Resources.SQLGeneralAccountprivilegesverified));
						_WeHaveAccessRights = true;
						continue;
					}
				}

				DisplayVerificationFailedInfo(missingPerms, triageResponse, dbName);

				_WeHaveAccessRights = false;
				allDatabasesVerified = false;
			}

			_WeHaveAccessRights = allDatabasesVerified;

		}

		/// <summary>
		/// Adds at most one line, chosen by reason; an unreachable server is reported without a
		/// database name, and reasons not tested here add nothing.
		/// </summary>
		void DisplayVerificationFailedInfo(string[] results, DatabaseAccessVerifierResponse reason, string dbName)
		{
			string oneString = GetOneStringFromMissingPermission(results);

			if (reason == DatabaseAccessVerifierResponse.NotReachable_RemoteServer_Or_Instance)
			{
				VerificationStatus.Add(AddDateTimeStampPrefix("", Resources.LastDbAccessErrorCouldNotConnectToServer));
			}

			if (reason == DatabaseAccessVerifierResponse.no_UpdateCreate_Permissions_Missing)
			{
				VerificationStatus.Add(AddDateTimeStampPrefix(dbName, string.Format(CultureInfo.InvariantCulture, Resources.LastDbAccessErrorLacksDbUpdatePermissions, oneString)));
			}

			if (reason == DatabaseAccessVerifierResponse.CannotConnect_ToExistingDatabase)
			{
				VerificationStatus.Add(AddDateTimeStampPrefix(dbName, Resources.LastDbAccessErrorErrorVerifyingDbExistence));
			}

			if (reason == DatabaseAccessVerifierResponse.General_Error)
			{
				VerificationStatus.Add(AddDateTimeStampPrefix(dbName, Resources.LastDbAccessErrorErrorAscertainingDbPermissions));
			}
		}

		/// <summary>
		/// Puts a space after each name, e.g. {"A","B"} gives "A B "; null or empty input gives an
		/// empty string.
		/// </summary>
		static string GetOneStringFromMissingPermission(string[] missingPerms)
		{
			var sb = new StringBuilder();

			if (missingPerms != null && missingPerms.Count() > 0)
			{
				foreach (var item in missingPerms)
				{
					sb.Append(item).Append(" ");
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Every caller passes true, so under SQL Server authentication any edit discards earlier
		/// results; with false the SQL Server branch would keep them.
		/// </summary>
		void EnsureUiUpdatesOnAuthTypeChanges(bool needNewVerification)
		{
			if (_UseWindowsAuthentication)
			{
				VerificationStatus.Clear();
				_WeHaveAccessRights = true;
			}
			else if (needNewVerification)
			{
				VerificationStatus.Clear();
				_WeHaveAccessRights = false;
			}
		}

		/// <summary>
		/// Formats 24-hour local time, database name and message separated by spaces; an empty name
		/// leaves two spaces between time and message.
		/// </summary>
		static string AddDateTimeStampPrefix(string databaseName, string message)
		{
			string dbAccessMessage = message;

			dbAccessMessage = String.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss} {1} {2}", DateTime.Now, databaseName, message);

			return dbAccessMessage;
		}

		#endregion
	}
}
