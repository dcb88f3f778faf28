/*
 * Extends ClientLogServerConfiguration with bindable properties for the configuration detail
 * panel, each raising OnPropertyChanged when set. Several of them mirror a base setting:
 * FrequencyOfContainers writes ContainerPackageFrequency, FrequencyOfStatus writes
 * StatusRequestFrequency, MinDiskSpace writes MinimumFreeDiskPercent and DefaultContentLogging
 * writes DefaultContentLoggingSetting. CopyFromConfig loads an IClientLogServerConfiguration into
 * both the base settings and these mirrors. CurrentDefaultLogServer extracts a display part from a
 * pipe-separated server record and raises ServerChangeTriggered. No setter here compares old and
 * new values, so every assignment raises a notification.
 */
using System;
using System.Collections.ObjectModel;
using Daltemex.Moxie.ContentLogging.Configuration;


namespace Daltemex.SystemManager
{
  /// <summary>
  /// Dataitem containing the data for the configuration detail panel
  /// </summary>
    [Serializable]
    public class ConfigurationShim : ClientLogServerConfiguration
    {
        /// <summary>
        /// Holds the extracted display part of the server record, not the full record text.
        /// </summary>
        private string _currentDefaultLogServer;

        /// <summary>
        /// The current Default log server percolated to the client configuration
        /// </summary>
        public string CurrentDefaultLogServer
        {
            get
            {
                return _currentDefaultLogServer;
            }
            set
            {
                // Only text where "||Network" appears, but not at the very start, is trimmed. The
                // text is cut to begin at that marker and its last character is dropped.
                if (value != null)
                {
                    if (value.IndexOf("||Network", StringComparison.OrdinalIgnoreCase) >= 1)
                    {
                        value = value.Substring(value.IndexOf("||Network", StringComparison.OrdinalIgnoreCase));
                        value = value.Substring(0, value.Length - 1);
                    }
                }
                else
                {
                    value = string.Empty;
                }

                // Trace: "x||Network|a|b|c|d|" becomes "||Network|a|b|c|d", which splits into
                // seven fields ("", "", "Network", "a", "b", "c", "d"). Field 6, "d", is kept.
                // Text with six or fewer fields, including null input turned into empty text, is
                // kept whole.
                string[] rec = value.Split('|');
                if (rec.Length > 6)
                {
                    _currentDefaultLogServer = rec[6];
                }
                else
                {
                    _currentDefaultLogServer = value; 
                }

                OnPropertyChanged("CurrentDefaultLogServer");
                // DefaultLogServerPath receives the trimmed record, not the extracted field, so
                // assigning this property also rewrites the base path.
                DefaultLogServerPath = value;

                 // Raised on every assignment, even when the text is unchanged.
                 if (ServerChangeTriggered!=null) { ServerChangeTriggered(this,new EventArgs()); }
            }
        }
        /// <summary>
        /// Raised from the CurrentDefaultLogServer setter, including the assignment made inside
        /// CopyFromConfig.
        /// </summary>
        public event EventHandler ServerChangeTriggered;


        private bool _defaultContentLogging;
        /// <summary>
        /// Shown to the panel as "Yes" or "No" text while the underlying flag is a bool. Only
        /// "yes", in any letter case, sets the flag to true.
        /// </summary>
        public string DefaultContentLogging
        {
            get
            {
                return _defaultContentLogging ? "Yes" : "No";
            }
            set
            {
                _defaultContentLogging = value.Equals("yes", StringComparison.OrdinalIgnoreCase);
                // Keeps the base DefaultContentLoggingSetting in step with the text that is shown.
                DefaultContentLoggingSetting = _defaultContentLogging;
                OnPropertyChanged("DefaultContentLogging");
            }
        }

        private string _defaultPlayerContent;
        public string DefaultPlayerContent
        {
            get { return _defaultPlayerContent; }
            set
            {
                _defaultPlayerContent = value;
                OnPropertyChanged("DefaultPlayerContent");
            }
        }

        private bool _defaultPlayerContentEnabled;
        public bool DefaultPlayerContentEnabled
        {
            get { return _defaultPlayerContentEnabled; }
            set
            {
                _defaultPlayerContentEnabled = value;
                OnPropertyChanged("DefaultPlayerContentEnabled");
            }
        }

        private string _defaultTransmissionSchedule;
        public string DefaultTransmissionSchedule
        {
            get { return _defaultTransmissionSchedule; }
            set
            {
                _defaultTransmissionSchedule = value;
                OnPropertyChanged("DefaultTransmissionSchedule");
            }
        }
        private bool _defaultTransmissionScheduleEnabled;
        public bool DefaultTransmissionScheduleEnabled
        {
            get { return _defaultTransmissionScheduleEnabled; }
            set
            {
                _defaultTransmissionScheduleEnabled = value;
                OnPropertyChanged("DefaultTransmissionScheduleEnabled");
            }
        }

