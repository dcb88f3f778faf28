using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The mail settings of the site.
    /// </summary>
    public interface ISmtpManager
    {
        SmtpConfig GetSmtpConfig();

        /// <summary>An empty password keeps the stored one.</summary>
        bool SaveSmtpConfig(SmtpConfig smtpConfig, IRequestContext context);
    }
}
