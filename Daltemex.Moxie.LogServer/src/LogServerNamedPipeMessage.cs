using System.IO.Pipes;
using System.Security.Principal;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer.Properties;
using Daltemex.Moxie.NamedPipes;

namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// Commands that can be sent to the service named pipe.
    /// </summary>
    public enum LogServerNamedPipeMessage
    {
        /// <summary>
        /// Numeric values are what clients send over the pipe, so existing values must not be
        /// renumbered.
        /// </summary>
        StatusMessage = 0,
        ConfigRequest = 1,
        RunningStats = 2,
        ConfigurationUpdate = 3,
        RunningTime = 4,
        /// <summary>
        /// Request log configuration with stop log processing. This is initiated from NP client.
        /// </summary>
        ConfigRequestWithStopProcessing = 10,
        /// <summary>
        /// Values after RunningTime are not consecutive, and clients send them as these exact
        /// numbers.
        /// </summary>
        NewConnection = 20,
        /// <summary>
        /// The key of the answer to ConfigRequest, and of the configuration pushed when it changes.
        /// </summary>
        ConfigResponse = ConfigRequest,
        /// <summary>
        /// The key of the answer to ConfigurationUpdate (value "ACK") and to unknown requests ("NAK"): the
        /// configuration wizard reads it as its UpdateConfigurationComplete.
        /// </summary>
        ACK = 99,
        // The names the log server monitor gives the same messages.
        Status = StatusMessage,
        ConfigurationText = ConfigRequest,
        RequestCountersStatsText = RunningStats,
        GetLogServerRunnningTime = RunningTime,
    }
}
