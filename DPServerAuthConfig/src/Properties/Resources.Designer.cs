namespace DPServerAuthConfig.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The program's texts (Resources.resx).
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
                    resourceMan = new ResourceManager("DPServerAuthConfig.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Startup message when Windows 10, .NET 4.5 or PowerShell 5 is missing; {0}..{4} are line breaks.
        /// </summary>
        internal static string MissingPrerequisites
        {
            get { return ResourceManager.GetString("MissingPrerequisites", resourceCulture); }
        }

        internal static string MissingPrerequisitesTitle
        {
            get { return ResourceManager.GetString("MissingPrerequisitesTitle", resourceCulture); }
        }

        internal static string ConfirmDeleteMessage
        {
            get { return ResourceManager.GetString("ConfirmDeleteMessage", resourceCulture); }
        }

        internal static string ConfirmDeleteTitle
        {
            get { return ResourceManager.GetString("ConfirmDeleteTitle", resourceCulture); }
        }

        /// <summary>
        /// Start of a client certificate's subject, followed by " [friendly name]".
        /// </summary>
        internal static string DaltemexClient
        {
            get { return ResourceManager.GetString("DaltemexClient", resourceCulture); }
        }
    }
}
