/*
 * Brings up a backbone connection for a service and tears it down again. Startup records the
 * calling thread, creates the local server and subscribes to the first Connected notification of a
 * ConnectionService. That notification starts the local server. When the server reports
 * Initialized, the first configured data server is connected. Once both the connection and the
 * common data items are initialized, the status is set to started and OnConnected runs. Later
 * changes in data-server connectivity switch work on or off, or retry the connection. Derived
 * classes supply the application identity and override the empty virtual hooks.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Threading;

using System.Threading;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading;
using System.Reactive.Concurrency;

using Daltemex.Common;
using Daltemex.Data;

namespace Daltemex.Moxie.ServiceProcess
{
	/// <summary>
	/// The switch name matches the name of the trace source declared below.
	/// </summary>
	[Switch("Connection Component", typeof(SourceSwitch))]
	public abstract class ConnectionComponentBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Only this entry of the local server's DataServers list is ever connected to.
		/// </summary>
		private const int DefaultDataServerIndex = 0;

		/// <summary>
		/// Default level is Off, so nothing is traced unless configuration raises the level.
		/// </summary>
		readonly TraceSource _TraceSource = new TraceSource("Connection Component",SourceLevels.Off);

		/// <summary>
		/// Set in EstablishConnection and read only for trace messages.
		/// </summary>
		private string _DefaultDataServerAlias;

		private DispatcherTimer _RestartTimer;

		private LocalBackboneServer _LocalServer;
		private ConnectionService _ConnectionService;
		/// <summary>
		/// Subscription to the first Connected notification; disposed and cleared in
		/// ConnectionServiceCleanUp.
		/// </summary>
		private IDisposable _ConnectionServiceStream;

		/// <summary>
		/// True from the first Connected notification until Shutdown; StartLocalServer does nothing
		/// while it is false.
		/// </summary>
		private bool _Running;
		private bool _LocalServerStartRequested;
		/// <summary>
		/// Created in ConnectionEstablished; its status is set to stopped and it is shut down in
		/// ConnectionServiceCleanUp.
		/// </summary>
		private CommonMoxieDataItems _MoxieCommonProperties;

		public abstract Guid ApplicationGuid { get; }

		public abstract string ApplicationName { get; }

		public abstract Assembly ApplicationAssembly { get; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when [property changed].
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			// Skipped when there are no subscribers, because invoking a null delegate would throw.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event EventHandler ConnectionChanged;

		/// <summary>
		/// Called when [connection changed].
		/// </summary>
		protected void OnConnectionChanged()
		{

			if (ConnectionChanged != null)
			{
				ConnectionChanged(this, new EventArgs());
			}
		}

		public event EventHandler StartupThreadChanged;

		/// <summary>
		/// Called when [startup thread changed].
		/// </summary>
		protected void OnStartupThreadChanged()
		{
			if (StartupThreadChanged != null)
			{
				StartupThreadChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Gets or sets the name of the service.
		/// </summary>
		/// <value>The name of the service.</value>
		public string ServiceName { get; set; }

		private BackboneConnection _Connection;
		/// <summary>
		/// Gets the connection.
		/// </summary>
		/// <value>The connection.</value>
		public BackboneConnection Connection
		{
			get
			{
				return _Connection;
			}
			// Every assignment raises both PropertyChanged and ConnectionChanged, even for null or
			// an unchanged value.
			private set
			{
				_Connection = value;
				OnPropertyChanged("Connection");
				OnConnectionChanged();
			}
		}

		private Thread _StartupThread;
		/// <summary>
		/// Gets the startup thread.
		/// </summary>
		/// <value>The startup thread.</value>
		public Thread StartupThread
		{
			get
			{
				return _StartupThread;
			}
			private set
			{
				_StartupThread = value;
				OnPropertyChanged("StartupThread");
				OnStartupThreadChanged();
			}
		}

		/// <summary>
		/// Starts this instance.
		/// </summary>
		public void Startup()
		{
			try
			{
				// Raises StartupThreadChanged with the thread that called Startup.
				StartupThread = Thread.CurrentThread;

				_LocalServer = new LocalBackboneServer();
				_LocalServer.Initialized += _LocalServer_Initialized;
				_LocalServer.IsDataServerConnectedChanged += _LocalServer_IsDataServerConnectedChanged;

				_TraceSource.TraceInformation("Connection Service has been started");


				_ConnectionService = new ConnectionService();

				// Take(1) completes right after the first value, so the no-argument
				// ConnectionServiceCleanUp runs as the completion handler right after
				// StartLocalServer, stopping the connection service and disposing this
				// subscription.
				_ConnectionServiceStream = _ConnectionService.Connected.Take(1).
				Subscribe(u =>
				{
					_Running = true;
					StartLocalServer();
				},
				 ConnectionServiceCleanUp);

				_ConnectionService.Start();
				

			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new Exception("Failed to Startup Component.", ex);
			}

		}

		/// <summary>
		/// Shutdowns this instance.
		/// </summary>
		public void Shutdown()
		{
			try
			{
				_TraceSource.TraceEvent(TraceEventType.Information, 0, "Service Component shutdown enter");

				if (Connection != null)
				{
					// Shutdown must run on the connection's dispatcher thread. From any other
					// thread it reposts itself and returns at once, so the caller does not wait
					// for shutdown to finish.
					if (!Connection.Dispatcher.CheckAccess())
					{

						_TraceSource.TraceEvent(TraceEventType.Information, 0, "Posting request on Connection thread");

						Connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)Shutdown);

						return;
					}

					_TraceSource.TraceEvent(TraceEventType.Information, 0, "Connection is NOT Null Shutdown will now execute on expected thread");


				}

				else
				{

					_TraceSource.TraceEvent(TraceEventType.Information, 0, "Connection is null execute shutdown on this thread");

				}

				// Marks the common data items as stopped and stops the connection service before
				// _Running is cleared and the hooks run.
				ConnectionServiceCleanUp();

				_Running = false;

				OnShuttingDown();

				if (_LocalServer != null)
				{

					// Handlers are detached first, so a server event raised during its shutdown no
					// longer reaches this class.
					_LocalServer.IsDataServerConnectedChanged -= _LocalServer_IsDataServerConnectedChanged;
					_LocalServer.Initialized -= _LocalServer_Initialized;
					Thread.Sleep(500);

					_LocalServer.ShutdownServer();

					_TraceSource.TraceEvent(TraceEventType.Information, 0, "Local Server Shutdown is completed");

					OnLocalServerStopped();


				}


				// Ends the message loop of the dispatcher on the current thread. When Connection
				// is set, this is the connection's dispatcher thread. It runs last so the earlier
				// steps complete first.
				Dispatcher.ExitAllFrames();

				Dispatcher.CurrentDispatcher.InvokeShutdown();


				_TraceSource.TraceEvent(TraceEventType.Information, 0, "Dispacher Shutdown has been invoked");

				_TraceSource.TraceEvent(TraceEventType.Information, 0, "Service Component shutdown exit");


			}
			catch (Exception ex)
			{

				throw new Exception("Failed to Shutdown Component.", ex);
			}

		}

		/// <summary>
		/// Called when [local server starting].
		/// </summary>
		protected virtual void OnLocalServerStarting()
		{
		}

		/// <summary>
		/// Called when [local server initializing].
		/// </summary>
		protected virtual void OnLocalServerInitialized()
		{


		}

		/// <summary>
		/// Called when [enable work].
		/// </summary>
		protected virtual void OnEnableWork()
		{
		}

		/// <summary>
		/// Called when [disable work].
		/// </summary>
		protected virtual void OnDisableWork()
		{
		}

		/// <summary>
		/// Called when connected.
		/// </summary>
		protected virtual void OnConnected()
		{


		}

		/// <summary>
		/// Called when [connection state changed].
		/// </summary>
		/// <param name="connectionState">State of the connection.</param>
		protected virtual void OnConnectionStateChanged(ConnectionState connectionState)
		{

		}

		/// <summary>
		/// Called when disconnected.
		/// </summary>
		protected virtual void OnDisconnected()
		{


		}

		/// <summary>
		/// Called when [shutting down].
		/// </summary>
		protected virtual void OnShuttingDown()
		{
		}

		/// <summary>
		/// Called when [local server stopped].
		/// </summary>
		protected virtual void OnLocalServerStopped()
		{

		}

		private void StartLocalServer()
		{
			try
			{

				// Guards against starting the server after Shutdown has already cleared _Running.
				if (_Running)
				{
					// The version passed to the server comes from the derived class's
					// ApplicationAssembly.
					_LocalServer.StartServer(ApplicationGuid, ApplicationAssembly, ApplicationName, ApplicationAssembly.GetName().Version);

					_LocalServerStartRequested = true;

					_TraceSource.TraceEvent(TraceEventType.Information, 0, "Start Local Server call has been executed");

					OnLocalServerStarting();
				}

			}
			catch (Exception ex)
			{

				throw new Exception("Failed to Start Local Server.", ex);
			}
		}


		private bool ConnectToRemote(BackboneServerIdentifier serverIdentifier)
		{

			try
			{

				// A null or empty identifier clears Connection, which raises the change events,
				// and returns false. EstablishConnection ignores the result and checks Connection
				// instead.
				if (serverIdentifier == null || serverIdentifier.IsEmpty)
				{
					Connection = null;
					return false;
				}

				_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting a connection to remote data server {0}", serverIdentifier);

				Connection = _LocalServer.Connect(serverIdentifier);
				
				return true;
			}
			catch (Exception ex)
			{

				throw new Exception("Failed to Connect to Remote Server.", ex);
			}
		}



		/// <summary>
		/// The service and subscription fields are nulled after use, so a repeat call skips them.
		/// The common data items are not cleared, so each call sets their status and shuts them
		/// down again.
		/// </summary>
		private void ConnectionServiceCleanUp()
		{
			try
			{

				if (_MoxieCommonProperties != null)
				{
					_MoxieCommonProperties.UpdateCurrentStatus(MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.ServiceStopped));
					_MoxieCommonProperties.Shutdown();
				}

				if (_ConnectionService != null)
				{
					_ConnectionService.Stop();

					_ConnectionService = null;
				}

				if (_ConnectionServiceStream != null)
				{

					_ConnectionServiceStream.Dispose();
					_ConnectionServiceStream = null;
				}

			}
			catch (Exception ex)
			{

				throw new Exception("Failed to Cleanup Connection Service.", ex);
			}
		}


		void _LocalServer_Initialized(object sender, EventArgs e)
		{
			_TraceSource.TraceEvent(TraceEventType.Information, 0, "Local Server Initialized event has fired");

			OnLocalServerInitialized();
				
			// With no configured data servers, no connection is attempted; this handler does not
			// retry.
			if(_LocalServer.DataServers.Count==0)
			{
				_TraceSource.TraceEvent(TraceEventType.Critical, 0, "OnLocalServerInitialized.Data Servers collection count is 0.Please check connection configuration settings,run connection wizard if necessary and restart service.");
				return;
			}

			EstablishConnection();
		}

		/// <summary>
		/// Stops the timer and detaches itself, so the timer ticks at most once per subscription.
		/// </summary>
		private void _RestartTimer_Tick(object sender, EventArgs e)
		{
			_RestartTimer.Stop();
			_RestartTimer.Tick -= _RestartTimer_Tick;



		}

		/// <summary>
		/// Decision order: a disconnected data server disables work; otherwise an existing
		/// connection enables work; otherwise a running server gets a new connection attempt. For
		/// example, IsDataServerConnected true, Connection null and IsRunning false reach only the
		/// critical trace.
		/// </summary>
		private void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
		{

			_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "IsDataServerConnectedChanged.LocalServer.IsDataServerConnected={0}", _LocalServer.IsDataServerConnected);
			_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "IsDataServerConnectedChanged.LocalServer.IsRunning={0}", _LocalServer.IsRunning);

			if (_LocalServer.IsDataServerConnected == false)
			{

				OnDisableWork();

			}
			else if (Connection != null && _LocalServer.IsDataServerConnected)
			{
				OnEnableWork();
			}

			else if (Connection == null && _LocalServer.IsDataServerConnected && _LocalServer.IsRunning)
			{

				EstablishConnection();

			}
			else
			{
				_TraceSource.TraceEvent(TraceEventType.Critical, 0, "IsDataServerConnectedChanged.Unhandled situation Connection={0} LocalServer.IsDataServerConnected={1} LocalServer.IsRunning={2} DefaultAlias={3}.",
				   Connection, _LocalServer.IsDataServerConnected, _LocalServer.IsRunning, _DefaultDataServerAlias);
			}
		}

		private void EstablishConnection()
		{
		
			// Always uses entry 0 of DataServers; the Initialized handler checks the count before
			// calling here.
			BackboneServerIdentifier defaultDataServer = _LocalServer.DataServers[DefaultDataServerIndex]; 

			if (defaultDataServer == null || defaultDataServer.IsEmpty)
			{
				_TraceSource.TraceEvent(TraceEventType.Critical, 0, "IsDataServerConnectedChanged.BackboneServerIdentifier is null or empty");
				_TraceSource.TraceEvent(TraceEventType.Critical, 0, "IsDataServerConnectedChanged No Data Server has been found(no futher processing is possible).Please check connection configuration settings,run connection wizard if necessary and restart service.");
				return;
			}

			_DefaultDataServerAlias = _LocalServer.DataServers[DefaultDataServerIndex].ToString();

			_TraceSource.TraceInformation("OnLocalServerInitialized.DataServers[0] is {0}", _DefaultDataServerAlias);
			_TraceSource.TraceInformation("OnLocalServerInitialized.IsDataServerConnected value is {0}", _LocalServer.IsDataServerConnected);

			ConnectToRemote(defaultDataServer);

			if (Connection != null)
			{

				// An already initialized connection proceeds at once. Otherwise the code waits for
				// Initialized, and only in that case are state changes forwarded through
				// Connection_StateChanged.
				if (Connection.IsInitialized == false)
				{
					Connection.StateChanged += Connection_StateChanged;
					Connection.Initialized += Connection_Initialized;
				}
				else
				{
					ConnectionEstablished(Connection);
				}



			}
			else
			{
				_TraceSource.TraceEvent(TraceEventType.Critical, 0, "OnLocalServerInitialized.BackboneConnection IS NULL.Server identifier is {0}.Please check connection configuration settings,run connection wizard if necessary and restart service.", _DefaultDataServerAlias);
			}

		}

		private void Connection_Initialized(object sender, EventArgs e)
		{
			// Detached on first use so the connection setup runs once per subscription.
			Connection.Initialized -= Connection_Initialized;

			ConnectionEstablished(sender);
		}


		private void ConnectionEstablished(object sender)
		{
			// A sender that is not a BackboneConnection is silently ignored.
			var backboneConnection = sender as BackboneConnection;

			if (backboneConnection != null)
			{
				// Uses the process entry assembly, not ApplicationAssembly.
				_MoxieCommonProperties = new CommonMoxieDataItems(backboneConnection, Assembly.GetEntryAssembly(), backboneConnection.ApplicationRemoteFolderLocator);

				if (_MoxieCommonProperties.IsInitialized)
				{
					ServerCommonDataItemsArePublished();
				}

				else
				{
					// Publishing is deferred until the common items report they are initialized.
					_MoxieCommonProperties.CommomPropertiesInitialized += _MoxieCommonProperties_CommomPropertiesInitialized;
				}

			}


		}

		private void _MoxieCommonProperties_CommomPropertiesInitialized(object sender, EventArgs e)
		{
			// Detached on first use so status publishing and OnConnected run once per
			// subscription.
			_MoxieCommonProperties.CommomPropertiesInitialized -= _MoxieCommonProperties_CommomPropertiesInitialized;
			ServerCommonDataItemsArePublished();

		}


		private void ServerCommonDataItemsArePublished()
		{
			_MoxieCommonProperties.UpdateCurrentStatus(MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.ServiceStarted));

			// Passes the bitwise combination of all five states at once, whereas
			// Connection_StateChanged forwards the single state from the event.
			OnConnectionStateChanged(ConnectionState.Connecting | ConnectionState.Connected | ConnectionState.Pairing | ConnectionState.Paired | ConnectionState.Initializing);


			OnConnected();
		}

		private void Connection_StateChanged(object sender, StateEventArgs e)
		{

			// Reached only for connections that were not yet initialized when EstablishConnection
			// attached this handler.
			_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Connection State changed to: {0}", e.StateChange);

			OnConnectionStateChanged(e.StateChange);

		}


	}
}
