using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.ActiveDirectory;

namespace Daltemex.Moxie.ContentLogging.Communications.Client
{
    /// <summary>
    /// Service responsible for create and provides communication clients to server.<br/>
    /// Store and manage available configurations ready to use.
    /// </summary>
    public sealed class CommunicationLoggerClientService : ICommunicationLoggerClientService, IDisposable
    {
        #region Fields
        /// <summary>
        /// Replaced as a whole on every configuration update and read without the lock by
        /// CommunicationClientConfig, so readers see either the old or the new config, never a
        /// half-built one.
        /// </summary>
        private ICommunicationLoggerClientEndpointConfig _CurrentConfig;
        private bool _IsDisposed;
        private readonly object _SyncGate;
		private WebChannelFactory<ICommunicationLoggerServer> _WebChannelFactory;
        private readonly string _ClientIdentifier;
        private string _ClientForest;
        private string _ClientDomain;
        /// <summary>
        /// Holds the client certificate value only while the current protocol is https; reset to an
        /// empty string on every update so an http config never carries the previous one.
        /// </summary>
        private string _passphrase;
		private readonly string _StatusFileName = "status.ovxgz";
		#endregion //Fields

		#region Constructor

		/// <summary>
		/// Not used by the class itself; every instance goes through the validating constructor so
		/// _SyncGate is never null.
		/// </summary>
		private CommunicationLoggerClientService()
		{
		}

		/// <summary> Initializes a new instance of the <see cref="CommunicationLoggerClientService" /> class. </summary>
        /// <exception cref="System.ArgumentNullException">newCommunicationConfig</exception>
		public CommunicationLoggerClientService(string clientIdentifier, IClientLogServerConfiguration newCommunicationConfig, string filePath)
		{
			if (clientIdentifier == null)
			{
				throw new ArgumentNullException("clientIdentifier");
			}

			// The null case is checked on its own first so callers get ArgumentNullException
			// rather than ArgumentException for null.
			if (String.IsNullOrEmpty(clientIdentifier) || String.IsNullOrWhiteSpace(clientIdentifier))
			{
				throw new ArgumentException("is empty or white spaces", "clientIdentifier");
			}

            if (newCommunicationConfig == null)
            {
                throw new ArgumentNullException("newCommunicationConfig");
            }

			_SyncGate = new object();
			_IsDisposed = false;
            _ClientIdentifier = clientIdentifier;
            // Forest and domain are read once here and sent with every client built later; a
            // change of domain membership needs a new service instance.
            _ClientForest = ActiveDirectoryHelper.GetForestName();
            _ClientDomain = ActiveDirectoryHelper.GetCurrentDomain();

			// Builds the first factory, so a service that constructs without throwing always has a
			// config and a factory until disposed.
			UpdateConfigurationInternal(newCommunicationConfig, filePath);
		}
		#endregion //Constructor

		#region ICommunicationLoggerClientService Members

		/// <summary>
		/// Gets a communication configuration that the client is using.
		/// </summary>
		public ICommunicationLoggerClientEndpointConfig CommunicationClientConfig
		{
			get { return _CurrentConfig; }
        }

		/// <summary>
		/// Updates the configuration using a <see cref="ICommunicationLoggerClientEndpointConfig"/>.
		/// </summary>
		/// <param name="newConfig"></param>
		/// <exception cref="ArgumentNullException">newConfig</exception>
		/// <exception cref="System.ArgumentNullException">newConfig</exception>
		/// <exception cref="ObjectDisposedException">If this service was already disposed.</exception>
		public void UpdateConfiguration(ICommunicationLoggerClientEndpointConfig newConfig)
		{
			if (newConfig == null)
			{
				throw new ArgumentNullException("newConfig");
			}

			if (_IsDisposed == true)
			{
				throw new ObjectDisposedException("CommunicationLoggerClientService was disposed");
			}

			UpdateConfigurationInternal(newConfig);
		}

		/// <summary>
		/// Gets the content logger communication client.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="ObjectDisposedException">If this service was already disposed.</exception>
		public ICommunicationLoggerClient GetCommunicationLoggerClient()
		{
			if (_IsDisposed == true)
			{
				throw new ObjectDisposedException("CommunicationLoggerClientService was disposed");
			}

			// The lock here is re-entered by GetCommLoggerClientInternal; Monitor locks are
			// reentrant, so this does not deadlock.
			ICommunicationLoggerClient comunicationLoggerClientTmp = null;
			lock (_SyncGate)
			{
				GetCommLoggerClientInternal(out comunicationLoggerClientTmp);
				return comunicationLoggerClientTmp;
			}
		}
		/// <summary>
		/// Updates the configuration using a <see cref="IClientLogServerConfiguration" />.
		/// </summary>
		/// <param name="newCommunicationConfig">New communication configuration.</param>
		/// <param name="filePath">The file path.</param>
		/// <exception cref="ArgumentNullException">newCommunicationConfig</exception>
		/// <exception cref="ObjectDisposedException">If this service was already disposed.</exception>
		/// <exception cref="System.ArgumentNullException">newCommunicationConfig</exception>
		public void UpdateConfiguration(IClientLogServerConfiguration newCommunicationConfig, string filePath)
		{
			// Unlike the other overloads there is no null check here; a null config fails inside
			// CommunicationConfigAdapter.Create instead.
			if (_IsDisposed == true)
			{
				throw new ObjectDisposedException("CommunicationLoggerClientService was disposed");
			}

			UpdateConfigurationInternal(newCommunicationConfig, filePath);
		}

