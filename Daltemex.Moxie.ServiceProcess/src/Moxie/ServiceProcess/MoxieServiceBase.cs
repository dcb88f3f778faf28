using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows.Threading;

using Daltemex.Common;
using Daltemex.Diagnostics;
using Daltemex.Services.Diagnostics;

namespace Daltemex.Moxie.ServiceProcess
{
	[Switch("Moxie Service", typeof(SourceSwitch))]
	public abstract partial class MoxieServiceBase : ServiceBase
	{
		/// <summary>
		/// Milliseconds. OnStart returns to the SCM without waiting, and component creation starts
		/// about one second later.
		/// </summary>
		private const int _StartupDelay = 1000;
		private System.Timers.Timer _StartupTimer;
		/// <summary>
		/// Startup thread that executes when service is started
		/// </summary>
		private Thread _ExecutionThread;

		/// <summary>
		/// Trace source used for MoxieServiceBase logging
		/// </summary>
		private readonly TraceSource _TraceSource = new TraceSource("Moxie Service", SourceLevels.Off);

		/// <summary>
		/// Thread name that service runs on
		/// </summary>
		protected abstract string ServiceThreadName { get; }

		/// <summary>
		/// Thread name that startup thread that executes when service is started
		/// </summary>
		protected abstract string ExecutionThreadName { get; }

		/// <summary>
		/// Composition create event that should be used to create all types of Daltemex components
		/// </summary>
		protected abstract void OnCreateComponent();

		/// <summary>
		/// Class created within <see cref="MoxieServiceBase.OnCreateComponent"/> event
		/// should be torn down in this event handler
		/// </summary>
		protected abstract void OnTearDownComponent();

		/// <summary>
		/// Initializes a new instance of the <see cref="MoxieServiceBase"/> class.
		/// </summary>
		public MoxieServiceBase()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Called when [start].
		/// </summary>
		protected override void OnStart(string[] args)
		{
			_TraceSource.TraceData(TraceEventType.Information, 0, "OnStart was called");

			SetupCurrentThread();

			RegisterWithIReport();

			SetupStartupTimer();
		}

		private void SetupCurrentThread()
		{
			_TraceSource.TraceData(TraceEventType.Verbose, 0, "Setting Up Service Thread");

			Thread.CurrentThread.Name = ServiceThreadName;
		}

		private void RegisterWithIReport()
		{
			_TraceSource.TraceData(TraceEventType.Information, 0, "Registering with iReport using Service Name '"+ServiceName+"'");

			ExceptionHandler.InitializeService(ServiceName);
		}

		private void SetupStartupTimer()
		{
			_TraceSource.TraceData(TraceEventType.Verbose, 0, "Setting Up Startup Timer");

			_StartupTimer = new System.Timers.Timer();
			_StartupTimer.Interval = _StartupDelay;
			_StartupTimer.Elapsed += _StartupTimer_Elapsed;
			_StartupTimer.Enabled = true;
		}

		/// <summary>
		/// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
		/// </summary>
		protected override void OnStop()
		{
			_TraceSource.TraceData(TraceEventType.Information, 0, "On Stop was called");

			// Asks the SCM for 3000 ms more. OnShutdown does not ask for more time.
			RequestAdditionalTime(3000);

			OnStopInternal();
		}

		protected override void OnShutdown()
		{
			_TraceSource.TraceData(TraceEventType.Information, 0, "On Shutdown was called");

			OnStopInternal();
		}

		private void Init()
		{
			Action action = () =>
			{
				OnCreateComponent();
			};

			if (Dispatcher.CurrentDispatcher == null)
			{
				throw new Exception("Current Dispatcher is not defined.");
			};

			// Queued before Run, so OnCreateComponent is the first work item once the message loop
			// starts on the execution thread.
			var t = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, action);

			try
			{
				_TraceSource.TraceData(TraceEventType.Information, 0, "Starting Dispatcher...");

				// Blocks until the dispatcher is shut down.
				Dispatcher.Run();

				_TraceSource.TraceData(TraceEventType.Information, 0, "Dispatcher Stopped.");
			}
			catch (Exception ex)
			{
				string logMessageText = string.Format("Message:{0}\nStack Trace:{1}\nInnerException:{2}", ex.Message, ex.StackTrace, ex.InnerException);

				_TraceSource.TraceEvent(TraceEventType.Critical, 0, logMessageText);

				EventLog.WriteEntry(logMessageText, EventLogEntryType.Error);
				OnTearDownComponent();

				Dispatcher.ExitAllFrames();
				Dispatcher.CurrentDispatcher.InvokeShutdown();

				_TraceSource.TraceData(TraceEventType.Information, 0, "Throwing exception to tear down service.");

				// Rethrown on the execution thread, where an unhandled exception ends the process.
				throw new Exception("Failed to Initialize Moxie Service", ex);
			}

			
		}

		private void OnStopInternal()
		{
			Action ascyOperation = new Action(OnTearDownComponent);

			// Runs teardown synchronously on the execution thread at Send priority, ahead of
			// queued work. The stop call blocks until it returns.
			Dispatcher dispatcher = _ExecutionThread == null ? null : Dispatcher.FromThread(_ExecutionThread);
			if (dispatcher != null)
			{
				dispatcher.Invoke(ascyOperation, DispatcherPriority.Send);
			}
		}

		void _StartupTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is unhooked and disposed on its first tick, so startup runs only once.
			_StartupTimer.Elapsed -= _StartupTimer_Elapsed;
			_StartupTimer.Enabled = false;
			_StartupTimer.Dispose();
			_StartupTimer = null;

			_TraceSource.TraceEvent(TraceEventType.Information, 0, "Startup Timer Elapsed");

			_TraceSource.TraceData(TraceEventType.Verbose, 0, "Creating execution thread...");
			_ExecutionThread = new Thread(Init);
			// The execution thread is STA and owns the dispatcher that Init runs.
			_ExecutionThread.SetApartmentState(ApartmentState.STA);
			_ExecutionThread.Name = ExecutionThreadName;

			_TraceSource.TraceData(TraceEventType.Verbose, 0, "Starting execution thread...");
			_ExecutionThread.Start();


		}
	}
}
