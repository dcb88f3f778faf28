namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// QuickLink users and their directory accounts.
    /// </summary>
    public interface IUserManager
    {
    }
}
