using System;
using System.Globalization;

namespace Daltemex.Data
{
    /// <summary>
    /// Commands between applications: the data server passes a command sent to an application
    /// (its folder "||System|Installed|name") on to that application's connections, with the
    /// sender's folder as its source.
    /// </summary>
    public partial class BackboneConnection
    {
        /// <summary>Raised on Dispatcher when another application sends this one a command.</summary>
        public event EventHandler<CommandReceivedEventArgs> CommandReceived;

        /// <summary>Sends the command and its data to the application through the data server.</summary>
        public void SendCommand(IApplicationIdentifier application, int commandDataType, string data)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            _Channel.Request("CMD", application.ToString(), commandDataType.ToString(CultureInfo.InvariantCulture), data ?? string.Empty);
        }

        /// <summary>A command event: CMD target source commandDataType data.</summary>
        private void OnCommand(string[] fields)
        {
            int commandDataType;
            if (fields.Length < 5 || !int.TryParse(fields[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out commandDataType))
            {
                return;
            }
            CommandReceived?.Invoke(this, new CommandReceivedEventArgs(new ApplicationIdentifier(fields[2]), commandDataType, fields[4]));
        }
    }
}
