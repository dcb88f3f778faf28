using System;

namespace Daltemex.Data
{
    /// <summary>
    /// A command another application sent this application through the data server
    /// (BackboneConnection.CommandReceived): who sent it, its command number and its data.
    /// </summary>
    public class CommandReceivedEventArgs : EventArgs
    {
        public CommandReceivedEventArgs(IApplicationIdentifier commandSource, int commandDataType, string data)
        {
            CommandSource = commandSource;
            CommandDataType = commandDataType;
            Data = data;
        }

        /// <summary>The application that sent the command; answers go back to it with SendCommand.</summary>
        public IApplicationIdentifier CommandSource { get; private set; }

        public int CommandDataType { get; private set; }

        public string Data { get; private set; }
    }
}
