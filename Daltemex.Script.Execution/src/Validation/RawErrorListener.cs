/*
 * Keeps each reported error as a RawError in arrival order, retaining every field of the report.
 */
using System.Collections.Generic;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Daltemex.Script.Execution.Validation
{
    public class RawErrorListener : ErrorListener
    {
        #region Fields
        private readonly List<RawError> _Errors = new List<RawError>();
        #endregion

        #region Properties

        public RawError[] Errors
        {
            get
            {
                // Takes a snapshot on each read, so reports that arrive later never appear in an
                // array already returned.
                return _Errors.ToArray();
            }
        }
        #endregion

        #region Methods

        public override void ErrorReported(ScriptSource source, string message, SourceSpan span, int errorCode, Severity severity)
        {
            _Errors.Add(new RawError(source, message, span, errorCode, severity));
        }

        #endregion
    }
}
