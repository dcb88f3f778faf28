namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The pages users visited.
    /// </summary>
    public interface IPageVisitManager
    {
    }
}
