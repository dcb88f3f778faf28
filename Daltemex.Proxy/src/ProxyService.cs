/*
 * Runs the proxy as a Windows service that, once started, retries backbone setup on a five-second
 * timer until it succeeds. Each attempt creates the administrator and runs proxy startup, agent
 * setup and listener setup in that order, then loads data folders and item values into the cache.
 * A failed status or an exception disposes the partly built administrator and re-enables the timer
 * for another try. Stop and shutdown dispose whatever administrator exists.
 */
using Daltemex.Backbone;
using Daltemex.BackboneHelper;
using Daltemex.BackboneHelper.Connection;
using Daltemex.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;

namespace Daltemex.Proxy
{
	public class ProxyService : ServiceBase
	{
		#region Ctor

		public ProxyService()
		{
			InitializeComponent();
		}

		#endregion Ctor

		#region Private Members

		private static string ProxyServiceName = "Daltemex Moxie Data Proxy";

		private IContainer components = null;

		private TelvidorBackboneAdministrator _BackboneHelper = null;

		private Timer _Tmr;

		private void _Tmr_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is turned off first so a slow attempt is not overlapped by the next tick;
			// only the failure paths turn it back on, so a successful attempt leaves it off.
			_Tmr.Enabled = false;
			try
			{
				InitializeBackboneHelper();
			}
			catch
			{
				if (_BackboneHelper != null)
				{
					_BackboneHelper.Dispose();
					_BackboneHelper = null;
				}
				_Tmr.Enabled = true;
			}
		}

		private void InitializeBackboneHelper()
		{
			_BackboneHelper = new TelvidorBackboneAdministrator();

			_BackboneHelper.ProxyStartup(Assembly.GetExecutingAssembly());

			ConnectAttemptStatus agentSetup = _BackboneHelper.ProxyAgentSetup();
			if (agentSetup != ConnectAttemptStatus.Success)
			{
				_BackboneHelper.Dispose();
				_BackboneHelper = null;
				_Tmr.Enabled = true;
				return;
			}

			CommunicationInitialization initListeners = _BackboneHelper.ProxyListener();
			if (initListeners != CommunicationInitialization.Success)
			{
				_BackboneHelper.Dispose();
				_BackboneHelper = null;
				_Tmr.Enabled = true;
				return;
			}

			_BackboneHelper.DataCacheHelper.LoadAllDataFolders(_BackboneHelper.BackboneReference);
			_BackboneHelper.DataCacheHelper.LoadAllDataItemValues(_BackboneHelper.BackboneReference);
		}

		private void InitializeComponent()
		{
			CanShutdown = true;
			ServiceName = "Daltemex Moxie Data Proxy";
		}

		#endregion Private Members

		#region Protected Overrides

		protected override void OnStart(string[] args)
		{
			ExceptionHandler.InitializeService(ProxyServiceName);

			_Tmr = new Timer();
			// In milliseconds, so the first attempt comes about five seconds after start, with the
			// same gap between retries.
			_Tmr.Interval = 5000;
			_Tmr.Elapsed += _Tmr_Elapsed;
			_Tmr.Enabled = true;
		}

		private void OnStopInternal()
		{
			if (_BackboneHelper != null)
			{
				_BackboneHelper.Dispose();
			}
		}

		protected override void OnStop()
		{
			OnStopInternal();
		}

		protected override void OnShutdown()
		{
			OnStopInternal();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Protected Overrides
	}
}
