/*
 * Registers the service with Windows at install time. It runs under LocalSystem, so no credentials
 * are set, and starts automatically at boot. The ServiceName set here has to match the one set in
 * Service so that the installed entry controls this process.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace SqlLinkService
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private ServiceProcessInstaller _ServiceProcessInstaller;
        private ServiceInstaller _ServiceInstaller;
        private System.ComponentModel.IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }
        
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (components != null))) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region  Designer generated code
        private void InitializeComponent()
        {
            this._ServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this._ServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // _ServiceProcessInstaller
            // 
            this._ServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this._ServiceProcessInstaller.Password = null;
            this._ServiceProcessInstaller.Username = null;
            // 
            // _ServiceInstaller
            // 
            this._ServiceInstaller.ServiceName = "Daltemex SQLLink 4 Service";
            this._ServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this._ServiceProcessInstaller,
            this._ServiceInstaller});
        }
        #endregion
    }
}
