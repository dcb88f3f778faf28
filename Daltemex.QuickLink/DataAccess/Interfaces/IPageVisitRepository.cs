namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The pages a user visited.
    /// </summary>
    public interface IPageVisitRepository
    {
    }
}
