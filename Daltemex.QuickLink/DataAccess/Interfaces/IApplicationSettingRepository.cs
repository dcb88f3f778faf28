using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The settings of the QuickLink site: mail, data pipe, news feed, logo, and the library and synchronization folders.
    /// </summary>
    public interface IApplicationSettingRepository
    {
        /// <summary>Null when no mail settings are stored.</summary>
        SmtpConfig GetSmtpConfig();

        string GetLibraryFolder();

        string GetSyncFolder();

        bool SaveLibraryFolder(MediaFolder mediaFolder);

        bool SaveSyncFolder(MediaFolder mediaFolder);

        bool SaveSmtpConfig(SmtpConfig smtpConfig);

        /// <summary>Null when no data pipe settings are stored.</summary>
        DataPipeConfig GetDataPipeConfig();

        bool SaveDataPipeConfig(DataPipeConfig dataPipeConfig);

        /// <summary>The news feed of the home page; its link is null when none is stored.</summary>
        RssFeed GetNewsRssFeed();

        bool SaveNewsRssFeed(RssFeed rssFeed);

        Branding GetBranding();

        bool SaveBranding(Branding branding);
    }
}
