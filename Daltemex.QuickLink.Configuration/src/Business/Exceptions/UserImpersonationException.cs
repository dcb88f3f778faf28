using System;

namespace Daltemex.QuickLink.Configuration.Business.Exceptions
{
    /// <summary>
    /// An account could not be signed in to act as it.
    /// </summary>
    [Serializable]
    public class UserImpersonationException : Exception
    {
        public UserImpersonationException(string message)
            : base(message)
        {
        }

        public UserImpersonationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
