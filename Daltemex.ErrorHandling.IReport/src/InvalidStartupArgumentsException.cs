using System;

namespace Daltemex.ErrorHandling.IReport
{
    // By having a custom exception for this, we can let the main
    // code catch only it, without having to worry about generic
    // exceptions
    // Source: <https://msdn.microsoft.com/en-us/library/87cdya3t.aspx>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
    public class InvalidStartupArgumentsException : Exception
    {
        /// <summary>
        /// Only the message constructor exists, so the standard constructor set is deliberately
        /// suppressed by the attribute above.
        /// </summary>
        public InvalidStartupArgumentsException(string message) : base(message) { }
    }
}
