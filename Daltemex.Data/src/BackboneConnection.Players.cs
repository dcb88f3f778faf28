namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        private ClientLoggingConfigurationMonitor _LoggingConfigurationMonitor;

        /// <summary>
        /// The client logging agents' default configuration that the log server keeps on this data server; null while the
        /// connection is not connected.
        /// </summary>
        public ClientLoggingConfigurationMonitor LoggingConfigurationMonitor
        {
            get
            {
                if (_LoggingConfigurationMonitor == null && IsConnected && _Root != null)
                {
                    _LoggingConfigurationMonitor = new ClientLoggingConfigurationMonitor(this);
                }
                return _LoggingConfigurationMonitor;
            }
        }

        /// <summary>
        /// Whether the path lies outside the tree this connection holds (its folder is not on the data server yet), so
        /// pointers to it have to wait for it to appear.
        /// </summary>
        public bool PathIsInStrandedPaths(string path)
        {
            if (string.IsNullOrEmpty(path) || _Root == null)
            {
                return true;
            }
            return DataTree.Find(_Root, new BackboneDataPointer(path)) == null;
        }
    }
}
