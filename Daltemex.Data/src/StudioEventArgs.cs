using System;

namespace Daltemex.Data
{
    /// <summary>
    /// The data server's answer to this client's registration (LocalBackboneServer.DataServerRegistrationChallenge):
    /// the message it gave and whether the agent takes its connection from an alias file (which the user cannot
    /// change from the application).
    /// </summary>
    public class DataServerConnectResponseDataArgs : EventArgs
    {
        public DataServerConnectResponseDataArgs(string lastRegistrationMessage, bool agentUsesAliasXmlFile)
        {
            LastRegistrationMessage = lastRegistrationMessage;
            AgentUsesAliasXmlFile = agentUsesAliasXmlFile;
        }

        public string LastRegistrationMessage { get; private set; }

        public bool AgentUsesAliasXmlFile { get; private set; }
    }

    /// <summary>
    /// The data server behind the connection changed (LocalBackboneServer.DataServerChangeDetected): the value that
    /// told the servers apart before and now, and whether the local data must be dropped (another server, not a
    /// fail-over of the same one).
    /// </summary>
    public class DataServerHasChangedArgs : EventArgs
    {
        public DataServerHasChangedArgs(string oldIndicatorValue, string newIndicatorValue, bool requiresRestart)
        {
            OldIndicatorValue = oldIndicatorValue;
            NewIndicatorValue = newIndicatorValue;
            RequiresRestart = requiresRestart;
        }

        public string OldIndicatorValue { get; private set; }

        public string NewIndicatorValue { get; private set; }

        public bool RequiresRestart { get; private set; }
    }

    /// <summary>The state of the dedicated data pipe's client (LocalBackboneServer.DedicatedDataPipeClientComponentStateChanges).</summary>
    public class DedicatedDataPipeClientComponentStateArgs : EventArgs
    {
        public DedicatedDataPipeClientComponentStateArgs(bool usingDedicatedDataPipe, bool isConnectedToDedicatedDataPipe, int dedicatedDataPipePort)
        {
            UsingDedicatedDataPipe = usingDedicatedDataPipe;
            IsConnectedToDedicatedDataPipe = isConnectedToDedicatedDataPipe;
            DedicatedDataPipePort = dedicatedDataPipePort;
        }

        public bool UsingDedicatedDataPipe { get; private set; }

        public bool IsConnectedToDedicatedDataPipe { get; private set; }

        public int DedicatedDataPipePort { get; private set; }
    }
}
