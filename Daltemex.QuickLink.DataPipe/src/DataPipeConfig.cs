namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Connection settings of the data pipe: primary host and port, optional backup, and how this
    /// client names itself to the server. Ports are kept as text, as the settings form posts them.
    /// </summary>
    public class DataPipeConfig
    {
        public bool UseDataPipe { get; set; }
        public string ClientIdentifier { get; set; }
        public string ApplicationName { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
        public bool UseSecondary { get; set; }
        public string SecondaryHost { get; set; }
        public string SecondaryPort { get; set; }
        /// <summary>
        /// Keeps the data pipe open after the last user signs off.
        /// </summary>
        public bool StayConnected { get; set; }
    }
}
