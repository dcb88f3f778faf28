/*
 * Declares a source of run requests: it raises RunRequested, owns a set of script tasks and an
 * enabled switch, and takes notifications as a task run is queued, starts and ends, each with an
 * opaque token.
 */
using System;

using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	public interface IRunRequestManager
	{
		event EventHandler<RunRequestEventArgs> RunRequested;

		bool IsEnabled { get; set; }

		ScriptTaskDecoratorCollection ScriptTasks { get; }
		void NotifyScriptTaskRunQueued(ScriptTaskDecorator scriptTask, object token);
		void NotifyScriptTaskRunStarted(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, object token);
		void NotifyScriptTaskRunEnded(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, DateTime? runEndDateTime, object token);
	}
}
