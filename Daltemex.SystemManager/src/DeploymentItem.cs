using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// The remote upgrade last given (the deploy dialog starts from it) and its hand-over to the players: each selected
    /// player gets the deployment in its "Settings|Deployments" item (MoxieFolderItem.PlayerDeployment), which the
    /// player's computer reads to run the installer:
    /// &lt;Deployment id="..." path="installer locator" arguments="..." useCredentials="true" user="..." domain="..." data="..." /&gt;
    /// (user, domain and data only with useCredentials).
    /// </summary>
    public static class DeploymentItem
    {
        /// <summary>The installer's locator on the data server.</summary>
        public static string DeployItemPath { get; set; }

        /// <summary>The installer's arguments.</summary>
        public static string DeployArgs { get; set; }

        public static string DeployUser { get; set; }

        public static string DeployDomain { get; set; }

        /// <summary>The user's password.</summary>
        public static string DeployData { get; set; }

        /// <summary>Whether the installer runs as the user given rather than the player's own account.</summary>
        public static bool UseCredentials { get; set; }

        /// <summary>
        /// Gives each selected player (those of the applications that are players) the deployment; gives the number
        /// handed over. The applications are the module's, which the selection is taken from.
        /// </summary>
        public static int DeployToSelectedPlayers(IEnumerable<MoxieFolderItem> applications, List<MoxieFolderItem> selectedApplications, bool useCredentials)
        {
            if (applications == null || selectedApplications == null || string.IsNullOrEmpty(DeployItemPath))
            {
                return 0;
            }
            var players = selectedApplications.Where(s => applications.Contains(s)).ToList();
            var deployment = GetDeploymentXml(Guid.NewGuid(), useCredentials);
            foreach (var player in players)
            {
                player.PlayerDeployment = deployment;
            }
            return players.Count;
        }

        /// <summary>The deployment record of the current settings.</summary>
        public static string GetDeploymentXml(Guid id, bool useCredentials)
        {
            var element = new XElement("Deployment",
                new XAttribute("id", id.ToString("D", CultureInfo.InvariantCulture)),
                new XAttribute("path", DeployItemPath ?? string.Empty),
                new XAttribute("arguments", DeployArgs ?? string.Empty),
                new XAttribute("useCredentials", useCredentials));
            if (useCredentials)
            {
                element.Add(new XAttribute("user", DeployUser ?? string.Empty),
                    new XAttribute("domain", DeployDomain ?? string.Empty),
                    new XAttribute("data", DeployData ?? string.Empty));
            }
            return element.ToString(SaveOptions.DisableFormatting);
        }
    }
}