		/// <summary>
		/// Updates the configuration using a <see cref="IClientLogServerConfiguration" />.
		/// </summary>
		/// <param name="newCommunicationConfig">New communication configuration.</param>
		/// <exception cref="ArgumentNullException">newCommunicationConfig</exception>
		/// <exception cref="ObjectDisposedException">If this service was already disposed.</exception>
		/// <exception cref="System.ArgumentNullException">newCommunicationConfig</exception>
		public void UpdateConfiguration(IClientLogServerConfiguration newCommunicationConfig)
		{
			if (_IsDisposed == true)
			{
				throw new ObjectDisposedException("CommunicationLoggerClientService was disposed");
			}

			UpdateConfigurationInternal(newCommunicationConfig);
		}

		/// <summary>
		/// Updates the configuration using a <see cref="string" />.
		/// </summary>
		/// <param name="newCacheConfig"></param>
		/// <exception cref="ArgumentNullException">string</exception>
		/// <exception cref="ObjectDisposedException">If this service was already disposed.</exception>
		/// <exception cref="System.ArgumentNullException">newCacheConfig</exception>
		public void UpdateConfiguration(string newCacheConfig)
		{
			if (_IsDisposed == true)
			{
				throw new ObjectDisposedException("CommunicationLoggerClientService was disposed");
			}

			UpdateConfigurationInternal(newCacheConfig);
		}
		#endregion //ICommunicationLoggerClientService Members

		#region IDisposable Members
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Nothing is left for a finalizer to release once the factory has been closed.
			GC.SuppressFinalize(this);
		}
		#endregion //IDisposable Members

		#region Private methods

		/// <summary>
		/// Updates the factory.
		/// </summary>
		/// <param name="config">The <see cref="ICommunicationLoggerClientEndpointConfig" />.</param>
		private void UpdateFactory(ICommunicationLoggerClientEndpointConfig config)
		{
			lock (_SyncGate)
			{
				// The replacement is built before the old factory is closed, so if the build
				// throws, _WebChannelFactory still points at the open previous one.
				//create a the new one 
				WebChannelFactory<ICommunicationLoggerServer> newWebChannelFactory = WebChannelFactoryBuilder.CreateWebChannelFactory(config);
				TryTransitionToClosedCurrentFactory(_WebChannelFactory);
				// Swapped inside the lock so GetCommLoggerClientInternal never hands a client a
				// factory that is being replaced.
				_WebChannelFactory = newWebChannelFactory;
			}
		}

		/// <summary>
		/// Updates configuration value based on String
		/// </summary>
		/// <param name="newCacheConfig"></param>
		private void UpdateConfigurationInternal(string newCacheConfig)
		{
			//update comm config
			var newCommunicationConfigTmp = CommunicationConfigAdapter.Update(_CurrentConfig, newCacheConfig);
			// The string is merged into the current config, so the constructor must have set
			// _CurrentConfig before this path is used.
			UpdateConfigurationInternal(newCommunicationConfigTmp);
		}

		/// <summary>
		/// Updates the configuration internal.
		/// </summary>
		/// <param name="newCommConfig">New comm config.</param>
		private void UpdateConfigurationInternal(IClientLogServerConfiguration newCommConfig)
		{
			//update comm config
			var newCommunicationConfigTmp = CommunicationConfigAdapter.Update(_CurrentConfig, newCommConfig);
			UpdateConfigurationInternal(newCommunicationConfigTmp);
		}

		private void UpdateConfigurationInternal(IClientLogServerConfiguration newCommunicationConfig, string filePath)
		{
			ICommunicationLoggerClientEndpointConfig config = CommunicationConfigAdapter.Create(newCommunicationConfig, filePath);

			UpdateConfigurationInternal(config);
		}

		/// <summary>
		/// Updates the configuration internal.
		/// </summary>
		/// <param name="newConfig">New config.</param>
		private void UpdateConfigurationInternal(ICommunicationLoggerClientEndpointConfig newConfig)
		{
			lock (_SyncGate)
			{
				// Starts empty before the protocol check so the value always matches the config
				// being applied.
				string passphrase = string.Empty;

				// Protocol must be non-null here; a null value throws NullReferenceException before
				// the factory is touched.
				if (newConfig.ServerConfig.Protocol.Equals("https", StringComparison.OrdinalIgnoreCase))
				{
					// load client certificate

					passphrase = newConfig.ClientCertificate;
				}

				// Reset factory
				UpdateFactory(newConfig);
				// Assigned after the factory is rebuilt, so if building fails _CurrentConfig still
				// describes the previous configuration.
				_passphrase = passphrase;
				_CurrentConfig = newConfig;
			}
		}

