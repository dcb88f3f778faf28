using System;
using System.Globalization;

namespace Daltemex.Data
{
    /// <summary>A command another application sent to this one through the data server.</summary>
    public class CommandReceivedEventArgs : EventArgs
    {
        public CommandReceivedEventArgs(IApplicationIdentifier commandSource, int commandDataType, string data)
        {
            CommandSource = commandSource;
            CommandDataType = commandDataType;
            Data = data;
        }

        /// <summary>The application that sent the command.</summary>
        public IApplicationIdentifier CommandSource { get; private set; }

        /// <summary>The kind of command (the receiver's own command numbers).</summary>
        public int CommandDataType { get; private set; }

        public string Data { get; private set; }
    }

    public partial class BackboneConnection
    {
        /// <summary>Raised (on the dispatcher) for each command sent to this application's folder.</summary>
        public event EventHandler<CommandReceivedEventArgs> CommandReceived;

        /// <summary>
        /// Sends a command to the application whose folder is targetFolder (e.g.
        /// "||System|Installed|ScriptEngine") through the data server.
        /// </summary>
        public void SendCommand(string targetFolder, int commandDataType, string data)
        {
            _Channel.Request("CMD", targetFolder, ApplicationRemoteFolderLocator ?? string.Empty,
                commandDataType.ToString(CultureInfo.InvariantCulture), data ?? string.Empty);
        }

        /// <summary>Sends a command to the application through the data server (the script manager's, 055, carry no data).</summary>
        public void SendCommand(IApplicationIdentifier application, int commandDataType, string data = "")
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            SendCommand(application.ToString(), commandDataType, data);
        }

        /// <summary>EVT CMD target source type data: raised when the target is this application's folder.</summary>
        private void OnCommand(string[] fields)
        {
            int type;
            if (fields.Length < 5 || !string.Equals(fields[1], ApplicationRemoteFolderLocator, StringComparison.OrdinalIgnoreCase)
                || !int.TryParse(fields[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out type))
            {
                return;
            }
            CommandReceived?.Invoke(this, new CommandReceivedEventArgs(new ApplicationIdentifier(fields[2]), type, fields[4]));
        }
    }
}
