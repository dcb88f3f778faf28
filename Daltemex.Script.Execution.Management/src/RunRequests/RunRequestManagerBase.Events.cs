/*
 * Raises RunRequested for each combination of changed item and token. Each overload builds the
 * matching RunRequestEventArgs constructor.
 */
using System;

using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	public partial class RunRequestManagerBase
	{
		#region RunRequested

		public event EventHandler<RunRequestEventArgs> RunRequested;
		/// <summary>
		/// Handlers run synchronously on the calling thread. When there are no subscribers the
		/// request is silently dropped.
		/// </summary>
		private void OnRunRequested(ScriptTaskDecorator task, ScriptRunMode runMode)
		{
			if (RunRequested != null)
				RunRequested(this, new RunRequestEventArgs(task, runMode));
		}

		private void OnRunRequested(ScriptTaskDecorator task, ScriptRunMode runMode, string changedItem)
		{
			if (RunRequested != null)
				RunRequested(this, new RunRequestEventArgs(task, runMode, changedItem));
		}

		private void OnRunRequested(ScriptTaskDecorator task, ScriptRunMode runMode, object token)
		{
			if (RunRequested != null)
				RunRequested(this, new RunRequestEventArgs(task, runMode, token));
		}

		private void OnRunRequested(ScriptTaskDecorator task, ScriptRunMode runMode, string changedItem, object token)
		{
			if (RunRequested != null)
				RunRequested(this, new RunRequestEventArgs(task, runMode, changedItem, token));
		}
		#endregion
	}
}
