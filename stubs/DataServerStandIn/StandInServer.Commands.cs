// Stand-in for the product's data server: not the real server. Commands between applications:
// a client names its application in HELLO; a command sent to an application's folder
// ("||System|Installed|name") is passed on to every connection of that application as
// EVT CMD target source commandDataType data, with the sender's folder as its source.
using System;
using System.Collections.Generic;
using System.IO;
using Daltemex.Data.Protocol;

namespace DataServerStandIn
{
    public sealed partial class StandInServer
    {
        private const string InstalledFolder = "||System|Installed|";

        private readonly Dictionary<StreamWriter, string> _Applications = new Dictionary<StreamWriter, string>();

        private void Hello(string[] request, StreamWriter from)
        {
            _Applications[from] = request.Length > 1 ? request[1] : string.Empty;
        }

        /// <summary>CMD target commandDataType data; sent to no one when the application is not connected.</summary>
        private void PassOnCommand(string[] request, StreamWriter from)
        {
            if (request.Length < 4)
            {
                throw new IndexOutOfRangeException("CMD takes a target, a command number and its data.");
            }
            string sender;
            _Applications.TryGetValue(from, out sender);
            var line = Wire.Join("EVT", "CMD", request[1], InstalledFolder + sender, request[2], request[3]);
            foreach (var client in _Applications)
            {
                if (string.Equals(InstalledFolder + client.Value, request[1], StringComparison.OrdinalIgnoreCase))
                {
                    try { client.Key.WriteLine(line); } catch (IOException) { }
                }
            }
        }
    }
}
