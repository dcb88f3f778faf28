namespace Daltemex.StudioUpgradeMonitor.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The monitor's texts (Resources.resx): the window title and one message per upgrade stage
    /// (Installing takes the new version as {0}).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Daltemex.StudioUpgradeMonitor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string WindowTitle
        {
            get { return ResourceManager.GetString("WindowTitle", resourceCulture); }
        }

        internal static string DetectingAgent
        {
            get { return ResourceManager.GetString("DetectingAgent", resourceCulture); }
        }

        internal static string ShuttingDownServices
        {
            get { return ResourceManager.GetString("ShuttingDownServices", resourceCulture); }
        }

        internal static string Installing
        {
            get { return ResourceManager.GetString("Installing", resourceCulture); }
        }

        internal static string InstallCompleted
        {
            get { return ResourceManager.GetString("InstallCompleted", resourceCulture); }
        }

        internal static string StartingStudio
        {
            get { return ResourceManager.GetString("StartingStudio", resourceCulture); }
        }
    }
}
