using System;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// A QuickLink database to be created already exists.
    /// </summary>
    [Serializable]
    public class DatabaseAlreadyExistsException : Exception
    {
        public DatabaseAlreadyExistsException(string message)
            : base(message)
        {
        }

        public DatabaseAlreadyExistsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
