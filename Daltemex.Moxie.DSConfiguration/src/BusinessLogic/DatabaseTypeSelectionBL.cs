/*
 * Drives the database setup page. It loads the stored data source, server, port and database name
 * into a DatabaseConfigOptionsViewModel, lets the user create or update a SQL Server database
 * through a command, and saves the settings back. The page is valid when the source is the local
 * embedded database. Otherwise it is valid only when both names are set, they match the values
 * last loaded or last used successfully, and that create/update, or a complete stored SQL Server
 * setup, succeeded. Each property change recomputes the changed flag and re-raises
 * CanExecuteChanged on the Next and create/update commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Resources;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
    /// <summary>
    /// Business logic for selecting database type, configuring it and providing test option.
    /// </summary>
    sealed class DatabaseTypeSelectionBL : ConfigurationBusinessLogic
    {
        #region Private attributes

        /// <summary>
        /// Original server, port and name are captured at first Initialize and after each successful
        /// create/update to detect edits that need a new create/update.
        /// </summary>
        private readonly DatabaseConfigOptionsViewModel _dbViewModel;
        /// <summary>
        /// Set to true on load when a stored SQL Server setup has both names, and set by each
        /// create/update attempt to its result. IsCurrentDataSourceValid returns it for sources
        /// that are not embedded.
        /// </summary>
        private bool _DbCreationSucceeded = false;
        /// <summary>
        /// Parsed from PreviouslySetup in ReadData; it stays false when that value is missing or
        /// unparsable.
        /// </summary>
        private bool _DbPreviouslySetupLabel = false;
        /// <summary>
        /// Recomputed by CheckForChanges on every view model property change once Initialize has
        /// subscribed.
        /// </summary>
        private bool _sqlServerDetailsHaveChanged = false;
        private string _originalDatabaseServerName = null;
        private int _originalDatabaseServerPort = 0;
        private string _originalDatabaseName = null;

        /// <summary>
        /// Initialize and SaveStateToRepository reach ReadData and SaveData through these
        /// delegates, which the constructor assigns.
        /// </summary>
        private Action _ReadDataFromStorageAction = null;
        private Action<DatabaseConfigOptionsViewModel> _SaveDataInStorageAction = null;

        private bool _isInitialized = false;
        private IUxNotifications _uIHelper = null;

        #endregion


        #region Public methods

        public override DSConfigurationViewModel ViewModel
        {
            get
            {
                return _dbViewModel;
            }
        }

        internal IUxNotifications UIHelper
        {
            get
            {
                return _uIHelper;
            }
        }

        public DatabaseTypeSelectionBL(ICommand helpCommand, IUxNotifications uIHelper)
            : this(helpCommand)
        {
            // The private constructor has already built the view model and its command before this
            // check can throw.
            if (uIHelper == null)
            {
                throw new ArgumentNullException("uIHelper");
            }

            _uIHelper = uIHelper;
        }

        #endregion

        #region Internal and private methods

        private DatabaseTypeSelectionBL(ICommand helpCommand)
        {
            List<string>  enterpriseDatabaseTypes = EnterpriseShared.GetAll();

            // IsSqlServer and IsFirstTimeSetup are handed to the view model as methods of this
            // object.
            _dbViewModel = new DatabaseConfigOptionsViewModel(enterpriseDatabaseTypes, IsSqlServer, IsFirstTimeSetup);
            _dbViewModel.HelpCommand = helpCommand;
            // CanExecute follows IsSqlServerDatabaseUsed, so the create/update command is enabled
            // only while the view model reports SQL Server.
            _dbViewModel.CreateUpdateDatabaseCommand = new DelegateCommand<object>
                                            (
                                            s => { CreateUpdateDatabase(); },
                                            s => { return CanCreateUpdateDatabase(); }
                                            );

            _dbViewModel.DatabaseCreateUpdateStatus = DatabaseOptions.ResourceManager.GetString("DatabaseOptions_Txt_SqlCreateUpdateDb");

            _dbViewModel.PreviousButtonVisibility = System.Windows.Visibility.Collapsed;
            _dbViewModel.FinishButtonVisibility = System.Windows.Visibility.Collapsed;
            _dbViewModel.PageTitle = DatabaseOptions.DatabaseSetupPageTitle;

            _ReadDataFromStorageAction = ReadData;
            _SaveDataInStorageAction = SaveData;
        }


        public override void Initialize()
        {
            if (_isInitialized == false)
            {
                // The read happens before the originals are captured, so they hold the stored
                // values with ReadData's defaults filled in.
                this._ReadDataFromStorageAction();

                _originalDatabaseName = _dbViewModel.DatabaseName;
                _originalDatabaseServerName = _dbViewModel.DatabaseServerName;
                _originalDatabaseServerPort = _dbViewModel.DatabaseServerPort;

                // A stored SQL Server setup with both a server and a database name is treated as
                // already created, so Next is allowed without running create/update again.
                if (IsSqlServer(_dbViewModel.DatabaseType) &&
                    string.IsNullOrEmpty(_dbViewModel.DatabaseServerName) == false &&
                    string.IsNullOrEmpty(_dbViewModel.DatabaseName) == false
                    )
                {
                    _DbCreationSucceeded = true;
                }
                else
                {
                    _DbCreationSucceeded = false;
                }

                // Subscribing after the read and the capture keeps ReadData's property sets from
                // reaching CheckForChanges while the originals are still null.
                _dbViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_dbViewModel_PropertyChanged);
                _isInitialized = true;
            }
            // This runs on every Initialize, not only the first, so both commands re-query their
            // state each time.
            SignalCommandChanges();
        }

        public override void RefreshState()
        {
        }

        public override bool IsValid()
        {
            bool retVal = IsCurrentDataSourceValid(_dbViewModel.DatabaseType);

            return retVal;
        }

        public override void SaveStateToRepository()
        {
            _SaveDataInStorageAction(_dbViewModel);
        }
        #endregion

        #region Event Handlers

        void _dbViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CheckForChanges();
            SignalCommandChanges();
        }

        #endregion

        #region Support

        /// <summary>
        /// True while name, server or port differ from the values loaded at first Initialize or used
        /// by the last successful create/update; a successful create/update clears it.
        /// </summary>
        public bool HaveSqlServerDetailsChanged()
        {
            return _sqlServerDetailsHaveChanged;
        }

        public bool IsSqlServerDatabaseUsed()
        {
            return this._dbViewModel.IsSqlServerDatabaseUsed;
        }
        
        private void CheckForChanges()
        {
            // Example: the originals are Moxie_Database, server S and port 1433. Changing the port
            // to 1434 sets the flag, and changing it back to 1433 clears it. The string
            // comparisons are exact and case-sensitive.
            if ((this._originalDatabaseName != this._dbViewModel.DatabaseName) ||
                (this._originalDatabaseServerName != this._dbViewModel.DatabaseServerName) ||
                (this._originalDatabaseServerPort != this._dbViewModel.DatabaseServerPort))
            {
                _sqlServerDetailsHaveChanged = true;
            }
            else
            {
                _sqlServerDetailsHaveChanged = false;
            }
        }
        private void SignalCommandChanges()
        {
            DelegateCommand<object> delegateCmd = this._dbViewModel.NextCommand as DelegateCommand<object>;
            if (delegateCmd != null)
                delegateCmd.RaiseCanExecuteChanged();

            delegateCmd = this._dbViewModel.CreateUpdateDatabaseCommand as DelegateCommand<object>;
            if (delegateCmd != null)
                delegateCmd.RaiseCanExecuteChanged();
        }

        private bool IsCurrentDataSourceValid(string datasource)
        {
            bool retVal = false;

            // An empty or null type is never valid.
            if (string.IsNullOrEmpty(datasource))
            {
                retVal = false;
            }
            else if (EnterpriseShared.IsLocalEmbeddedDatabase(datasource))
            {
                retVal = true;
            }
            else
            {
                if (string.IsNullOrEmpty(_dbViewModel.DatabaseServerName) ||
                    string.IsNullOrEmpty(_dbViewModel.DatabaseName))
                {
                    return false;
                }
                // Edited details block Next until a create/update with those details succeeds and
                // resets the originals.
                if (_sqlServerDetailsHaveChanged == true)
                {
                    return false;
                }
                else
                {
                    retVal = _DbCreationSucceeded;
                }
            }

            return retVal;
        }

        private void ReadData()
        {
            DatabaseSettings.Load();

            string dbPreviouslySetup = DatabaseSettings.FindValue("PreviouslySetup");
            Boolean.TryParse(dbPreviouslySetup, out this._DbPreviouslySetupLabel);

            string databaseName = DatabaseSettings.FindValue("DatabaseName");
            if (string.IsNullOrEmpty(databaseName))
            {
                // A missing or empty name is replaced by Moxie_Database, which then also becomes
                // the original name.
                databaseName = "Moxie_Database";
            }
            _dbViewModel.DatabaseName = databaseName;

            string serverPort = DatabaseSettings.FindValue("ServerPort");
            int iServerPort;
            if (!int.TryParse(serverPort, out iServerPort))
            {
                // A missing or non-numeric port falls back to 1433.
                iServerPort = 1433;
            }
            _dbViewModel.DatabaseServerPort = iServerPort;

            string datasource = DatabaseSettings.FindValue("Datasource");
            // Any value that EnterpriseShared recognises as the local embedded database is shown
            // as SQLite, and SaveData later writes that name back.
            if (EnterpriseShared.IsLocalEmbeddedDatabase(datasource))
            {
                datasource = "SQLite";
            }
            _dbViewModel.DatabaseType = datasource;
            string serverName = DatabaseSettings.FindValue("ServerName");
            _dbViewModel.DatabaseServerName = serverName;

        }

        private void SaveData(DatabaseConfigOptionsViewModel dbViewModel)
        {
            DatabaseSettings.Edit("Datasource", dbViewModel.DatabaseType);
            DatabaseSettings.Edit("ServerName", dbViewModel.DatabaseServerName);

            DatabaseSettings.Edit("DatabaseName", dbViewModel.DatabaseName);
            // Invariant culture keeps the port free of culture-specific formatting, so
            // int.TryParse in ReadData can read it back.
            DatabaseSettings.Edit("ServerPort", dbViewModel.DatabaseServerPort.ToString(CultureInfo.InvariantCulture));
            // Written as True on every save, so later reads of PreviouslySetup, including
            // IsFirstTimeSetup, report a completed setup.
            DatabaseSettings.Edit("PreviouslySetup", Boolean.TrueString);

            DatabaseSettings.Save();
        }

        private bool IsSqlServerDatabaseDefinitionValid(string sqlServerName, string databaseName)
        {
            bool isValid = false;

            string ttlConfg = Daltemex.Moxie.DSConfiguration.Properties.Resources.MessageBoxTitleConfig;

            // The server name is checked first. Only the first blank field is reported to the user
            // and focused.
            if (string.IsNullOrEmpty(sqlServerName))
            {
                string dbOptionsValidationServerNameIsBlank = DatabaseOptions.DatabaseOptions_ValidationServerNameIsBlank;
                ProvideInfoToUser(dbOptionsValidationServerNameIsBlank, ttlConfg);
                this._dbViewModel.FocusViewToServerName();
                isValid = false;
            }
            else if (string.IsNullOrEmpty(databaseName))
            {
                string ddatabaseOptionsValidationDatabaseNameIsBlank = DatabaseOptions.DatabaseOptions_ValidationDatabaseNameIsBlank;
                ProvideInfoToUser(ddatabaseOptionsValidationDatabaseNameIsBlank, ttlConfg);
                this._dbViewModel.FocusViewToSDatabaseName();
                isValid = false;
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        private bool CanCreateUpdateDatabase()
        {
            return IsSqlServerDatabaseUsed();
        }

        private void CreateUpdateDatabase()
        {
            try
            {
                // The busy cursor is reset after the try/catch, both on success and on a handled
                // failure.
                _uIHelper.SetBussyCursor();

                if (this._dbViewModel != null)
                {
                    string serverName = this._dbViewModel.DatabaseServerName;
                    int serverPort = this._dbViewModel.DatabaseServerPort;
                    string databaseName = this._dbViewModel.DatabaseName;
                    bool useWindowsAuth = this._dbViewModel.IsWindowsAuth;
                    string userName = this._dbViewModel.SQLAuthUserName;
                    string password = this._dbViewModel.SQLAuthPassword;

                    // A blank server or database name shows a message and leaves the status, the
                    // originals and the flags unchanged.
                    bool resultFromValidation = IsSqlServerDatabaseDefinitionValid(serverName, databaseName);
                    if (resultFromValidation)
                    {
                        bool createUpdateSuccess = ProcessCreateUpdateSqlDbRequest(serverName, serverPort, databaseName, useWindowsAuth, userName, password);
                        if (createUpdateSuccess == true)
                        {
                            this._dbViewModel.DatabaseCreateUpdateStatus = DatabaseOptions.DatabaseOptions_Lbl_DbCreateUpdateSuccess;
                            // Adopting the values just used as the originals makes CheckForChanges
                            // report no change until the user edits again, so IsValid returns the
                            // new success flag.
                            _sqlServerDetailsHaveChanged = false;
                            _originalDatabaseName = databaseName;
                            _originalDatabaseServerName = serverName;
                            _originalDatabaseServerPort = serverPort;
                        }
                        else
                        {
                            this._dbViewModel.DatabaseCreateUpdateStatus = DatabaseOptions.DatabaseOptions_Lbl_DbCreateUpdateFailed;
                        }
                        // Raised after either outcome, so Next reflects the updated
                        // _DbCreationSucceeded.
                        SignalCommandChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // OutOfMemoryException is rethrown. Every other exception is traced and shown as a
                // failed status.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                if (this._dbViewModel != null)
                {
                    this._dbViewModel.DatabaseCreateUpdateStatus = DatabaseOptions.DatabaseOptions_Lbl_DbCreateUpdateFailed;
                }
                Trace.TraceError("Create or update database error {0}", ex);
            }
            _uIHelper.SetNormalCursor();
        }

        private bool ProcessCreateUpdateSqlDbRequest(string sqlServerName, int sqlServerPort, string databaseName, bool useWindowsAuth, string sqlAuthUserName, string sqlAuthPassword)
        {
            // Exceptions from the handler are not caught here. They reach CreateUpdateDatabase's
            // catch after the finally block has disposed the handler.
            MoxieDataServerDatabaseHandlerSqlServer msSqlServerDatabaseHandler = null;
            bool result = false;
            try
            {
                msSqlServerDatabaseHandler = new MoxieDataServerDatabaseHandlerSqlServer();
                bool createUpdateSuccess = msSqlServerDatabaseHandler.EnsureMoxieDatabaseExists(sqlServerName, sqlServerPort, databaseName,
                    useWindowsAuth, sqlAuthUserName, sqlAuthPassword);
                result = createUpdateSuccess;
                // A failed attempt also clears the success flag, so a SQL Server setup that was
                // valid when loaded becomes invalid.
                _DbCreationSucceeded = createUpdateSuccess;
            }
            finally
            {
                if (msSqlServerDatabaseHandler != null)
                    msSqlServerDatabaseHandler.Dispose();
            }
            return result;
        }

        private void ProvideInfoToUser(string message, string caption)
        {
            _uIHelper.ShowAMessageBox(message, caption);
        }
        #endregion

        #region Support
        private bool IsSqlServer(string s)
        {
            // The type name must match exactly, including case.
            if (s == "Microsoft SQL Server")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private bool IsFirstTimeSetup()
        {
            // A missing or unparsable PreviouslySetup value counts as a first-time setup.
            string dbPreviouslySetup = BackboneShared.DatabaseSettings.FindValue("PreviouslySetup");
            bool dbPreviouslySetupLabel = false;
            Boolean.TryParse(dbPreviouslySetup, out dbPreviouslySetupLabel);

            return !dbPreviouslySetupLabel;
        }

        #endregion
    }
}
