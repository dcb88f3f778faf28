/*
 * Describes one queued request to run a script task in a given mode, with an optional changed-item
 * context and an opaque request token. Every constructor chains to the three-argument one, so
 * Context and RequestToken stay null unless an overload sets them.
 */
using System;

using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Execution.Management
{
	public class PendingRun
	{
		public ScriptTaskDecorator ScriptEvent { get; private set; }
		public DateTime QueuedDateTime { get; private set; }
		public ScriptRunMode RunMode { get; private set; }
		public string Context { get; private set; }
		public object RequestToken { get; private set; }

		public PendingRun(ScriptTaskDecorator scriptEvent, DateTime queuedDateTime, ScriptRunMode runMode)
		{
			ScriptEvent = scriptEvent;
			QueuedDateTime = queuedDateTime;
			RunMode = runMode;
		}

		public PendingRun(ScriptTaskDecorator scriptEvent, DateTime queuedDateTime, ScriptRunMode runMode, string context)
			: this(scriptEvent, queuedDateTime, runMode)
		{
			Context = context;
		}

		/// <summary>
		/// A bare null literal as the fourth argument binds to the string overload above, since
		/// string is more specific than object, so it sets Context and not RequestToken.
		/// </summary>
		public PendingRun(ScriptTaskDecorator scriptEvent, DateTime queuedDateTime, ScriptRunMode runMode, object requestToken)
			: this(scriptEvent, queuedDateTime, runMode)
		{
			RequestToken = requestToken;
		}

		public PendingRun(ScriptTaskDecorator scriptEvent, DateTime queuedDateTime, ScriptRunMode runMode, string context, object requestToken)
			: this(scriptEvent, queuedDateTime, runMode)
		{
			Context = context;
			RequestToken = requestToken;
		}
	}
}
