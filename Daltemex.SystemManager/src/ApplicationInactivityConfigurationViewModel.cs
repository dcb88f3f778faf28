/*
 * Holds the application-inactivity settings that are edited in the UI, and raises PropertyChanged
 * for each setting whose value actually changes. The stored rule text is the source of the
 * settings. Setting StudioInactivityRuleDataItemValue, or calling Refresh, deserializes that text
 * through ApplicationInactivityConfiguration. The parsed UseAppInactivityConfig and
 * InactivityDurationInMinutes are then copied in through their own setters, so bound views get the
 * notifications. HasStorageDataItemValue reports whether any rule text was present, and only this
 * class can set it.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace Daltemex.SystemManager
{
    public sealed class ApplicationInactivityConfigurationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged. The explicit add and remove accessors below
        /// forward to it, so OnPropertyChanged can read it directly.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // delegate, even if a handler is removed in between.
            PropertyChangedEventHandler eventHandler = this._propertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _useAppInactivityConfig;

        public bool UseAppInactivityConfig
        {
            get { return _useAppInactivityConfig; }
            set
            {
                if (_useAppInactivityConfig != value)
                {
                    _useAppInactivityConfig = value;
                    OnPropertyChanged("UseAppInactivityConfig");
                }
            }
        }

        /// <summary>
        /// The default of 15 stands until a stored rule is parsed. No setter here checks it against
        /// MinimumInactivityDurationInMinutes.
        /// </summary>
        private uint _inactivityDurationInMinutes = 15;

        public uint InactivityDurationInMinutes
        {
            get { return _inactivityDurationInMinutes; }
            set
            {
                if (_inactivityDurationInMinutes != value)
                {
                    _inactivityDurationInMinutes = value;
                    OnPropertyChanged("InactivityDurationInMinutes");
                }
            }
        }

        private string _studioInactivityRuleDataItemValue;
        public string StudioInactivityRuleDataItemValue
        {
            get { return _studioInactivityRuleDataItemValue; }
            set
            {
                if (_studioInactivityRuleDataItemValue != value)
                {
                    _studioInactivityRuleDataItemValue = value;
                    OnPropertyChanged("StudioInactivityRuleDataItemValue");

                    // Runs after the notification for this property, so listeners see the new text
                    // before the parsed settings and HasStorageDataItemValue change.
                    RefreshFromStorageValue();
                }
            }
        }

        private bool _hasStorageDataItemValue;
        public bool HasStorageDataItemValue
        {
            get { return _hasStorageDataItemValue; }
            private set
            {
                if (_hasStorageDataItemValue != value)
                {
                    _hasStorageDataItemValue = value;
                    OnPropertyChanged("HasStorageDataItemValue");
                }
            }
        }


        private int _minimumInactivityDurationInMinutes = 5;
        public int MinimumInactivityDurationInMinutes
        {
            get
            {
                return _minimumInactivityDurationInMinutes;
            }
            set
            {
                if (_minimumInactivityDurationInMinutes != value)
                {
                    _minimumInactivityDurationInMinutes = value;
                    OnPropertyChanged("MinimumInactivityDurationInMinutes");
                }
            }
        }

        /// <summary>
        /// Re-parses the current rule text. The setter only refreshes when the text changes, so
        /// this is the way to re-apply the same text.
        /// </summary>
        public void Refresh()
        {
            RefreshFromStorageValue();
        }

        private void RefreshFromStorageValue()
        {
            // Null, empty or whitespace text only clears HasStorageDataItemValue.
            // UseAppInactivityConfig and InactivityDurationInMinutes keep whatever values they
            // held before.
            if (string.IsNullOrWhiteSpace(_studioInactivityRuleDataItemValue))
            {
                HasStorageDataItemValue = false;
            }
            else
            {
                var config = Daltemex.Common.ApplicationInactivityConfiguration.Deserialize(_studioInactivityRuleDataItemValue);

                // Set to true before the parse result is checked, so text that fails to
                // deserialize still counts as present.
                HasStorageDataItemValue = true;
                
                if (config != null)
                {
                    UseAppInactivityConfig = config.UseAppInactivityConfig;
                    InactivityDurationInMinutes = config.InactivityDurationInMinutes;
                }
                else
                {
                    // On a null result the settings are left unchanged and only a trace error is
                    // written.
                    Trace.TraceError("Could not parse ApplicationInactivityConfiguration");
                }
            }
        }
    }
}
