/*
 * Contract for building an email about modified options, with one flag per configuration area.
 */
namespace Daltemex.QuickLink.Notification
{
    public interface IOptionChangeNotifier
    {
        bool BuildEmail(IRequestContext context, bool dataPipeConfigModified, bool smtpConfigModified, bool rssFeedModified, bool brandingModified);
    }
}
