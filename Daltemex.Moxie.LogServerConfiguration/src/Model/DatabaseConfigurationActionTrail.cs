/*
 * Tracks one database during configuration: its type and name, fixed at construction, plus the
 * latest status check result, the next action and a list of history text.
 * DatabaseStatusCheckResult and NextAction raise PropertyChanged only when the value actually
 * changes. The history list reports its own changes, since it is an ObservableCollection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;

namespace Daltemex.Moxie.ContentLogging.Configuration.Model
{
    public sealed class DatabaseConfigurationActionTrail : INotifyPropertyChanged
    {
        #region Constructors

        public DatabaseConfigurationActionTrail(LogServerDatabaseType dbType, string dbName)
        {
            DatabaseType = dbType;
            DatabaseName = dbName;
        }

        #endregion

        #region Public Properties

        private string _DatabaseName;
        public string DatabaseName
        {
            get
            {
                return _DatabaseName;
            }
            private set
            {
                _DatabaseName = value;
            }
        }

        private LogServerDatabaseType _DatabaseType;
        public LogServerDatabaseType DatabaseType
        {
            get
            {
                return _DatabaseType;
            }
            private set
            {
                _DatabaseType = value;
            }
        }

        /// <summary>
        /// Starts as Discovering until a status check stores a result.
        /// </summary>
        private DatabaseStatusCheckResult _DatabaseStatusCheckResult = DatabaseStatusCheckResult.Discovering;
        public DatabaseStatusCheckResult DatabaseStatusCheckResult
        {
            get
            {
                return _DatabaseStatusCheckResult;
            }
            set
            {
                if (_DatabaseStatusCheckResult != value)
                {
                    _DatabaseStatusCheckResult = value;
                    OnPropertyChanged("DatabaseStatusCheckResult");
                }
            }
        }

        /// <summary>
        /// Starts as NotCompleted until an action is set.
        /// </summary>
        private DatabaseAction _NextAction = DatabaseAction.NotCompleted;
        public DatabaseAction NextAction
        {
            get
            {
                return _NextAction;
            }
            set
            {
                if (_NextAction != value)
                {
                    _NextAction = value;
                    OnPropertyChanged("NextAction");
                }
            }
        }

        /// <summary>
        /// Exposed as a read-only reference. Callers add entries to this same collection, and
        /// bindings see them through its collection-change events rather than through
        /// PropertyChanged.
        /// </summary>
        private ObservableCollection<string> _ActionHistoryResult = new ObservableCollection<string>();
        public ObservableCollection<string> ActionHistoryResult
        {
            get
            {
                return _ActionHistoryResult;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        private event PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// The explicit accessors forward to the private event, so subscribers join the same
        /// handler list that OnPropertyChanged raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }
        private void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local before the null check, so a subscriber removed on
            // another thread between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler eventHandler = _PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
