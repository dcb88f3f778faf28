namespace Daltemex.QuickLink.ConnectionStrings
{
    /// <summary>
    /// A database connection string and the key the shared connection for it is kept under.
    /// </summary>
    public interface IQuickLinkConnectionString
    {
        string GetConnectionString();

        string ConnectionKey { get; }
    }
}
