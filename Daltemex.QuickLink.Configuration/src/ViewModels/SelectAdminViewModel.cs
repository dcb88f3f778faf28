/*
 * Drives a wizard page where the user searches Active Directory for users or groups, builds an
 * administrator list, and then creates the database if it is absent and inserts the new
 * administrators. LoadedCommand fills the list from the database once. SearchCommand runs
 * AsyncSearch on a background thread, and its callback moves back to the UI dispatcher to fill
 * SearchResultCollection. AssignAdministrator moves the selected result into
 * AdministratorCollection. ExecuteOperation inserts only the members whose Id is 0 and records
 * each successful insert in _insertedAdministrators. RollbackOperation then either drops the
 * database, when ExecuteOperation created it and set IsDatabaseCreatedByTool, or removes those
 * recorded administrators one by one.
 */
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Configuration.Views;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.Security;
using Daltemex.QuickLink.Security.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    /// <summary>
    /// ViewModel for the page that adds admins from the active directory.
    /// </summary>
    public class SelectAdminViewModel : BaseViewModel, IWizardPage
    {
        #region Fields

        /// <summary>
        /// Used for errors raised on the UI-thread paths and in ExecuteOperation and
        /// RollbackOperation; the background search logs through its own LogService instead.
        /// </summary>
        private ILogService _logService;

        private IActiveDirectoryQuerier _activeDirectory;

        /// <summary>
        /// Holds the results of the last search, minus any member already in
        /// AdministratorCollection; a successful search clears it before refilling it.
        /// </summary>
        private ObservableCollection<ActiveDirectoryMember> _searchResultCollection;

        /// <summary>
        /// Guards OnLoadedCommand so database administrators are added to the list only the first
        /// time the page's Loaded command runs; later runs would otherwise add duplicates.
        /// </summary>
        private bool _isLoadedFromDatabase;

        #region Databinding variables

        private bool _isSearching;

        private string _searchTerm;

        private ActiveDirectorySearchMethod _searchMethod;

        /// <summary>
        /// Members whose Id is 0 are treated as not yet stored: RetrieveSummarySteps lists them and
        /// ExecuteOperation inserts them.
        /// </summary>
        private ObservableCollection<ActiveDirectoryMember> _administratorCollection;

        private ActiveDirectoryMember _selectedAdministrator;

        /// <summary>
        /// Filled by ExecuteOperation in insert order, one entry per administrator whose insert
        /// succeeded. RollbackOperation walks this list when the database already existed before
        /// the tool ran.
        /// </summary>
        private List<ActiveDirectoryMember> _insertedAdministrators =
            new List<ActiveDirectoryMember>();
        #endregion

        #region Async members

        /// <summary>
        /// Runs on a background thread through BeginInvoke and creates its own LogService and
        /// ActiveDirectoryQuerier rather than using the instance fields. Every outcome, including a
        /// thrown exception, comes back as an AsyncSearchResultModel, so the callback checks Error
        /// instead of catching.
        /// </summary>
        private Func<string, ActiveDirectorySearchMethod, AsyncSearchResultModel> AsyncSearch = (searchTerm, searchMethod) =>
        {
            var asyncSearchResult = new AsyncSearchResultModel();
            ILogService logService = new LogService();
            var adQuerier = new ActiveDirectoryQuerier(logService);
            List<IUser> resultCollection;
            try
            {
                resultCollection = new List<IUser>();
                // Turns the term into a prefix wildcard: null or "" becomes "*" (match all), "smi"
                // becomes "smi*", and "smi*" is left unchanged.
                if (String.IsNullOrEmpty(searchTerm))
                {
                    searchTerm = "*";
                }
                else
                {
                    if (searchTerm[searchTerm.Length - 1] != '*')
                    {
                        searchTerm = searchTerm + "*";
                    }
                }
                // If the method is neither User nor Group, resultCollection stays the empty list,
                // and the result reports no error and zero users.
                if (searchMethod == ActiveDirectorySearchMethod.User)
                {
                    resultCollection = adQuerier.SearchUsers(searchTerm, false);
                }
                else if (searchMethod == ActiveDirectorySearchMethod.Group)
                {
                    resultCollection = adQuerier.SearchGroupsByName(searchTerm);
                }
                asyncSearchResult.Error = false;
                asyncSearchResult.AddUserCollection(resultCollection);
                return asyncSearchResult;
            }
            catch (PrincipalOperationException exception)
            {
                asyncSearchResult.Error = true;
                asyncSearchResult.Exception = exception;
                // Logs the term after wildcard normalization, so "smi" is recorded as "smi*".
                logService.LogError(exception, MethodBase.GetCurrentMethod(), searchTerm);
                var operatingSystem = new OperatingSystemDetection();
                // A friendly message is attached only on Windows 2008 R2. Otherwise
                // FriendlyMessage stays unset and the callback shows the general error text.
                if (operatingSystem.IsWindows2008R2)
                {
                    asyncSearchResult.FriendlyMessage = QLC.ActiveDirectorySidTranslationError;
                }
                return asyncSearchResult;
            }
            catch (Exception exception)
            {
                // Any other failure is reported the same way but never carries a friendly message.
                asyncSearchResult.Error = true;
                asyncSearchResult.Exception = exception;
                logService.LogError(exception, MethodBase.GetCurrentMethod(), searchTerm);
                return asyncSearchResult;
            }
        };

        #endregion

        #endregion
        /// <summary>
        /// Overrides NextAllowed property indicating that next the page can be applied.
        /// </summary>
        public bool NextAllowed
        {
            get
            {
                // True once at least one administrator is listed. Changes to the collection do not
                // raise this property, so callers raise it explicitly after adding items.
                return this.AdministratorCollection.Count > 0;
            }
        }

        public bool PreviousAllowed
        {
            // The wizard can never go back from this page.
            get { return false; }
        }

        /// <summary>
        /// Indicates if the current step creates/manipulates the database object.
        /// </summary>
        public bool IsDatabaseCreatedByTool { get; set; }

        #region ContextViewModel Properties

        /// <summary>
        /// Indicates if the wizard is currently searching the active directory. Settings this value in order to implement logic.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return _isSearching;
            }
            set
            {
                // Setters in this region notify only on a real change, so bindings that assign the
                // same value cause no extra updates.
                if (_isSearching != value)
                {
                    _isSearching = value;
                    RaisePropertyChanged(()=>IsSearching);
                }
            }
        }

        /// <summary>
        /// Holds the value the user searches the active directory for.
        /// </summary>
        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }
            set
            {
                if (_searchTerm != value)
                {
                    _searchTerm = value;
                    RaisePropertyChanged(()=>SearchTerm);
                }
            }
        }

        /// <summary>
        /// Holds the method used to search the active directory.
        /// </summary>
        public ActiveDirectorySearchMethod SearchMethod
        {
            get
            {
                return _searchMethod;
            }
            set
            {
                if (_searchMethod != value)
                {
                    _searchMethod = value;
                    this.RaisePropertyChanged(() => SearchMethod);
                }
            }
        }

        /// <summary>
        /// Holds the result collection of the active directory search.
        /// </summary>
        public ObservableCollection<ActiveDirectoryMember> SearchResultCollection
        {
            get
            {
                return _searchResultCollection;
            }
            private set
            {
                if (_searchResultCollection != value)
                {
                    _searchResultCollection = value;
                    RaisePropertyChanged(() => SearchResultCollection);
                }
            }
        }

        /// <summary>
        /// Holds the result collection of administrators that needs to be inserted into the database.
        /// </summary>
        public ObservableCollection<ActiveDirectoryMember> AdministratorCollection
        {
            get
            {
                return _administratorCollection;
            }
            private set
            {
                if (_administratorCollection != value)
                {
                    _administratorCollection = value;
                    RaisePropertyChanged(() => AdministratorCollection);
                }
            }
        }

        /// <summary>
        /// Holds the administrator that was last selected in the UI.
        /// </summary>
        public ActiveDirectoryMember SelectedAdministrator
        {
            get
            {
                return _selectedAdministrator;
            }
            set
            {
                if (_selectedAdministrator != value)
                {
                    _selectedAdministrator = value;
                    // IsAddToAdminListEnabled is computed from the selection, so its change
                    // notification must go out with every selection change.
                    RaisePropertyChanged(() => IsAddToAdminListEnabled);
                    RaisePropertyChanged(() => SelectedAdministrator);
                }
            }
        }

        /// <summary>
        /// Enables the add-to-admin-list action only while a search result is selected.
        /// </summary>
        public bool IsAddToAdminListEnabled
        {
            get { return SelectedAdministrator != null; }
        }

        /// <summary>
        /// Returns whether the database already exists.
        /// </summary>
        public bool IsFirstRun
        {
            get
            {
                // Reads the static DatabaseManager flag on each get; no change notification is
                // ever raised for this property.
                return DatabaseManager.IsDatabaseExists;
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Returns the search command for active directory members.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                // Each get builds a new DelegateCommand; no CanExecute is supplied, so the
                // handlers check their own preconditions.
                return new DelegateCommand(OnSearchActiveDirectory);
            }
        }

        /// <summary>
        /// Returns the command responsible for adding active directory members to the admin list.
        /// </summary>
        public ICommand AssignAdministrator
        {
            get
            {
                return new DelegateCommand(OnAssignAdministrator);
            }
        }

        /// <summary>
        /// Eventhandler which handles the LoadedCommand command.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand(OnLoadedCommand);
            }
        }


        /// <summary>
        /// Runs when the view's Loaded command fires; the flag makes the database load happen only
        /// once per view model instance.
        /// </summary>
        private void OnLoadedCommand()
        {
            if (!_isLoadedFromDatabase)
            {
                RetrieveCurrentAdministrators();
                _isLoadedFromDatabase = true;
            }
        }

        #endregion
        /// <summary>
        /// Performs initialization on construction of the view model
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public SelectAdminViewModel()
        {
            // Builds a new log service and AD querier for each view model instance.
            _logService = new LogService();
            _activeDirectory = new ActiveDirectoryQuerier(_logService);
            this._searchResultCollection = new ObservableCollection<ActiveDirectoryMember>();
            // Assigned through the property so a change notification is raised, while the search
            // collection above is set through its field.
            this.AdministratorCollection = new ObservableCollection<ActiveDirectoryMember>();
            _isLoadedFromDatabase = false;
            // Defaults the search to users; the setter raises a notification only if User differs
            // from the enum's default value.
            this.SearchMethod = ActiveDirectorySearchMethod.User;
        }
        /// <summary>
        /// Searches the active directory for specified search terms.
        /// </summary>
        private void OnSearchActiveDirectory()
        {
            try
            {
                // Clearing the selection disables the add action while the result list is about to
                // be replaced.
                this.SelectedAdministrator = null;
                IsSearching = true;

                // Passes AsyncSearch itself as the AsyncState so the callback can cast it back and
                // call EndInvoke on the same delegate.
                AsyncSearch.BeginInvoke(SearchTerm, SearchMethod,
                    new AsyncCallback(
                    (result) =>
                    {
                        var searcher = (Func<string, ActiveDirectorySearchMethod, AsyncSearchResultModel>)result.AsyncState;
                        // Does not throw for search failures, because the lambda catches every
                        // exception and folds it into the model.
                        var resultModel = searcher.EndInvoke(result);
                        IEnumerable<IUser> userCollection = null;

                        // The callback runs on a worker thread. The bound ObservableCollections
                        // and MessageBox must be touched on the UI thread, so all of this work is
                        // marshalled through the dispatcher.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                           if (!resultModel.Error)
                           {
                               userCollection = resultModel.UserCollection;
                               IsSearching = false;
                               this.SearchResultCollection.Clear();
                               // With zero results, the previous list stays cleared and an
                               // information box is shown.
                               if (userCollection.Count() == 0)
                               {
                                   MessageBox.Show(MainWindow.Instance,
                                       QLC.ActiveDirectorySearchNoResult,
                                       QLC.SearchTitle,
                                       MessageBoxButton.OK,
                                       MessageBoxImage.Asterisk);
                                   return;
                               }
                               // Results are shown sorted by display name.
                               userCollection = userCollection.OrderBy(x => x.DisplayName);
                               foreach (IUser user in userCollection)
                               {
                                   // Skips anyone already chosen as an administrator, comparing
                                   // UniqueIdentifier case-insensitively, so "ABC" and "abc" count
                                   // as the same member.
                                   if (this.AdministratorCollection.Where(a => a.UniqueIdentifier.Equals(user.UniqueIdentifier, StringComparison.OrdinalIgnoreCase)).Count()
                                       == 0)
                                   {
                                       // Copies each IUser into a new ActiveDirectoryMember with
                                       // the same six values.
                                       this.SearchResultCollection.Add(
                                       new ActiveDirectoryMember()
                                       {
                                           DisplayName = user.DisplayName,
                                           EmailAddress = user.EmailAddress,
                                           IsGroup = user.IsGroup,
                                           Provider = user.Provider,
                                           Id = user.Id,
                                           UniqueIdentifier = user.UniqueIdentifier
                                       }
                                       );
                                   }
                               }
                           }
                           else
                           {
                               IsSearching = false;
                               // Shows the friendly message when the search set one; otherwise it
                               // shows the general exception text.
                               if (String.IsNullOrEmpty(resultModel.FriendlyMessage))
                               {
                                   MessageBox.Show(MainWindow.Instance,
                                       QLC.GeneralExceptionMessage,
                                       QLC.ErrorTitle,
                                       MessageBoxButton.OK,
                                       MessageBoxImage.Error);
                               }
                               else
                               {
                                   MessageBox.Show(MainWindow.Instance,
                                       resultModel.FriendlyMessage,
                                       QLC.ErrorTitle,
                                       MessageBoxButton.OK,
                                       MessageBoxImage.Error);
                               }

                           }
                        }));
                    }), AsyncSearch);                    

            }
            catch (Exception exception)
            {
                // Only failures while starting the search land here; failures inside the callback
                // run on another thread and bypass this handler.
                IsSearching = false;
                _logService.LogError(exception, MethodBase.GetCurrentMethod());
                MessageBox.Show(MainWindow.Instance,
                    exception.Message,
                    QLC.ErrorTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Adds the selected admin in the search result collection to the administrator collection.
        /// </summary>
        private void OnAssignAdministrator()
        {
            // Needed because the command has no CanExecute and can fire with nothing selected.
            if (SelectedAdministrator != null)
            {
                // Moves rather than copies the member, so it cannot be added twice from the same
                // result list.
                AdministratorCollection.Add(SelectedAdministrator);
                SearchResultCollection.Remove(SelectedAdministrator);
                // NextAllowed depends on the admin count, so it must be re-raised after the list
                // grows.
                RaisePropertyChanged(() => NextAllowed);
            }
        }
        /// <summary>
        /// Retrieves the current administrator users from the database,
        /// and assigns them into the administrator collection.
        /// </summary>
        private void RetrieveCurrentAdministrators()
        {
            // Database administrators keep the Id read from the database, which separates them
            // from new members with Id 0 at execution time.
            var dbManager = new DatabaseManager();
            IEnumerable<IUser> resultCollection = dbManager.GetCurrentAdministrators();
            foreach (var user in resultCollection)
            {
                var result = new ActiveDirectoryMember()
                {
                    DisplayName = user.DisplayName,
                    EmailAddress = user.EmailAddress,
                    IsGroup = user.IsGroup,
                    Provider = user.Provider,
                    Id = user.Id,
                    UniqueIdentifier = user.UniqueIdentifier
                };
                AdministratorCollection.Add(result);
            }
            // Re-raised so the Next button reflects the loaded count.
            RaisePropertyChanged(() => NextAllowed);
        }

        /// <summary>
        /// Returns a collection of summary steps.
        /// </summary>
        public override IEnumerable<string> RetrieveSummarySteps()
        {
            // Example: with no database and new members "A" and "B", the steps are CreateDatabase,
            // AddAdministrators, "\tA", "\tB". If the database exists and nothing is new, the list
            // is empty.
            var result = new List<string>();
            if (!DatabaseManager.IsDatabaseExists)
            {
                result.Add(QLC.CreateDatabase);
            }
            // The query is deferred, so it is evaluated once for Count and again for the loop.
            var itemsToInsert = AdministratorCollection.Where(a => a.Id == 0);
            if (itemsToInsert.Count() > 0)
            {
                result.Add(QLC.AddAdministrators);
                foreach (ActiveDirectoryMember member in itemsToInsert)
                {
                    result.Add(String.Format(CultureInfo.CurrentUICulture, "\t{0}", member.DisplayName));
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the database first if needed, then inserts each new administrator. Any failure
        /// throws into the catch block, which logs it and returns false with the error message.
        /// </summary>
        public override bool ExecuteOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();
            try
            {
                DatabaseManager dbManager = new DatabaseManager();
                if (!DatabaseManager.IsDatabaseExists)
                {
                    // A false result becomes an exception, so no administrator insert is attempted
                    // without a database.
                    if (dbManager.CreateDatabase())
                    {
                        IsDatabaseCreatedByTool = true;
                        messageCollection.Add(
                            new OperationNotification()
                            { 
                                Message = QLC.DatabaseCreated, 
                                MessageLevel = MessageType.Information
                            });
                    }
                    else
                    {
                        throw new InvalidOperationException(QLC.ErrorCreatingDatabase);
                    }
                }
                // Only members with Id 0 are inserted; administrators loaded from the database are
                // skipped.
                var admins = AdministratorCollection.Where(a =>a.Id == 0);
                if (admins.Count() > 0)
                {
                    foreach (ActiveDirectoryMember admin in admins)
                    {
                        // A missing e-mail is stored as String.Empty, and a warning naming the
                        // member is added, but the insert still goes ahead.
                        if (String.IsNullOrEmpty(admin.EmailAddress))
                        {
                            admin.EmailAddress = String.Empty;
                            messageCollection.Add(
                                new OperationNotification()
                                { 
                                    Message = String.Format(CultureInfo.CurrentUICulture,
                                        QLC.AdminWithOutEmail, admin.DisplayName), 
                                    MessageLevel = MessageType.Warning
                                });
                        }
                        // A failed insert stops the loop. Administrators inserted before it stay
                        // recorded in _insertedAdministrators, so a rollback can remove them.
                        if (!dbManager.InsertFirstAdministrator(admin))
                        {
                            throw new InvalidOperationException(String.Format(CultureInfo.CurrentUICulture,
                                QLC.ErrorInsertingUser, admin.DisplayName));
                        }
                        _insertedAdministrators.Add(admin);
                    }
                    // The summary message is added only if every new administrator was inserted.
                    messageCollection.Add(
                        new OperationNotification()
                        { 
                            Message = QLC.AdminAdded, 
                            MessageLevel = MessageType.Information
                        });
                }

                return true;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod());
                messageCollection.Add(new OperationNotification(exception.Message, MessageType.Error));
                return false;
            }
        }

        public override bool RollbackOperation(out IList<OperationNotification> messageCollection)
        {
            // The path depends on IsDatabaseCreatedByTool, which ExecuteOperation sets. If the
            // tool created the database, it drops the whole database; otherwise it removes only
            // the administrators this page inserted.
            messageCollection = new List<OperationNotification>();
            DatabaseManager dbManager = new DatabaseManager();
            if (IsDatabaseCreatedByTool)
            {
                try
                {
                    // Dropping the database also discards every inserted administrator, so
                    // _insertedAdministrators is not walked on this path.
                    if (dbManager.DropDatabase())
                    {
                        messageCollection.Add(
                            new OperationNotification(QLC.RollbackDatabaseRemoved, 
                            MessageType.Information));
                        return true;
                    }
                    else
                    {
                        messageCollection.Add(
                            new OperationNotification(QLC.RollbackDatabaseNotRemoved, 
                            MessageType.Warning));
                        return false;
                    }
                }
                catch (Exception exception)
                {
                    _logService.LogError(exception, MethodBase.GetCurrentMethod());
                    messageCollection.Add(
                        new OperationNotification(exception.Message, MessageType.Error));
                    return false;
                }
            }
            else 
            {
                try
                {
                    // With nothing inserted, the rollback succeeds without touching the database.
                    if (_insertedAdministrators.Count() > 0)
                    {
                        foreach (ActiveDirectoryMember admin in _insertedAdministrators)
                        {
                            // The result of each removal is not checked; only a thrown exception
                            // stops the loop and makes the rollback return false.
                            dbManager.RemoveUserFromDatabase(admin);
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logService.LogError(exception, MethodBase.GetCurrentMethod());
                    messageCollection.Add(
                        new OperationNotification(exception.Message, MessageType.Error));
                    return false;
                }
                return true;
            }
        }

        public override bool HasOperations()
        {
            // The page always reports work for the wizard's execute step, even when nothing is
            // new, because ExecuteOperation still ensures the database exists.
            return true;
        }
    }
}
