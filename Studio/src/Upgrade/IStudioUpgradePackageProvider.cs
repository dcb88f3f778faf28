using System;

namespace Daltemex.Studio.Upgrade
{
    /// <summary>
    /// Fetches the Studio's upgrade package (an .msi item of the data server) to this machine;
    /// StudioPackageAvailabilityChanged tells when LocalPackagePath is there or the fetch Failed.
    /// </summary>
    internal interface IStudioUpgradePackageProvider
    {
        string RemotePackagePath { get; }

        string LocalPackagePath { get; }

        bool Failed { get; }

        bool IsEnabled { get; }

        event EventHandler StudioPackageAvailabilityChanged;

        void Start();

        void Close();
    }
}
