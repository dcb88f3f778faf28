using System.Collections.Generic;
using Daltemex.Backbone;

namespace Daltemex.Data
{
    /// <summary>
    /// The backbone's requests of a connection: the applications registered with the data
    /// server (APPS, answered five fields an application: name, whether it is the data server,
    /// its rule on permissions, its queue and its ComputerAliasXml) and commands posted to a
    /// queue of the data server (POST queue command item value ..., answered with the command's
    /// answer fields).
    /// </summary>
    public partial class BackboneConnection
    {
        /// <summary>The applications registered with the data server.</summary>
        public List<TelvidorRegisteredApplicationData> RequestRegisteredApplications()
        {
            var answer = _Channel.Request("APPS");
            var applications = new List<TelvidorRegisteredApplicationData>();
            for (int i = 0; i + 4 < answer.Length; i += 5)
            {
                bool usePermissions;
                bool.TryParse(answer[i + 2], out usePermissions);
                applications.Add(new TelvidorRegisteredApplicationData
                {
                    ApplicationName = answer[i],
                    IsDataServer = answer[i + 1],
                    UsePermissions = usePermissions,
                    Queue = answer[i + 3],
                    ComputerAliasXml = answer[i + 4]
                });
            }
            return applications;
        }

        /// <summary>
        /// Posts the command with its data to the queue of the data server and gives the answer.
        /// A refused command raises DataServerRefusedException.
        /// </summary>
        public string[] PostCommand(string destinationQueue, string command, IEnumerable<ITelvidorCommandData> commandData)
        {
            var fields = new List<string> { "POST", destinationQueue, command };
            if (commandData != null)
            {
                foreach (var data in commandData)
                {
                    fields.Add(data.Item);
                    fields.Add(data.Value);
                }
            }
            return _Channel.Request(fields.ToArray());
        }
    }
}
