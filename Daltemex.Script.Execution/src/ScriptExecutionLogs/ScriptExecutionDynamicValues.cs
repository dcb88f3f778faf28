/*
 * Gathers text details about one script run and exposes them as content-log key/value pairs. The
 * constructor starts every property as an empty string, so a field the caller never sets is logged
 * as empty rather than null. GetValues builds a fresh array on each call from the current property
 * values. It emits fifteen pairs in a fixed order, each keyed by its property's name and typed as
 * Text. Callers fill in whichever properties apply, then call GetValues when the log entry is
 * written.
 */
using System.Collections.Generic;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Script.Execution.ScriptExecutionLogs
{
    
    public class ScriptExecutionDynamicValues
    {
        public string ScriptDescription { get; set; }
        public string Item { get; set; }
        public string ItemName { get; set; }
        public string Subject { get; set; }
        public string Script { get; set; }
        public string Task { get; set; }
        public string TaskName { get; set; }
        /// <summary>
        /// Exception and Errors are stored as already formatted text, not as exception or
        /// collection objects.
        /// </summary>
        public string Exception { get; set; }
        public string Errors { get; set; }
        public string RunDetails { get; set; }

        public string ScriptEngine { get; set; }
        public string ScriptEngineHostName { get; set; }

        public string DebugLines { get; set; }
        public string Variables { get; set; }
        public string ChangedBackboneDataItem { get; set; }


        /// <summary>
        /// This only sets initial values. A caller can still assign null to any property before
        /// GetValues runs.
        /// </summary>
        public ScriptExecutionDynamicValues()
        {
            ScriptDescription = string.Empty;
            Item = string.Empty;
            ItemName = string.Empty;
            Subject = string.Empty;
            Script = string.Empty;
            Task = string.Empty;
            TaskName = string.Empty;
            Exception = string.Empty;
            Errors = string.Empty;
            RunDetails = string.Empty;
            ScriptEngine = string.Empty;
            ScriptEngineHostName = string.Empty;
            DebugLines = string.Empty;
            Variables = string.Empty;
            ChangedBackboneDataItem = string.Empty;
        }

        /// <summary>
        /// A property changed after this call does not alter the array already returned; calling
        /// again picks up the change. Every entry is Text, and each key is the literal property
        /// name, so renaming a property here leaves its log key unchanged.
        /// </summary>
        public IContentLogKeyValuePair[] GetValues()
        {
            return new List<IContentLogKeyValuePair>
            {
                new ContentLogKeyValuePair( "ScriptDescription", ScriptDescription, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Item", Item, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "ItemName", ItemName, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Subject", Subject, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Script", Script, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Task", Task, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "TaskName", TaskName, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Exception", Exception, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Errors", Errors, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "RunDetails", RunDetails, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "ScriptEngine", ScriptEngine, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "ScriptEngineHostName", ScriptEngineHostName, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "DebugLines", DebugLines, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "Variables", Variables, LogKeyValuePairDataType.Text ),
                new ContentLogKeyValuePair( "ChangedBackboneDataItem", ChangedBackboneDataItem, LogKeyValuePairDataType.Text )
            }.ToArray();
        }
    }
}
