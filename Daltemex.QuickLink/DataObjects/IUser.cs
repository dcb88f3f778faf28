namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A QuickLink account: a directory user, or a directory group added as one member.
    /// </summary>
    public interface IUser
    {
        long Id { get; set; }

        string DisplayName { get; set; }

        string EmailAddress { get; set; }

        string UniqueIdentifier { get; set; }

        bool IsGroup { get; set; }

        string Provider { get; set; }
    }
}
