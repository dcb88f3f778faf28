/*
 * Base for run request managers. A manager is built with a backbone connection and a task
 * collection, and subclasses react through the OnEnabled and OnDisabled hooks when IsEnabled
 * flips. Subclasses ask for runs through the protected RequestRun overloads, which only raise
 * RunRequested; they do not run anything. The public Notify methods pass run progress back to the
 * overridable OnNotify hooks, along with whatever token was supplied when the run was requested.
 */
using System;
using System.Diagnostics;

using Daltemex.Data;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	#region constructor

	[Switch("Run Request Manager", typeof(SourceSwitch))]
	public abstract partial class RunRequestManagerBase :
		IRunRequestManager
	{
		#region IsEnabled property

		private bool _IsEnabled;
		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set
			{
				// Setting the same value again does nothing, so the hooks fire once per real
				// transition.
				if (_IsEnabled != value)
				{
					_IsEnabled = value;
					// Both change events fire before OnEnabled or OnDisabled, so subscribers see
					// the new value before the subclass hook runs.
					OnPropertyChanged("IsEnabled");
					OnIsEnabledChanged();

					if (value == true)
						OnEnabled();
					else
						OnDisabled();
				}
			}
		}

		protected abstract void OnEnabled();
		protected abstract void OnDisabled();

		#endregion

		#region ScriptTasks property

		private readonly ScriptTaskDecoratorCollection _ScriptTasks;
		public ScriptTaskDecoratorCollection ScriptTasks { get { return _ScriptTasks; } }

		#endregion

		#region Connection property

		private readonly BackboneConnection _Connection;
		public BackboneConnection Connection { get { return _Connection; } }

		#endregion

		public RunRequestManagerBase
		(
            BackboneConnection connection,
			ScriptTaskDecoratorCollection scriptTasks
		)
		{
			// Both dependencies are required; null throws ArgumentNullException naming the
			// parameter.
			if (connection == null) throw new ArgumentNullException("connection");
			if (scriptTasks == null) throw new ArgumentNullException("scriptTasks");

			_Connection = connection;
			_ScriptTasks = scriptTasks;
		}
	}

	#endregion

	#region Requesting Script Runs

	public partial class RunRequestManagerBase
	{
		/// <summary>
		/// Each overload forwards unchanged to the matching OnRunRequested, which raises
		/// RunRequested synchronously.
		/// </summary>
		protected void RequestRun(ScriptTaskDecorator task, ScriptRunMode runMode)
		{
			OnRunRequested(task, runMode);
		}

		protected void RequestRun(ScriptTaskDecorator task, ScriptRunMode runMode, string changedItem)
		{
			OnRunRequested(task, runMode, changedItem);
		}

		protected void RequestRun(ScriptTaskDecorator task, ScriptRunMode runMode, object token)
		{
			OnRunRequested(task, runMode, token);
		}

		protected void RequestRun(ScriptTaskDecorator task, ScriptRunMode runMode, string changedItem, object token)
		{
			OnRunRequested(task, runMode, changedItem, token);
		}
	}

	#endregion

	#region ScriptTask Events

	public partial class RunRequestManagerBase
	{
		/// <summary>
		/// These hooks do nothing by default. ManualRunRequestManager overrides the run-ended hook
		/// to delete finished requests.
		/// </summary>
		protected virtual void OnNotifyScriptTaskRunQueued(ScriptTaskDecorator scriptTask, object token)
		{
		}

		protected virtual void OnNotifyScriptTaskRunStarted(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, object token)
		{
		}

		protected virtual void OnNotifyScriptTaskRunEnded(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, DateTime? runEndDateTime, object token)
		{
		}
	}
	#endregion

	#region Command Execution Feedback

	public partial class RunRequestManagerBase
	{
		/// <summary>
		/// Each public method forwards its arguments unchanged to the matching protected hook. The
		/// token is the same object passed earlier to RequestRun, which lets a subclass match the
		/// feedback to its own request.
		/// </summary>
		public void NotifyScriptTaskRunQueued(ScriptTaskDecorator scriptTask, object token)
		{
			OnNotifyScriptTaskRunQueued(scriptTask, token);
		}

		public void NotifyScriptTaskRunStarted(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, object token)
		{
			OnNotifyScriptTaskRunStarted(scriptTask, runStartDateTime, token);
		}

		public void NotifyScriptTaskRunEnded(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, DateTime? runEndDateTime, object token)
		{
			OnNotifyScriptTaskRunEnded(scriptTask, runStartDateTime, runEndDateTime, token);
		}
	}

	#endregion
}
