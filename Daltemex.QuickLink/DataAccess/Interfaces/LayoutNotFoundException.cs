using System;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// A layout (or a zone) asked for by id does not exist.
    /// </summary>
    [Serializable]
    public class LayoutNotFoundException : Exception
    {
        public LayoutNotFoundException(string message)
            : base(message)
        {
        }
    }
}
