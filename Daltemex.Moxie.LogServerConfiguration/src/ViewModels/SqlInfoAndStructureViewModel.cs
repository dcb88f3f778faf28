/*
 * Drives the wizard step that names the SQL Server host, port, database name prefix and the
 * create-and-manage account, and checks that this account can create or use the four log
 * databases. Every input setter mirrors its value into the shared
 * ConfigOptions.ConfigurationOptions and calls InvalidateVerificationOptions, so any edit blocks
 * Next until verification is run again. VerifyDatabaseAccessCommand queues
 * ExecuteVerifyConfiguration's work on the captured dispatcher, which checks the server version,
 * then SQL Agent or the Express edition, then each database in turn. The outcome lands in
 * LastDbAccessMessage, LastDbAccessResponse and CanMoveToNextAction, and IsNextButtonAllowed
 * combines CanMoveToNextAction with the entered fields.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Daltemex.Controls.Commands;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;
using Daltemex.Moxie.ContentLogging.Configuration.Utilities;

using Daltemex.Moxie.LogServer.Database.Management.Security;


namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
	public class SqlInfoAndStructureViewModel : ViewModelBase
	{
		#region fields

		/// <summary>
		/// Status of the most recent verification; the ctor seeds it with a non-success value
		/// before any run.
		/// </summary>
		DatabaseAccessVerifierResponse _LastDbAccessResponse;
		string _LastDbAccessMessage;

		/// <summary>
		/// Bound enable state of the verify buttons; also decides CanVerifyAccess when the command
		/// parameter is not null.
		/// </summary>
		bool _PerformVerificationButtonsIsEnabled;

		DelegateCommand<object> _VerifyDatabaseAccessCommand;

		/// <summary>
		/// Dispatcher of the thread that constructed this view model; ExecuteVerifyConfiguration
		/// posts its work here, so verification runs on that same thread.
		/// </summary>
		readonly Dispatcher _UIDispatcher = Dispatcher.CurrentDispatcher;
		ConfigOptions _ConfigOptions = ConfigOptions.ConfigurationOptions;

		string _DatabaseServerName;
		int _DatabasePortNumber;
		string _DatabaseNamePrefix;

		bool _UseWindowsAuthentication;
		bool _UseSqlServerAuthentication;
		string _UserName = "";

		/// <summary>
		/// Set by the last verification: true only when every database reported that creation is
		/// needed or that all is good.
		/// </summary>
		bool _CanMoveToNextAction;

		bool _ShouldSqlAgentWarningMessageShow;
		bool _ShouldSqlExpressWarningMessageShow;
		#endregion

		#region ctors

		/// <summary>
		/// Setting each input through its property calls InvalidateVerificationOptions, which
		/// enables the verify buttons; the last line disables them again, so verification stays
		/// unavailable until an input changes.
		/// </summary>
		public SqlInfoAndStructureViewModel()
		{
			DatabaseNamePrefix = _ConfigOptions.DatabaseNamePrefix;
			DatabasePortNumber = _ConfigOptions.DatabasePortNumber;
			DatabaseServerName = _ConfigOptions.DatabaseServerName;

			UseWindowsAuthentication = _ConfigOptions.UseWindowsAuthenticationForCreateAndManage;
			UseSqlServerAuthentication = !_ConfigOptions.UseWindowsAuthenticationForCreateAndManage;
			UserName = _ConfigOptions.SqlServerUserNameForCreateAndManage;

			// A null parameter always lets the command run; otherwise it follows
			// PerformVerificationButtonsIsEnabled.
			_VerifyDatabaseAccessCommand = new DelegateCommand<object>(
				(d) => ExecuteVerifyConfiguration(d), (d) => CanVerifyAccess(d));

			LastDbAccessResponse = DatabaseAccessVerifierResponse.DatabaseNamePrefix_Has_Extra_Underscore;
			PerformVerificationButtonsIsEnabled = false;
		}

		#endregion

		#region props

		public ICommand VerifyDatabaseAccessCommand
		{
			get
			{
				return _VerifyDatabaseAccessCommand;
			}
		}

		public string DatabaseServerName
		{
			get
			{
				return _DatabaseServerName;
			}
			set
			{
				_DatabaseServerName = _ConfigOptions.DatabaseServerName = value;
				NotifyPropertyChanged("DatabaseServerName");
				InvalidateVerificationOptions();
			}
		}

		public int DatabasePortNumber
		{
			get
			{
				return _DatabasePortNumber;
			}
			set
			{
				_DatabasePortNumber = _ConfigOptions.DatabasePortNumber = value;
				NotifyPropertyChanged("DatabasePortNumber");
				InvalidateVerificationOptions();
			}
		}

		public string DatabaseNamePrefix
		{
			get
			{
				return _DatabaseNamePrefix;
			}
			set
			{
				// The chained assignment stores the same value in the configuration, the parameter
				// and the field.
				_DatabaseNamePrefix = value = _ConfigOptions.DatabaseNamePrefix = value;
				NotifyPropertyChanged("DatabaseNamePrefix");
				InvalidateVerificationOptions();
			}
		}

		public bool UseWindowsAuthentication
		{
			get
			{
				return _UseWindowsAuthentication;
			}
			set
			{
				_UseWindowsAuthentication = _ConfigOptions.UseWindowsAuthenticationForCreateAndManage = value;
				_UseSqlServerAuthentication = !value;
				NotifyPropertyChanged("UseWindowsAuthentication");
				InvalidateVerificationOptions();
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
				_UseWindowsAuthentication = _ConfigOptions.UseWindowsAuthenticationForCreateAndManage = !value;
				NotifyPropertyChanged("UseSqlServerAuthentication");
				InvalidateVerificationOptions();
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
				_ConfigOptions.SqlServerUserNameForCreateAndManage = value;
				NotifyPropertyChanged("UserName");
				InvalidateVerificationOptions();
			}
		}

		public DatabaseAccessVerifierResponse LastDbAccessResponse
		{
			get
			{
				return _LastDbAccessResponse;
			}
			set
			{
				_LastDbAccessResponse = value;
				// Raised with an empty name instead of this property's name; by the
				// INotifyPropertyChanged convention that tells bindings every property may have
				// changed.
				NotifyPropertyChanged(string.Empty);
			}
		}

		public string LastDbAccessMessage
		{
			get
			{
				return _LastDbAccessMessage;
			}
			set
			{
				_LastDbAccessMessage = value;
				NotifyPropertyChanged(string.Empty);
			}
		}

		public bool PerformVerificationButtonsIsEnabled
		{
			get
			{
				return _PerformVerificationButtonsIsEnabled;
			}
			set
			{
				_PerformVerificationButtonsIsEnabled = value;
				NotifyPropertyChanged("PerformVerificationButtonsIsEnabled");
			}
		}

		public bool CanMoveToNextAction
		{
			get
			{
				return _CanMoveToNextAction;
			}
			set
			{
				_CanMoveToNextAction = value;
				NotifyPropertyChanged("CanMoveToNextAction");
			}
		}

		public bool ShouldSqlAgentWarningMessageShow
		{
			get
			{
				return _ShouldSqlAgentWarningMessageShow;
			}
			set
			{
				_ShouldSqlAgentWarningMessageShow = value;
				// Also copied into the shared configuration's summary flag.
				ConfigOptions.ConfigurationOptions.ShowSqlAgentDetectionWarningInSummary = value;
				NotifyPropertyChanged("ShouldSqlAgentWarningMessageShow");
			}
		}

		public bool ShouldSqlExpressWarningMessageShow
		{
			get
			{
				return _ShouldSqlExpressWarningMessageShow;
			}
			set
			{
				_ShouldSqlExpressWarningMessageShow = value;
				ConfigOptions.ConfigurationOptions.ShowSqlExpressDetectionWarningInSummary = value;
				NotifyPropertyChanged("ShouldSqlExpressWarningMessageShow");
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// The port is not checked, and under SQL Server authentication neither is the password;
		/// verification must still have passed through CanMoveToNextAction.
		/// </summary>
		public override bool IsNextButtonAllowed()
		{
			// HostName is mandatory 
			// DatabaseNamePrefix is optional for Windows Authentication since we can use default
			// DatabaseNamePrefix is mandatory only for SQL Authentication
			bool serverNameIsOk = !string.IsNullOrEmpty(DatabaseServerName) && !string.IsNullOrWhiteSpace(DatabaseServerName);
			bool portNumberIsOk = true;
			bool dbNameIsOk = true;

			// Checks db details only when SQL Server authentication is used since userName needs to be provided. Not needed for windows authentication
			// When SQL Server authentication is used prefix cannot be set by the database management API to the default.
			if (_UseSqlServerAuthentication)
			{
				// Example: SQL Server authentication with a user name but a blank prefix gives
				// false, whatever the verification result.
				dbNameIsOk = !string.IsNullOrEmpty(UserName) && !string.IsNullOrWhiteSpace(_UserName)
					&& !string.IsNullOrEmpty(_DatabaseNamePrefix) && !string.IsNullOrWhiteSpace(_DatabaseNamePrefix);
			}
		
			return (serverNameIsOk && portNumberIsOk && dbNameIsOk && CanMoveToNextAction);
		}

		/// <summary>
		/// Called by every input setter: disables Next, re-enables the verify buttons and clears
		/// the last message.
		/// </summary>
		internal void InvalidateVerificationOptions()
		{
			CanMoveToNextAction = false;
			PerformVerificationButtonsIsEnabled = true;
			LastDbAccessMessage = string.Empty;
		}

		void ExecuteVerifyConfiguration(object d)
		{
			// Runs before the work is queued: clears the message, shows the wait cursor and
			// disables verify and Next until the queued work ends.
			EnsureUiUpdatesOnBeginWork();

			Action<object> a = (p) =>
			{
				// If the object provided is actually a PasswordBox , attempt to retrieve the password text from it
				// This is here to avoid having to pass down password related fields to this VM
				string password = null;

				// Any other parameter, including null, leaves the password null.
				if (p is PasswordBox)
				{
					password = (p as PasswordBox).Password;
				}

				try
				{
					VerifyConfigurationlForLogDatabases(DatabaseServerName, DatabasePortNumber, UserName, password);
				}
				catch (Exception ex)
				{
					// In this case we handled the exception by logging it. No need to rethrow or handle it. OOM must be rethrown.
					if (ex is OutOfMemoryException)
					{
						throw;
					}

					LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Error, 0, "ExecuteVerifyConfiguration {0}  {1}", ex.Message, ex.StackTrace);
				}

				// Reached after success or after any logged exception, restoring the cursor and
				// the verify buttons.
				EnsureUiUpdatesOnEndWork();
			};

			// Background priority queues the work behind pending input and rendering, so the wait
			// cursor and disabled buttons can appear before the checks run; d becomes the lambda's
			// parameter.
			_UIDispatcher.BeginInvoke(a, DispatcherPriority.Background, d);
		}

		bool CanVerifyAccess(object obj)
		{
			return (obj == null || PerformVerificationButtonsIsEnabled);
		}

		/// <summary>
		/// portNumber receives the int DatabasePortNumber, widened to double?.
		/// </summary>
		void VerifyConfigurationlForLogDatabases(string serverName, double? portNumber, string userName, string password)
		{
			string sqlServerVersion = null;
			int sqlEngineEdition = -1;
			string[] dbs = { _ConfigOptions.StatusDatabaseName, _ConfigOptions.Stage1DatabaseName, _ConfigOptions.Stage2DatabaseName, _ConfigOptions.LogDatabaseName };
			string moreInfo = null;
			StringBuilder sb = new StringBuilder();
			DatabaseAccessVerifierResponse lastOperationStatus = DatabaseAccessVerifierResponse.SqlServerVersionNotSupported;
			// Set by any database whose response is not one of the two success cases, and by any
			// exception; decides CanMoveToNextAction at the end.
			bool mustStopForwards = false;

			try
			{
				// Turn off UI Next button until all verification is done successfully
				CanMoveToNextAction = false;

				// The version check connects using the first name in dbs, the status database.
				LogServerDatabaseConfiguration dbDetails = LogServerConfigUtils.GetDbConfiguration(serverName, portNumber, dbs[0], UseSqlServerAuthentication, userName, password);
				// An unsupported version returns from inside the try, so the final three
				// assignments are skipped and the message set here stays.
				if (!SqlServerVersionIsSupported(dbDetails, out sqlServerVersion, out sqlEngineEdition))
				{
					LastDbAccessMessage = AddDateTimeStampPrefix(Resources.SqlServerVersionIsNotSupported);
					LastDbAccessResponse = DatabaseAccessVerifierResponse.SqlServerVersionNotSupported;
					CanMoveToNextAction = false;
					return;
				}

				// Engine edition 4 is SQL Server Express
				if (sqlEngineEdition != 4)
				{
					ShouldSqlExpressWarningMessageShow = false;
					string sqlAgentCheckerMessage = null;
					bool sqlAgentConfirmation = DbConfigVerifierWorker.VerifySqlAgentConfiguration(dbDetails, out sqlAgentCheckerMessage);
					// The SQL Agent result is appended whether or not SQL Agent is confirmed.
					AddDateTimeStampPrefix(sb, "", sqlAgentCheckerMessage);
					// A missing SQL Agent sets the warning and an early message but not
					// mustStopForwards, so on its own it doesn't block Next; the full text
					// replaces the message at the end.
					if (!sqlAgentConfirmation)
					{
						LastDbAccessMessage = sb.ToString();
						ShouldSqlAgentWarningMessageShow = true;
						LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Error, 0, " VerifyConfigurationlForLogDatabases svrName:{0} SqlAgent found: {1}", serverName, sqlAgentConfirmation);
					}
					else
					{
						ShouldSqlAgentWarningMessageShow = false;
					}
				}
				else
				{
					// Express skips the SQL Agent check and leaves
					// ShouldSqlAgentWarningMessageShow as it was.
					ShouldSqlExpressWarningMessageShow = true;
				}

				// Every database is checked even after one fails, so the message covers all four,
				// and a single failure is enough to block Next.
				foreach (var name in dbs)
				{
					LogServerDatabaseConfiguration dbConfig = LogServerConfigUtils.GetDbConfiguration(serverName, portNumber, name, UseSqlServerAuthentication, userName, password);
					lastOperationStatus = DbConfigVerifierWorker.VerifyAdminConfiguration(dbConfig, out moreInfo);

					// Only these two responses count as success; each saves the password, null
					// when no PasswordBox was passed, into the shared configuration.
					if(lastOperationStatus == DatabaseAccessVerifierResponse.Does_not_exist_SQL_Server_DatabaseCreationNeeded || lastOperationStatus == DatabaseAccessVerifierResponse.Exists_SQL_Server_DatabaseCreationNeeded_But_All_Good)
					{
						// If the verification resolves to database creation, we use the provided configuration settings. No need to test these database
						// The database which does not exist will be create new, using the new settings from tool
						// This also means that future tests will be done using the updated settings
						ConfigOptions.ConfigurationOptions.SqlServerPasswordForCreateAndManage = password;
					}
					else
					{
						mustStopForwards = true;
					}

					EnsureResultsAreProcessed(sb, lastOperationStatus, name, moreInfo);
				}
			}
			catch (Exception ex)
			{
				// In this case we handled the exception by logging it. No need to rethrow or handle it. OOM must be rethrown.
				if (ex is OutOfMemoryException)
				{
					throw;
				}

				LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Error, 0, " VerifyConfigurationlForLogDatabases {0}  {1}", ex.Message, ex.StackTrace);
				// Other exceptions end as General_Error, add an unspecified-error line and block
				// Next.
				lastOperationStatus = DatabaseAccessVerifierResponse.General_Error;

				AddDateTimeStampPrefix(sb, "", Resources.LastDbAccessMessageDbUnspecifiedError);
				mustStopForwards = true;
			}

			// Reached on normal completion and after a caught exception; the early version return
			// skips it.
			LastDbAccessMessage = sb.ToString();
			LastDbAccessResponse = lastOperationStatus;
			CanMoveToNextAction = !mustStopForwards;
		}

		/// <summary>
		/// Wraps the version probe in begin and end trace entries; sqlEngineEdition comes from the
		/// probe and is read by the caller.
		/// </summary>
		bool SqlServerVersionIsSupported(ILogServerDatabaseConfiguration configDb, out string sqlServerVersion, out int sqlEngineEdition)
		{
			bool isSupported = false;
			LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Information, 0, "SqlServerVersion check begins");
			isSupported = DbConfigVerifierWorker.IsSqlServerSupported(configDb, out sqlServerVersion, out sqlEngineEdition);
			LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Information, 0, "SqlServerVersion isSupported={0}", isSupported);
			return isSupported;
		}

		/// <summary>
		/// Appends exactly one line per database: the two creation-needed responses share one
		/// message, the two permission responses insert moreInfo into their resource text, and any
		/// unlisted response gets the unspecified-error text.
		/// </summary>
		void EnsureResultsAreProcessed(StringBuilder sb, DatabaseAccessVerifierResponse response, string databaseName, string moreInfo)
		{
			switch (response)
			{
				case DatabaseAccessVerifierResponse.Does_not_exist_SQL_Server_DatabaseCreationNeeded:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessMessageDbCreationNeededGoodToGo);
					break;

				case DatabaseAccessVerifierResponse.Exists_SQL_Server_DatabaseCreationNeeded_But_All_Good:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessMessageDbCreationNeededGoodToGo);
					break;

				case DatabaseAccessVerifierResponse.NotReachable_RemoteServer_Or_Instance:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessErrorCouldNotConnectToServer);
					break;

				case DatabaseAccessVerifierResponse.CannotConnect_ToExistingDatabase:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessErrorErrorVerifyingDbExistence);
					break;

				case DatabaseAccessVerifierResponse.no_CreationCapability_Missing:
					AddDateTimeStampPrefix(sb, databaseName, string.Format(CultureInfo.InvariantCulture, Resources.LastDbAccessErrorLacksDbCreationPermissions, moreInfo));
					break;

				case DatabaseAccessVerifierResponse.General_ErrorSupportServerPermissions:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessErrorErrorAscertainingServerPermissions);
					break;

				case DatabaseAccessVerifierResponse.no_UpdateCreate_Permissions_Missing:
					AddDateTimeStampPrefix(sb, databaseName, string.Format(CultureInfo.InvariantCulture, Resources.LastDbAccessErrorLacksDbUpdatePermissions, moreInfo));
					break;

				case DatabaseAccessVerifierResponse.General_Error:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessErrorErrorAscertainingDbPermissions);
					break;

				default:
					AddDateTimeStampPrefix(sb, databaseName, Resources.LastDbAccessMessageDbUnspecifiedError);
					break;
			}
		}

		/// <summary>
		/// Each call adds one line ending in a newline, e.g. 09:14:02, the database name and the
		/// message separated by spaces; lines accumulate in the caller's builder.
		/// </summary>
		static void AddDateTimeStampPrefix(StringBuilder sb, string databaseName, string message)
		{
			var now = DateTime.Now;

			sb.AppendFormat(CultureInfo.InvariantCulture, "{0:HH:mm:ss} {1} {2}", now, databaseName, message).AppendLine();
		}

		/// <summary>
		/// Single-line variant without a database name, used for the unsupported-version message.
		/// </summary>
		static string AddDateTimeStampPrefix(string message)
		{
			var now = DateTime.Now;

			return String.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss} {1}", now, message);
		}

		/// <summary>
		/// Mouse.OverrideCursor applies across the whole application until EnsureUiUpdatesOnEndWork
		/// sets it to the arrow.
		/// </summary>
		void EnsureUiUpdatesOnBeginWork()
		{
			LastDbAccessMessage = string.Empty;

			Mouse.OverrideCursor = Cursors.Wait;

			PerformVerificationButtonsIsEnabled = false;
			CanMoveToNextAction = false;
		}

		/// <summary>
		/// Leaves CanMoveToNextAction as the verification set it.
		/// </summary>
		void EnsureUiUpdatesOnEndWork()
		{
			Mouse.OverrideCursor = Cursors.Arrow;
			PerformVerificationButtonsIsEnabled = true;
		}

		#endregion
	}
}
