using System;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// The QuickLink databases do not exist.
    /// </summary>
    [Serializable]
    public class DatabaseNotFoundException : Exception
    {
        public DatabaseNotFoundException(string message)
            : base(message)
        {
        }

        public DatabaseNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
