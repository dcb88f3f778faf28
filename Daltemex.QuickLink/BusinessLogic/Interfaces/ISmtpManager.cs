using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The mail settings of the site.
    /// </summary>
    public interface ISmtpManager
    {
        SmtpConfig GetSmtpConfig();
    }
}
