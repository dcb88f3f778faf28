namespace Daltemex.Data
{
    public partial class ClientLoggingConfigurationMonitor
    {
        /// <summary>Whether new content is logged by default (the published configuration's setting; false while there is none).</summary>
        public bool DefaultContentLoggingProperty
        {
            get
            {
                var configuration = CurrentClientLoggingAgentConfiguration;
                return configuration != null && configuration.DefaultContentLoggingSetting;
            }
        }
    }
}
