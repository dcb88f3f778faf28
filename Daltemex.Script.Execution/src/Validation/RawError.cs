/*
 * Stores every argument of one error report unchanged. Later code can then inspect the severity,
 * code and span, not just a preformatted string.
 */
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Daltemex.Script.Execution.Validation
{
    public class RawError
    {
        #region Properties
        public ScriptSource Source { get; private set; }
        public string Message { get; private set; }
        public SourceSpan Span { get; private set; }
        public int ErrorCode { get; private set; }
        public Severity Severity { get; private set; }

        #endregion

        #region Constructors
        /// <summary>
        /// The setters are private, so the values fixed here cannot change after construction.
        /// </summary>
        public RawError(ScriptSource source, string message, SourceSpan span, int errorCode, Severity severity)
        {
            this.Source = source;
            this.Message = message;
            this.Span = span;
            this.ErrorCode = errorCode;
            this.Severity = severity;
        }
        #endregion

    }
}
