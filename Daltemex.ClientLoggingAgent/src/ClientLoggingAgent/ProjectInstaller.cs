/*
 * Registers the agent as an automatically starting service that runs under the LocalSystem
 * account. InitializeComponent creates a process installer and a service installer and adds both
 * to Installers, so installing runs both of them. Dispose releases the components container before
 * the base installer cleans up.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// RunInstaller(true) lets installation tools find this class and run it.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        IContainer components;
        ServiceProcessInstaller CLAServiceProcessInstaller;
        ServiceInstaller CLAServiceInstaller;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// </summary>
        private void InitializeComponent()
        {
            this.CLAServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.CLAServiceInstaller        = new System.ServiceProcess.ServiceInstaller();

            // CLAServiceProcessInstaller
            this.CLAServiceProcessInstaller.Account  = ServiceAccount.LocalSystem;
            this.CLAServiceProcessInstaller.Password = null;
            this.CLAServiceProcessInstaller.Username = null;

            // CLAServiceInstaller
            this.CLAServiceInstaller.Description = "Client Logging Agent processes Moxie content logs and transfers them to the configured Log Server";
            this.CLAServiceInstaller.DisplayName = "Daltemex Moxie Client Logging Agent";
            this.CLAServiceInstaller.ServiceName = "Daltemex Moxie Client Logging Agent";
            this.CLAServiceInstaller.StartType   = ServiceStartMode.Automatic;

            // ProjectInstaller
            this.Installers.AddRange(new Installer[]
            {
                this.CLAServiceProcessInstaller,
                this.CLAServiceInstaller
            });
        }

        #endregion
    }
}
