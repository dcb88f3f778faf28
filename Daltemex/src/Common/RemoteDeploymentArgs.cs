/*
 * Builds the msiexec command line that installs an upgrade package silently. The client type picks
 * the component name used in the log file name and any extra MSI properties. As a side effect it
 * creates a System log folder under the common application data folder, so calling it touches the
 * file system even though it only returns a string.
 */
using System;
using System.IO;
using Daltemex.Common.Properties;

namespace Daltemex.Common
{
    /// <summary>
    /// Helper methods for building remote deployment installer arguments.
    /// </summary>
    public class RemoteDeploymentArgs
    {
        /// <summary>
        /// Builds the MSI arguments for the provided client type.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="locationPath">The location path.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">locationPath</exception>
        public string BuildMSIArguments(Client client, string locationPath)   
        {
            // An empty path is rejected with the same exception type as a null one.
            if (string.IsNullOrEmpty(locationPath))
                throw new ArgumentNullException(nameof(locationPath));
            
            const string quietAndNoReboot = "/i";
            string finalArgs = "REBOOT=REALLYSUPPRESS ALLUSERS=1";

            var logDir = string.Format(@"{0}{1}Daltemex\System\", 
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"\");

            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);

            // A client value the switch does not handle leaves this empty, so the log file name
            // then starts with " Upgrade".
            var componentName = string.Empty;
            switch (client)
            {
                case Client.Player:
                    componentName = Resources.Client_Player;
                    finalArgs = $"{finalArgs} LAUNCHRDC=1";
                    break;
                case Client.Studio:
                    componentName = Resources.Client_Studio;
                    break;
                case Client.DataPipeServer:
                    componentName = Resources.Client_DataPipe3Server;
                    break;
            }
            // /l*v asks for verbose logging of everything to the quoted file, whose name ends with
            // the current local date in yyyy-MM-dd form, so runs on the same day produce the same
            // log name.
            var logFile = $@"/l*v ""{logDir}{componentName} Upgrade {DateTime.Now.ToString("yyyy-MM-dd")}.log""";
            return $@"{quietAndNoReboot} ""{locationPath}"" /quiet {finalArgs} {logFile}";
        }
    }
}
