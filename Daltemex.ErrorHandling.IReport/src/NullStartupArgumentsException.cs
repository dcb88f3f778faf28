/*
 * Serializable exception that carries only a message; the suppression silences the rule requiring
 * the standard constructor set.
 */
using System;

namespace Daltemex.ErrorHandling.IReport
{
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
    public class NullStartupArgumentsException : Exception
    {
        public NullStartupArgumentsException(string message) : base(message) { }
    }
}
