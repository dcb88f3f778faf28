using System;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// A content item asked for by id does not exist.
    /// </summary>
    [Serializable]
    public class ContentNotFoundException : Exception
    {
        public ContentNotFoundException(string message)
            : base(message)
        {
        }
    }
}
