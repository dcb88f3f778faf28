/*
 * Builds a serialized text form of the shared configuration options once, when the view model is
 * constructed, and exposes it with a save-result string for binding. CollectOptionsInString reads
 * the process-wide ConfigOptions.ConfigurationOptions instance, adapts it to
 * ILogServerConfiguration and serializes it through the serializer service. Failures are traced,
 * not thrown. Both properties raise a change notification only when the new value differs from the
 * stored one.
 */
using Daltemex.Moxie.Serialization;
using System.Diagnostics;
using System.Text;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
    /// <summary>
    /// A view model for displaying the serialized string of options.
    /// </summary>
    public class LogServerConfigurationSaveViewModel : ViewModelBase
    {
        private string _NewRawConfiguration;
        private string _SaveResults;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogServerConfigurationSaveViewModel" /> class.
        /// </summary>
        public LogServerConfigurationSaveViewModel()
        {
            // The snapshot is taken only here, so edits made to the shared options after
            // construction do not appear until a new instance is created.
            NewRawConfiguration = CollectOptionsInString();
        }

        /// <summary>
        /// Gets or sets the new raw configuration.
        /// </summary>
        /// <value>
        /// The new raw configuration.
        /// </value>
        public string NewRawConfiguration
        {
            get
            {
                return _NewRawConfiguration;
            }
            set
            {
                // String inequality compares by value, so assigning the same text again raises no
                // notification.
                if (_NewRawConfiguration != value)
                {
                    _NewRawConfiguration = value;
                    
                    NotifyPropertyChanged(nameof(NewRawConfiguration));
                }
            }
        }

        /// <summary>
        /// Gets or sets the save results.
        /// </summary>
        /// <value>
        /// The save results.
        /// </value>
        public string SaveResults
        {
            get
            {
                return _SaveResults;
            }
            set
            {
                if (_SaveResults != value)
                {
                    _SaveResults = value;

                    NotifyPropertyChanged(nameof(SaveResults));
                }
            }
        }

        private static string CollectOptionsInString()
        {
            Model.ConfigOptions rawOptions = Model.ConfigOptions.ConfigurationOptions;
            ILogServerConfiguration adaptedOptions = Model.ModelUtilities.Adapt(rawOptions);
            ISerializerService serializer = Model.ModelUtilities.GetSerializerService();

            string newRawConfiguration = null;
            string[] errors = null;
            bool success = Model.ModelUtilities.TrySerializeToString(serializer, adaptedOptions, out newRawConfiguration, out errors);

            // On failure, AppendLine puts each error on its own line, and the joined block is
            // traced as one Error event with id 0.
            if (!success)
            {
                string error = string.Empty;

                StringBuilder sb = new StringBuilder();

                foreach (string err in errors)
                {
                    sb.AppendLine(err);
                }

                error = sb.ToString();

                LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Error, 0, error);
            }

            // The out value is returned whether or not serialization succeeded; nothing replaces
            // it on failure.
            return newRawConfiguration;
        }
    }
}
