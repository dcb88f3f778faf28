using System;
using System.Globalization;
using System.ServiceProcess;
using System.Threading;
using Daltemex.Common.Diagnostics;
using Daltemex.Diagnostics;
using Daltemex.Data;

namespace Daltemex.ScriptEngine.Service
{
	/// <summary>
	/// Windows service that hosts ScriptEngineCore on a dedicated STA thread running a WPF
	/// dispatcher. A timer delays the start, then keeps contact with the agent once a minute.
	/// </summary>
	public class ScriptEngineService : ServiceBase
	{
		/// <summary>
		/// This delegate is used to run the script engine core's start up and shut down on its dispatcher.
		/// </summary>
		private delegate void ScriptEngineComponentDelegate();

		#region Variables

		private const string serviceComponentThreadName = "Daltemex Moxie Script Engine Component Thread";
		private const string serviceFriendlyName = "Daltemex Moxie Script Engine";
		private const string serviceWorkerThreadName = "Daltemex Moxie Script Engine Worker Thread";

		//Used to determine if this service is in the process of disposing.
		private bool _IsDisposing;

		//Used to determine if this service is in the process of stopping.
		private bool _IsStopping;

		//This holds an instance of the server component - this contains all data structures for tracking all script tasks
		private ScriptEngineCore _scriptEngineServiceCore;

		//Used to keep track of the service component thread.
		private Thread _ServiceComponentThread;

		//This objects locks the synchronization from being setup() multiple times.
		private readonly object _ServiceComponentLock = new object();

		//A timer used on startup to keep the service from startup up too quickly and not
		//waiting for its supporting services (such as MSSQL).
		private System.Timers.Timer _StartupTimer;

		//This flags handles the fact that in some systems, initializing a service method would be called twice.
		private bool _serviceWasInitialized;

		private bool OnStartCalled = false;

		private bool OnStopCalled = false;

		//Needed for designer compatibility
		private System.ComponentModel.IContainer components = null;

		private EventLogWriter _eventLog;

		#endregion

		public ScriptEngineService()
		{
			InitializeComponent();

			ServiceName = serviceFriendlyName;
			AutoLog = false;
			CanPauseAndContinue = false;
			CanHandleSessionChangeEvent = true;
			_eventLog = new EventLogWriter();

			// The description is written under the registry key named by serviceFriendlyName. It
			// only lands if the installed service key has that same name.
			ServiceHelpers.SetServiceDescription(serviceFriendlyName, Properties.Resources.ServiceDescription);
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">bool value indicating whether the resources are being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // _IsDisposing makes sure the designer container is disposed at most once, even if
            // Dispose is called repeatedly.
            if (disposing && components != null && !_IsDisposing)
            {
                _IsDisposing = true;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Overrides

		protected void DoServiceShutdown()
		{

		}

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "OnSessionChange was called");
			base.OnSessionChange(changeDescription);
        }

		protected override void OnShutdown()
		{
			// Machine is going to shutdown, so give us a few seconds to finish what we are doing.
			// Basically we just want to start the system clean on next boot.
			ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "On Shutdown was called");
			// Shutdown reuses the stop path. Because OnStopInternal sets OnStopCalled, a later
			// OnStop does nothing.
			OnStopInternal();
		}

		/// <summary>
		/// Manual method to start the server
		/// </summary>
		/// <param name="args"></param>
		protected override void OnStart(string[] args)
		{
			ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "OnStart was called");

			// This names the thread the service control manager used for OnStart, so trace output
			// can tell it apart from the component thread.
			System.Threading.Thread.CurrentThread.Name = serviceWorkerThreadName;

