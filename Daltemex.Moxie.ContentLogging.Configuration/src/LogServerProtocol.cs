namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Represents the protocol to use for communications with the LogServer.
    /// </summary>
    public enum LogServerProtocol : int
    {
        /// <summary>
        /// Default. Should neve be the case for any Log Server communication.
        /// </summary>
        None = 0,

        /// <summary>
        /// Use HTTP protocol for communication with the Log Server. 
        /// </summary>
        Http = 1,

        /// <summary>
        /// Use HTTPS protocol for communication with the Log Server. 
        /// </summary>
        Https = 2
    }
}
