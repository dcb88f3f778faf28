using System;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// The QuickLink databases are in no known state.
    /// </summary>
    [Serializable]
    public class UnkownDatabaseStateException : Exception
    {
        public UnkownDatabaseStateException(string message)
            : base(message)
        {
        }

        public UnkownDatabaseStateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
