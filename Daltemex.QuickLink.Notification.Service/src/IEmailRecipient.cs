namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Someone a notice is mailed to.
    /// </summary>
    public interface IEmailRecipient
    {
        string DisplayName { get; }

        string EmailAddress { get; }

        string UniqueIdentifier { get; }
    }
}
