using System;
using System.Globalization;

namespace Daltemex.Data
{
    /// <summary>
    /// Names a data server: its machine (Name) and its port (QueueName, the server's
    /// communications port). Shown as "name:port".
    /// </summary>
    public partial class BackboneServerIdentifier
    {
        public static readonly BackboneServerIdentifier Empty = new BackboneServerIdentifier(string.Empty, string.Empty);

        /// <summary>The data server of this machine at the configured port.</summary>
        public static BackboneServerIdentifier Local
        {
            get { return new BackboneServerIdentifier("127.0.0.1", LocalBackboneServer.ConfiguredDataServerPort.ToString(CultureInfo.InvariantCulture)); }
        }

        public BackboneServerIdentifier(string name, string queueName)
        {
            Name = name ?? string.Empty;
            QueueName = queueName ?? string.Empty;
        }

        public string Name { get; private set; }

        public string QueueName { get; private set; }

        public bool IsEmpty
        {
            get { return Name.Length == 0 || Port <= 0; }
        }

        /// <summary>The TCP port of the server; 0 when QueueName is not a port number.</summary>
        public int Port
        {
            get
            {
                int port;
                return int.TryParse(QueueName, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) && port > 0 && port < 65536 ? port : 0;
            }
        }

        public override string ToString()
        {
            return IsEmpty ? string.Empty : Name + ":" + QueueName;
        }

        public override bool Equals(object obj)
        {
            var other = obj as BackboneServerIdentifier;
            return other != null && string.Equals(other.Name, Name, StringComparison.OrdinalIgnoreCase) && other.QueueName == QueueName;
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name) ^ QueueName.GetHashCode();
        }
    }
}