        /// <summary>
        /// Both frequencies default to 30 seconds until CopyFromConfig or a setter replaces them.
        /// Each setter also copies its value into the matching base frequency.
        /// </summary>
        private TimeSpan _frequencyOfContainers = new TimeSpan(0, 0, 30);
        public TimeSpan FrequencyOfContainers
        {
            get { return _frequencyOfContainers; }
            set
            {
                _frequencyOfContainers = value;
                ContainerPackageFrequency = _frequencyOfContainers;
                OnPropertyChanged("FrequencyOfContainers");
            }
        }

 
        private TimeSpan _frequencyOfStatus = new TimeSpan(0, 0, 30);
       public TimeSpan FrequencyOfStatus 
        {
            get { return _frequencyOfStatus; }   
            set
            {
                _frequencyOfStatus = value;
                StatusRequestFrequency = _frequencyOfStatus;
                OnPropertyChanged("FrequencyOfStatus");
            }
        }

        /// <summary>
        /// Each entry is a pair of strings. Replacing the whole collection also notifies
        /// CurrentDefaultLogServer, so a view bound to both reads the selection again.
        /// </summary>
        private ObservableCollection<Tuple<string,string>> _logServers = new ObservableCollection<Tuple<string,string>>();
        public ObservableCollection<Tuple<string,string>> LogServers
        {
            get { return _logServers; }
            set
            {
                _logServers = value;
                OnPropertyChanged("LogServers");
                OnPropertyChanged("CurrentDefaultLogServer");
            }
        }

        /// <summary>
        /// The default of 10 reaches MinimumFreeDiskPercent only when the setter runs; the field
        /// initializer alone does not touch the base property.
        /// </summary>
        private int _minDiskSpace = 10;
        public int MinDiskSpace
        {
            get { return _minDiskSpace; }
            set
            {
                _minDiskSpace = value;
                MinimumFreeDiskPercent = value;
                OnPropertyChanged("MinDiskSpace");
            }
        }

        private bool _passPhraseEnabled;
        public bool PassPhraseEnabled
        {
            get { return _passPhraseEnabled; }
            set
            {
                _passPhraseEnabled = value;
                OnPropertyChanged("PassPhraseEnabled");
            }
        }

        private bool _streamingEnabled;
        public bool StreamingEnabled
        {
            get { return _streamingEnabled; }
            set
            {
                _streamingEnabled = value;
                OnPropertyChanged("StreamingEnabled");
            }
        }

        private bool _supressStatusUpdates;
        public bool SupressStatusUpdates
        {
            get { return _supressStatusUpdates; }
            set
            {
                _supressStatusUpdates = value;
                OnPropertyChanged("SupressStatusUpdates");
            }
        }

        /// <summary>
        /// Does nothing for a null configuration. Values the shim mirrors are written twice: first
        /// to the base property, then through the shim setter, which writes the base property again
        /// and raises its own notification.
        /// </summary>
        public void CopyFromConfig(IClientLogServerConfiguration configuration)
        {
            if (configuration != null)
            {
                DefaultLogServerPath = configuration.DefaultLogServerPath;
                // Must follow the DefaultLogServerPath assignment, since it reads that path back.
                // Its setter then overwrites DefaultLogServerPath with the trimmed record and
                // raises ServerChangeTriggered.
                CurrentDefaultLogServer = DefaultLogServerPath;
                HttpPort = configuration.HttpPort;
                HttpProxyCredentialType = configuration.HttpProxyCredentialType;
                HttpProxyHostName = configuration.HttpProxyHostName;
                HttpProxyPassword = configuration.HttpProxyPassword;
                HttpProxyPort = configuration.HttpProxyPort;
                HttpProxyUserName = configuration.HttpProxyUserName;
                HttpsPort = configuration.HttpsPort;
                LogServer = configuration.LogServer;
                MinimumFreeDiskPercent = configuration.MinimumFreeDiskPercent;
                MinDiskSpace = configuration.MinimumFreeDiskPercent;
                Protocol = configuration.Protocol;
                ClientCertificate = configuration.ClientCertificate;
                UseHttpProxy = configuration.UseHttpProxy;
                Version = configuration.Version;
                StatusRequestFrequency = configuration.StatusRequestFrequency;
                FrequencyOfStatus = configuration.StatusRequestFrequency;
                ContainerPackageFrequency = configuration.ContainerPackageFrequency;
                FrequencyOfContainers = configuration.ContainerPackageFrequency;
                // The bool is turned into "Yes" or "No" so it goes through the text setter. That
                // setter parses it back and sets DefaultContentLoggingSetting.
                DefaultContentLogging = configuration.DefaultContentLoggingSetting ? "Yes" : "No";
        
            }
        }
    }
}
