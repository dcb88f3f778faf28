// Stand-in for the product's data server: not the real server. The backbone's requests: the
// applications registered with it (APPS: itself only, the "Data Server", with its rule on
// permissions) and commands posted to its queues (POST queue command item value ...): the
// credentials of a login are checked at its login queue, licences are always refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Daltemex.Data.Protocol;

namespace DataServerStandIn
{
    public sealed partial class StandInServer
    {
        private const string LoginQueue = @"\daltemex.ds_login";

        // The items of a LoginCredentials command, as the login dialog (038) posts them.
        private const string DomainItem = "491C68D7-5401-4d05-9B51-79ED5AC8A7BF";
        private const string UsernameItem = "8632E7CD-B99A-43fa-BD58-FD8D67316286";
        private const string UseWindowsAuthenticationItem = "CF28CD83-1BE1-41c4-B06E-DB90AAD74E04";

        /// <summary>Whether users must log in (the data server's permissions); off by default.</summary>
        public bool UsePermissions { get; set; }

        /// <summary>The answer to a backbone request; null for a request that is none.</summary>
        private string HandleBackbone(string[] request)
        {
            switch (request[0])
            {
                case "APPS":
                    var machine = Environment.MachineName;
                    var port = Port.ToString(CultureInfo.InvariantCulture);
                    var alias = new XElement("ComputerAlias", new XAttribute("Name", machine), new XAttribute("Address", machine),
                        new XElement("ProgramAlias", new XAttribute("Name", "Data Server"), new XAttribute("Queue", port)));
                    return Wire.Join("OK", "Data Server", "true", UsePermissions ? "true" : "false", port, alias.ToString(SaveOptions.DisableFormatting));
                case "POST":
                    return Post(request[1], request[2], request);
                default:
                    return null;
            }
        }

        private string Post(string destination, string command, string[] request)
        {
            var data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 3; i + 1 < request.Length; i += 2)
            {
                data[request[i]] = request[i + 1];
            }
            if (command == "LoginCredentials" && destination.EndsWith(LoginQueue, StringComparison.OrdinalIgnoreCase))
            {
                return Wire.Join("OK", TakesLogin(data) ? "true" : "false");
            }
            if (command == "LicenseInformation")
            {
                return Wire.Join("REFUSED", "This data server stand-in grants no licence and takes no registration.");
            }
            return Wire.Join("ERR", "No queue '" + destination + "' takes " + command + ".");
        }

        /// <summary>
        /// Without permissions every login is taken. With them, the stand-in has no directory to
        /// check a password against: it takes only a Windows-authentication login of the account
        /// it runs under.
        /// </summary>
        private bool TakesLogin(IDictionary<string, string> data)
        {
            if (!UsePermissions)
            {
                return true;
            }
            string domain, username, useWindows;
            bool windows;
            data.TryGetValue(DomainItem, out domain);
            data.TryGetValue(UsernameItem, out username);
            data.TryGetValue(UseWindowsAuthenticationItem, out useWindows);
            return bool.TryParse(useWindows, out windows) && windows
                && string.Equals(username, Environment.UserName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(domain, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
