namespace Daltemex.QuickLink.Security.Interfaces
{
    /// <summary>
    /// Copies the members of the directory groups that are QuickLink accounts from the directory.
    /// </summary>
    public interface IActiveDirectorySynchronizer
    {
        /// <summary>Throws InvalidOperationException while a synchronization is running.</summary>
        void SynchronizeNow();
    }
}
