using System;

namespace Daltemex.QuickLink.Exceptions
{
    /// <summary>
    /// A layout asked for by id does not exist.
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