			// Double-checked under _ServiceComponentLock, so a second OnStart only traces an error
			// and never creates a second timer.
			if (!OnStartCalled)
			{
				lock (_ServiceComponentLock)
				{
					if (!OnStartCalled)
					{
						OnStartCalled = true;

						ExceptionHandler.InitializeService(serviceFriendlyName);

						//Start a timer from the start that will check periodically if the service can be started.
						_StartupTimer = new System.Timers.Timer();
						// The first tick fires after 5000 ms, giving supporting services time to
						// come up before the engine starts.
						_StartupTimer.Interval = 5000;															//in milliseconds  
						_StartupTimer.Elapsed += ScriptEngineServiceMainTimer;
						_StartupTimer.Enabled = true;
					}
					else
					{
						ServiceHelpers.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnStart is called more than once.");
					}
				}
			}
			else
			{
				ServiceHelpers.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnStart was called more than once.");
			}
		}

		protected override void OnStop()
		{
			if (!OnStopCalled)
			{
				KillStartupTimer();
				ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "On Stop was called");

				// Asks the service control manager for 8000 ms more, because OnStopInternal blocks
				// until the core has shut down on its own thread.
				RequestAdditionalTime(8000);

				OnStopInternal();
			}
		}

		#endregion

		#region Private methods

		private void InitializeScriptEngineComponent()
		{
			_scriptEngineServiceCore = new ScriptEngineCore();

			ScriptEngineComponentDelegate runMyCollection = _scriptEngineServiceCore.StartUp;

			try
			{
				// StartUp is queued before Run is called, so it executes on this thread as the
				// first work item once the loop starts.
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, runMyCollection);

				ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "Dispatcher will be started");

				// Blocks this thread until the dispatcher is shut down. The line after it is
				// reached only after that.
				System.Windows.Threading.Dispatcher.Run();

				ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "Dispatcher loop has ended");
			}
			catch (Exception ex)
			{
				ServiceHelpers.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, Properties.Resources.ErrorFormatString, ex.Message, ex.StackTrace, ex.InnerException);
				string procError = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ErrorFormatString, ex.Message, ex.StackTrace, ex.InnerException);
				_eventLog.Write("Script Engine Service", procError, System.Diagnostics.EventLogEntryType.Error, EventLogArea.ScriptEngine);


				//this call will stop all objects from their continuing process
				if (_scriptEngineServiceCore != null)
				{
					_scriptEngineServiceCore.ShutDown();
				}

				//this call will stop the dispatcher's loop and run method
				System.Windows.Threading.Dispatcher.ExitAllFrames();

				//this call will stop the dispatcher
				System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();

				//throw an exception which will kill this thread
				throw;
			}

			ServiceHelpers.TraceSource.TraceData(System.Diagnostics.TraceEventType.Information, 0, "InitSyncComponentMethod completed....");
		}

		/// <summary>
		/// Kills the start up timer
		/// </summary>
		private void KillStartupTimer()
		{
			// Expects _StartupTimer to be non-null. It clears the field, so callers test for null
			// or rely on the field being set.
			_StartupTimer.Stop();
			_StartupTimer.Elapsed -= ScriptEngineServiceMainTimer;
			_StartupTimer = null;
		}

		private void OnStopInternal()
		{
			if (!OnStopCalled)
			{
				_eventLog.Write(serviceFriendlyName, "Service stopped successfully.", System.Diagnostics.EventLogEntryType.Information, EventLogArea.Service);

				// Set before the core is shut down, so a re-entrant or second stop request skips
				// the whole block.
				OnStopCalled = true;

				//Kill the timer if it still exists
				if (_StartupTimer != null)
				{
					KillStartupTimer();
				}

				if (_scriptEngineServiceCore != null)
				{
					ScriptEngineComponentDelegate runMyCollection = _scriptEngineServiceCore.ShutDown;
					// Invoke at Send priority runs ShutDown on the component thread ahead of
					// queued work, and blocks the caller until it returns.
					System.Windows.Threading.Dispatcher.FromThread(_ServiceComponentThread).InvokeAndWait(runMyCollection);
				}
			}
		}

		/// <summary>
		/// Main timer delegate.  On the first tick this starts the script engine component, afterwards it maintains contact with the agent.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ScriptEngineServiceMainTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The same handler serves both timers. The first tick starts the engine, and every
			// later tick comes from the 60 s timer.
			if (!_serviceWasInitialized)
			{
				// The 5 s timer is stopped before anything else, so a slow start cannot trigger a
				// second initialisation tick.
				KillStartupTimer();

				_serviceWasInitialized = true;

				_eventLog.Write(serviceFriendlyName, "Service started successfully.", System.Diagnostics.EventLogEntryType.Information, EventLogArea.ServiceStartStop);
				
				//doesn't neccessarily need to be locked as int don't do anything within the lock that will cause this method's timeout to reoccur
				lock (_ServiceComponentLock)
				{
					if (_ServiceComponentThread == null)
					{
						_ServiceComponentThread = new Thread(InitializeScriptEngineComponent);
						// The dispatcher and the core run single-threaded, so the thread must be
						// STA before Start is called.
						_ServiceComponentThread.SetApartmentState(ApartmentState.STA);			//a new single thread apartment for this single threaded component
						_ServiceComponentThread.Name = serviceComponentThreadName;
						_ServiceComponentThread.Start();

					}
					else
					{
						ServiceHelpers.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetupSyncServerComponent was called more than once.");
					}
				}

				// Reuses the _StartupTimer field, so KillStartupTimer in the stop path also stops
				// the agent-contact timer.
				StartAgentContactTimer();
			}
			else
			{
				MaintainContactWithAgent();
			}
		}

		private void StartAgentContactTimer()
		{
			//Start a timer that will periodically maintain contact with the agent.
			_StartupTimer = new System.Timers.Timer();
			// One agent check-in every 60000 ms, which is one minute.
			_StartupTimer.Interval = 60000;															//in milliseconds  
			_StartupTimer.Elapsed += ScriptEngineServiceMainTimer;
			_StartupTimer.Enabled = true;
		}

		private void MaintainContactWithAgent()
		{
			// LocalServer can still be null if StartUp has not yet finished on the component
			// thread. In that case the tick does nothing.
			if(_scriptEngineServiceCore.LocalServer != null)
			{
				_scriptEngineServiceCore.LocalServer.SendApplicationLaunchCommandToAgent("", "");
				_scriptEngineServiceCore.UpdateCurrentStatus();
			}
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
