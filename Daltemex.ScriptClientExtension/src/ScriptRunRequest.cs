using System;
using System.Text;
using System.Threading;
using Daltemex.Configuration;

namespace Daltemex.ScriptClientExtension
{
	public class ScriptRunRequest
	{
		/// <summary>
		/// How the script should be run 
		/// </summary>
		public Daltemex.Script.RunRequests.ScriptRunMode RunMode { get; private set; }

		/// <summary>
		/// Unique only within the requester that assigned it; ManualRunRequester keys its active
		/// requests by it.
		/// </summary>
		public long Id { get; private set; }

		/// <summary>
		/// What we know about teh task
		/// </summary>
		public string TaskId { get; private set; }

		/// <summary>
		/// RunRequester
		/// </summary>
		internal RunRequester Requestor { get; set; }

		/// <summary>
		/// Current state of the request
		/// </summary>
		public Daltemex.Script.Decorators.ScriptEventStatus Status { get; set; }

		/// <summary>
		/// The actual script text
		/// </summary>
		public string ScriptText { get; set; }


		public ScriptManualModeType ManualMode { get; set; }

		/// <summary>
		/// Cursor state of the script so things like transitions can be applied (Appled AFTER run)
		/// </summary>
		public string Context { get; internal set; }


		/// <summary>
		/// Something added by the StateManager to return back to it when the requests completed. Opaque to pretty much everyone else.
		/// </summary>
		public object RequestToken { get; internal set; }

		/// <summary>
		/// Where the script came from
		/// </summary>
		public string ScriptPath { get; set; }

		/// <summary>
		/// When this was placed on the queue
		/// </summary>
		public DateTime QueuedDateTime { get; internal set; }

		/// <summary>
		/// When execution was begun
		/// </summary>
		public DateTime? RunStartDateTime { get; set; }

		/// <summary>
		/// When the request completed
		/// </summary>
		public DateTime? RunEndDateTime { get; set; }

		/// <summary>
		/// The object that stores debug, error and pres output
		/// </summary>
		public ScriptExecutionOutput Output { get; internal set; }

		/// <summary>
		/// If the script run compled okay
		/// </summary>
		public bool RunSuccessful { get; internal set; }
		/// <summary>
		/// What the execution engine echoed to the error stream
		/// </summary>
		public string ErrorOutput { get; internal set; }
		
		public CancellationTokenSource ScriptRunCancellationSource { get; set;}

		public ScriptRunRequest(long id, string taskId, Daltemex.Script.RunRequests.ScriptRunMode runMode)
		{
			// Only taskId is checked; id and run mode may take any value.
			if(taskId == null)
			{
				throw new ArgumentNullException(nameof(taskId));
			}
			this.Id = id;
			TaskId = taskId;
			RunMode = runMode;
			// Output is created here so callers can read Output.DebugMessage and Output.TaskStatus
			// without a null check.
			Output = new ScriptExecutionOutput();
		}

		public void NotifyScriptTaskRunQueued()
		{
			// Read once into a local, so a concurrent change to Requestor between the check and
			// the call cannot cause a null dereference.
			var requester = Requestor;
			if(requester != null)
			{
				requester.NotifyScriptTaskRunQueued(this);
			}
		}

		public void NotifyScriptTaskRunStarted()
		{
			var requester = Requestor;
			if (requester != null)
			{
				requester.NotifyScriptTaskRunStarted(this);
			}
		}

		public void NotifyScriptTaskRunEnded()
		{
			var requester = Requestor;
			if (requester != null)
			{
				requester.NotifyScriptTaskRunEnded(this);
			}
		}

		public void NotifyScriptTaskDebugMessageWritten()
		{
			var requester = Requestor;
			if (requester != null)
			{
				requester.NotifyScriptTaskDebugMessageWritten(this);
			}
		}

		public void NotifyScriptTaskStatusMessageWritten()
		{
			var requester = Requestor;
			if(requester != null)
			{
				requester.NotifyScriptTaskStatusMessageWritten(this);
			}
		}

		/// <summary>
		/// Each line is followed by a newline, including the last: two lines "a" and "b" give
		/// "a\nb\n".
		/// </summary>
		public string CompactDebugOutput()
		{
			if(Output == null || Output.Debug == null)
			{
				return String.Empty;
			}

			StringBuilder sb = new StringBuilder();
			foreach(string line in Output.Debug)
			{
				sb.Append(line).Append(Environment.NewLine);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Returns an empty string when there are no errors, so callers can log it without a null
		/// check.
		/// </summary>
		public string CompactErrorOutput()
		{
			if (Output == null || Output.Errors == null)
			{
				return String.Empty;
			}

			StringBuilder sb = new StringBuilder();
			foreach (string line in Output.Errors)
			{
				sb.Append(line).Append(Environment.NewLine);
			}
			return sb.ToString();
		}
	}
}
