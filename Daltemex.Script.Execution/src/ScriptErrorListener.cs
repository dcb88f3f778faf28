/*
 * Collects every error reported to this listener as one formatted text line, keeping only the span
 * and message. Callers read the errors as a copied array, a count, or a single newline-joined
 * string.
 */
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using System.Collections.Generic;

namespace Daltemex.Script.Execution
{
    public class ScriptErrorListener : ErrorListener
    {
        #region Fields
        private readonly List<string> _Errors = new List<string>();
        #endregion

        #region Properties

        public string[] Errors
        {
            get
            {
                // ToArray returns a fresh copy on each read, so callers cannot change the internal
                // list.
                return _Errors.ToArray();
            }
        }

        public int NumberOfErrors
        {
            get
            {
                return _Errors.Count;
            }
        }

        #endregion

        #region Methods

        public override void ErrorReported(ScriptSource source, string message, SourceSpan span, int errorCode, Severity severity)
        {
            // The severity, error code and source are discarded. Only the span's start and end,
            // followed by the message, survive.
            string errorMsg = string.Format("(From {0} to {1}) : ", span.Start, span.End);
            errorMsg += message;
            _Errors.Add(errorMsg);
        }

        public override string ToString()
        {
            // Returns an empty string when no error has been reported.
            return string.Join(System.Environment.NewLine, Errors);
        }
        #endregion
    }
}
