/*
 * Declares the contract for a script task manager. It exposes a backbone connection, an execution
 * thread, an enabled switch, the script tasks and the pending manual run requests. Its events
 * report each stage of a script event run, and manual requests whose event or script cannot be
 * found; it also offers shutdown and cancellation of long-running script execution.
 */
using System;
using System.Threading;

using Daltemex.BackboneShared;
using Daltemex.Data;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
	public interface IScriptTaskManager
	{
		BackboneConnection Connection { get; }
		Thread ExecutionThread { get; }
		bool IsEnabled { get; set; }
		ManualRunRequestDecoratorCollection ManualRunRequests { get; }

		event EventHandler<ManualScriptEventNotFoundEventArgs> ManualScriptEventNotFound;
		event EventHandler<ManualScriptEventScriptNotFoundEventArgs> ManualScriptEventScriptNotFound;
		event EventHandler<ManualScriptEventRunEndEventArgs> ManualScriptEventRunEnded;

		void Shutdown();

		event EventHandler<ScriptEventRunFailedEventArgs> ScriptRunFailed;
		event EventHandler<ScriptEventRunEndEventArgs> ScriptEventRunEnded;
		event EventHandler<ScriptEventRunStartEventArgs> ScriptEventRunStarted;
		event EventHandler<ScriptEventEventArgs> ScriptEventRunStarting;
		event EventHandler<ScriptEventRunEndEventArgs> ScriptEventRunSucceeded;

		ScriptTaskDecoratorCollection ScriptTasks { get; }

		void CancelLongRunningScriptExecution();
	}
}
