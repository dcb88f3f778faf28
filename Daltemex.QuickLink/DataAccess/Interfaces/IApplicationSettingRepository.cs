using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The settings of the QuickLink site: mail settings and the library and synchronization folders.
    /// </summary>
    public interface IApplicationSettingRepository
    {
        /// <summary>Null when no mail settings are stored.</summary>
        SmtpConfig GetSmtpConfig();

        string GetLibraryFolder();

        string GetSyncFolder();

        bool SaveLibraryFolder(MediaFolder mediaFolder);

        bool SaveSyncFolder(MediaFolder mediaFolder);
    }
}
