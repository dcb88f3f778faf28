/*
 * Represents a run that has started: the constructor copies the script event, queued time, run
 * mode, context and request token from a pending run, then adds the running task, its runner and a
 * run token.
 */
using System.Threading.Tasks;
using System;

namespace Daltemex.Script.Execution.Management
{
	public class ActiveRun : PendingRun
	{
		public Task Task { get; private set; }
		public ScriptItemRunner ScriptItemRunner { get; private set; }
		public Guid RunToken { get; private set; }

		public ActiveRun(PendingRun pendingRun, Task task, ScriptItemRunner scriptItemRunner, Guid runToken) :
			base(pendingRun.ScriptEvent, pendingRun.QueuedDateTime, pendingRun.RunMode, pendingRun.Context, pendingRun.RequestToken)
		{
			Task = task;
			ScriptItemRunner = scriptItemRunner;
			RunToken = runToken;
		}
	}
}
