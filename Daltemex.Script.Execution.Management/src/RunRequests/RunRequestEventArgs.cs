/*
 * Carries one run request from a manager to RunRequested subscribers: the task, the run mode, the
 * changed item and an opaque token.
 */
using System;

using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	public class RunRequestEventArgs : EventArgs
	{
		public ScriptTaskDecorator Task { get; private set; }
		public ScriptRunMode RunMode { get; private set; }
		public string ChangedItem { get; private set; }
		public object RequestToken { get; private set; }

		/// <summary>
		/// The shorter constructors default ChangedItem to string.Empty and RequestToken to null.
		/// With a bare null third argument, the string overload is chosen, because string is more
		/// specific than object.
		/// </summary>
		public RunRequestEventArgs(ScriptTaskDecorator task, ScriptRunMode runMode)
			: this(task, runMode, string.Empty, null)
		{
		}

		public RunRequestEventArgs(ScriptTaskDecorator task, ScriptRunMode runMode, object requestToken)
			: this(task, runMode, string.Empty, requestToken)
		{
		}

		public RunRequestEventArgs(ScriptTaskDecorator task, ScriptRunMode runMode, string changedItem)
			: this(task, runMode, changedItem, null)
		{
		}

		public RunRequestEventArgs(ScriptTaskDecorator task, ScriptRunMode runMode, string changedItem, object requestToken)
		{
			Task = task;
			RunMode = runMode;
			ChangedItem = changedItem;
			RequestToken = requestToken;
		}
	}
}
