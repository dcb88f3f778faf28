/*
 * Registers the proxy as a Windows service that starts automatically under the LocalSystem
 * account; install tools find this class through RunInstaller(true) and run both installers added
 * in InitializeComponent.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Daltemex.Proxy
{
	[System.ComponentModel.RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private IContainer components = null;

		private ServiceProcessInstaller _serviceProcessInstallerProxy;

		private ServiceInstaller _proxyServiceInstaller;

		public ProjectInstaller()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			_serviceProcessInstallerProxy = new ServiceProcessInstaller();
			_proxyServiceInstaller = new ServiceInstaller();
			//
			// serviceProcessInstallerProxy
			//
			_serviceProcessInstallerProxy.Account = ServiceAccount.LocalSystem;
			_serviceProcessInstallerProxy.Password = null;
			_serviceProcessInstallerProxy.Username = null;
			//
			// proxyServiceInstaller
			//
			_proxyServiceInstaller.Description = "Daltemex Proxy Service for re-directing messages to an Daltemex Data Server";
			_proxyServiceInstaller.DisplayName = "Daltemex Proxy";
			_proxyServiceInstaller.ServiceName = "Daltemex Proxy";
			_proxyServiceInstaller.StartType = ServiceStartMode.Automatic;
			//
			// ProjectInstaller
			//
			Installers.AddRange(new Installer[] {
			    _serviceProcessInstallerProxy,
			    _proxyServiceInstaller});
		}
	}
}