		/// <summary>
		/// Gets the communication logger client internal.
		/// </summary>
		/// <param name="result">The <see cref="ICommunicationLoggerClient" /> result.</param>
		private void GetCommLoggerClientInternal(out ICommunicationLoggerClient result)
		{
			lock (_SyncGate)
			{
				result = null;

				if (_IsDisposed == true)
				{
					// A disposed service yields a null client here instead of throwing, since
					// disposal can happen between the caller's check and taking the lock.
					return;
				}

				if (_WebChannelFactory != null)
				{
					// A faulted factory cannot create channels; it is rebuilt from the last
					// applied config instead of failing the request.
					if (_WebChannelFactory.State == CommunicationState.Faulted)
					{
						CommunicationsTraces.CommunicationTrace.TraceEvent(TraceEventType.Information, 0, "Get new Comm client: old factory is faulted, creating a new one");
						UpdateFactory(_CurrentConfig);
					}

					WebChannelLoggerClient webChannelLoggerClient = null;
					try
					{
						webChannelLoggerClient = new WebChannelLoggerClient(_WebChannelFactory, _ClientForest, _ClientDomain, _ClientIdentifier, _passphrase);
						webChannelLoggerClient.FileStoragePath = _CurrentConfig.FileStoragePath;
						webChannelLoggerClient.StatusFileName = _StatusFileName;
						
						result = webChannelLoggerClient;
						// Cleared after handing the client to result so the catch block does not
						// dispose a client the caller now owns.
						webChannelLoggerClient = null;
					}
					catch
					{
						if (webChannelLoggerClient != null)
						{
							webChannelLoggerClient.Dispose();
						}
						// Disposes a partly set up client before rethrowing so a failed property
						// assignment does not leak it.
						throw;
					}
				}
			}
		}

		private void Dispose(bool disposing)
		{
			// The _IsDisposed flag makes repeated Dispose calls harmless; only the first call
			// closes the factory.
			lock (_SyncGate)
			{
				if (_IsDisposed == false)
				{
					if(disposing)
					{
						// Runs before _IsDisposed is set, because
						// TryTransitionToClosedCurrentFactory does nothing once the flag is true.
						TryTransitionToClosedCurrentFactory(_WebChannelFactory);
					}

					_WebChannelFactory = null;
					_IsDisposed = true;
				}
			}
		}

		private void _WebChannelFactory_Faulted(object sender, EventArgs e)
		{
			CommunicationsTraces.CommunicationTrace.TraceEvent(TraceEventType.Error, 0, "WebChannelFactory has been faulted.");
		}

		private void TryTransitionToClosedCurrentFactory(WebChannelFactory<ICommunicationLoggerServer> factory)
		{
			// After disposal the factory has already been released, so this is a no-op.
			if (_IsDisposed == false && factory != null)
			{
				factory.Faulted -= _WebChannelFactory_Faulted;
				try
				{
					// Close on a faulted communication object throws, so a faulted factory has to
					// be aborted.
					if (factory.State == CommunicationState.Faulted)
					{
						factory.Abort();
					}
					else
					{
						factory.Close();
					}
				}
				catch (ObjectDisposedException objectDisposedException)
				{
					CommunicationsTraces.CommunicationTrace.TraceData(TraceEventType.Information, 0, "TryTransitionToClosedCurrentFactory", objectDisposedException);
				}
				catch (InvalidOperationException invalidOperationException)
				{
					CommunicationsTraces.CommunicationTrace.TraceData(TraceEventType.Information, 0, "TryTransitionToClosedCurrentFactory", invalidOperationException);
				}
				catch (TimeoutException timeoutException)
				{
					CommunicationsTraces.CommunicationTrace.TraceData(TraceEventType.Information, 0, "TryTransitionToClosedCurrentFactory", timeoutException);
				}
				catch (CommunicationObjectFaultedException communicationObjectFaultedException)
				{
					CommunicationsTraces.CommunicationTrace.TraceData(TraceEventType.Information, 0, "TryTransitionToClosedCurrentFactory", communicationObjectFaultedException);
				}
				catch (Exception objectFaultedException)
				{
					// Closing errors that WCF is known to raise are only traced, so a
					// reconfiguration is not stopped by a bad old factory; any other exception is
					// traced and rethrown.
					CommunicationsTraces.CommunicationTrace.TraceData(
						TraceEventType.Information, 0,
						"TryTransitionToClosedCurrentFactory", objectFaultedException);

					throw;
				}
			}
		}
		#endregion //Private methods
	}
}
