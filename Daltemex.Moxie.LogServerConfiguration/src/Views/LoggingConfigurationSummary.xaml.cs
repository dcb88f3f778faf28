using System.Windows.Controls;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>The last page: the summary of the configuration that Finish sends to the log server.</summary>
    public partial class LoggingConfigurationSummary : UserControl
    {
        public LoggingConfigurationSummary()
        {
            InitializeComponent();
        }
    }
}
