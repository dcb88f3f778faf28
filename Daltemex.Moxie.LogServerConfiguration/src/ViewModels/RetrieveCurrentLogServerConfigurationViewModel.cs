/*
 * Holds the progress text and a numeric value for the step that reads the running log server's
 * configuration, shared through one lazily created instance. ProgressMessage accepts a state name
 * and stores that state's localized text. It moves WarningMessage from 0 to 100 when the
 * completion state arrives.
 */
using Daltemex.Moxie.ContentLogging.Configuration.Repository;
using System;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
    /// <summary>
    /// View model for currently running (and existing) LogServer
    /// </summary>
    public class RetrieveCurrentLogServerConfigurationViewModel : ViewModelBase
    {
        private static RetrieveCurrentLogServerConfigurationViewModel _SingletonModel;

        /// <summary>
        /// Gets the singleton model.
        /// </summary>
        /// <value>
        /// The singleton model.
        /// </value>
        public static RetrieveCurrentLogServerConfigurationViewModel SingletonModel
        {
            get
            {
                // Created on first access; the private constructor leaves SingletonModel as the
                // one way to get an instance.
                if (_SingletonModel == null)
                {
                    _SingletonModel = new RetrieveCurrentLogServerConfigurationViewModel();
                }

                return _SingletonModel;
            }
        }

        /// <summary>
        /// Starts as the localized text of the RetrieveCurrentLogServerConfiguration state, so
        /// bindings show it before any state is assigned.
        /// </summary>
        private string _ProgressMessage = Repository.LocalizedConverter.GetStringFromEnum<Repository.LogServerRepositoryState>(Repository.LogServerRepositoryState.RetrieveCurrentLogServerConfiguration);
        private double _WarningMessage = 0;

        // Private w/ SingletonModel property
        private RetrieveCurrentLogServerConfigurationViewModel() { }

        #region Public Properties

        /// <summary>
        /// Gets or sets the progress message.
        /// </summary>
        /// <value>
        /// The progress message.
        /// </value>
        public string ProgressMessage
        {
            get
            {
                return _ProgressMessage;
            }
            set
            {
                // The incoming value is parsed as a LogServerRepositoryState name, with None as
                // the fallback, and turned back into localized text. Text that names no state is
                // therefore stored as None's text. For example, passing the completion state's
                // name stores its localized text, not the name itself.
                string originalValue = LocalizedConverter.GetStringFromEnum<LogServerRepositoryState>(LocalizedConverter.GetEnumFromString<LogServerRepositoryState>(value, LogServerRepositoryState.None));

                if (_ProgressMessage != originalValue)
                {
                    _ProgressMessage = originalValue;

                    // Compares the raw incoming value, not the stored text, case-insensitively
                    // against the enum name. This runs only when the stored text changed, so
                    // repeating the completion state does not set 100 again.
                    if (string.Compare(value, LogServerRepositoryState.LogServerConfigurationRetrievalComplete.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        WarningMessage = 100;
                    }
                    
                    NotifyPropertyChanged(nameof(ProgressMessage));
                }
            }
        }

        /// <summary>
        /// Gets or sets the warning message.
        /// </summary>
        /// <value>
        /// The warning message.
        /// </value>
        public double WarningMessage
        {
            get
            {
                return _WarningMessage;
            }
            set
            {
                // No equality check, so every assignment notifies.
                _WarningMessage = value;
                NotifyPropertyChanged(nameof(WarningMessage));
            }
        }

        #endregion
    }
}
