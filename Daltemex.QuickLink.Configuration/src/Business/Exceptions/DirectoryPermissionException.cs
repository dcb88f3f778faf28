using System;

namespace Daltemex.QuickLink.Configuration.Business.Exceptions
{
    /// <summary>
    /// Rights on a folder could not be checked or given.
    /// </summary>
    [Serializable]
    public class DirectoryPermissionException : Exception
    {
        public DirectoryPermissionException(string message)
            : base(message)
        {
        }

        public DirectoryPermissionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
