/*
 * Holds one script task's text, id, event, requester, context and manual mode. All of these are
 * set only through the constructors, except ScriptText, which code in this assembly may replace.
 */
using Daltemex.Script.RunRequests;
using System;

namespace Daltemex.ScriptClientExtension
{
    public class UnwrappedScriptTask
    {
        public string ScriptText { get; internal set; }

        public ScriptEvent Event { get; private set; }

        public string Id { get; private set; }

        public string Requester { get; private set; }

        public ScriptManualModeType ManualMode { get; private set; }

        public string Context { get; private set; }

        /// <summary>
        /// Rejects null text, id or event, but lets empty strings through; Requester and Context
        /// stay null and ManualMode is None.
        /// </summary>
        public UnwrappedScriptTask(string scriptText, string id, ScriptEvent scriptEvent)
        {
            if (scriptText == null)
            {
                throw new ArgumentNullException(nameof(scriptText));
            }

            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (scriptEvent == null)
            {
                throw new ArgumentNullException(nameof(scriptEvent));
            }

            Id = id;
            Event = scriptEvent;
            ScriptText = scriptText;
            ManualMode = ScriptManualModeType.None;
        }

        /// <summary>
        /// The chained constructor runs its null checks first, so bad text, id or event throws
        /// before anything is set; context and requester may be null.
        /// </summary>
        public UnwrappedScriptTask(string scriptText, string id, ScriptEvent scriptEvent, string context, string requester, ScriptManualModeType manualMode) : this(scriptText, id, scriptEvent)
        {
            Context = context;
            Requester = requester;
            ManualMode = manualMode;
        }
    }
}
