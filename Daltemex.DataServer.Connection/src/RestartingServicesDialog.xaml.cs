/*
 * A modal dialog, owned by the calling window, that restarts a list of services. Once its content
 * has first rendered, it starts a thread-pool task that calls TelvidorServices.RestartServices.
 * When that call raises RestartCompleted, the handler marshals back to the UI thread and sets
 * DialogResult to true, which closes the dialog and returns true from ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;


namespace Daltemex.DataServer.Connection
{
    public partial class RestartingServicesDialog : Window
    {
        private const string LogServerServiceName = "Daltemex Moxie Log Server";
        private const int maxSecondsToWait = 60;

        private readonly TelvidorServices _Services;
        List<string> servicesToRestart;
        private delegate void WaitDelegate();

        public RestartingServicesDialog(Window parent, TelvidorServices services, List<string> restofServicesTorestart)
        {
            if (parent == null) throw new ArgumentNullException("parent window");
            if (services == null) throw new ArgumentNullException("services");
            if (restofServicesTorestart == null) throw new ArgumentNullException("restofServicesTorestart");

            this.Owner = parent;

            InitializeComponent();

            _Services = services;
            // The handler removes itself after the first completion, so the shared
            // TelvidorServices instance keeps no reference to this dialog.
            _Services.RestartCompleted += _Services_RestartCompleted;
            servicesToRestart = restofServicesTorestart;
        }

        void _Services_RestartCompleted(object sender, EventArgs e)
        {
            // RestartCompleted is raised on the task's thread, so DialogResult must be set through
            // the dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.DialogResult = true;
            }));
            // This runs on the worker thread, usually before the queued BeginInvoke action
            // executes.
            _Services.RestartCompleted -= _Services_RestartCompleted;

        }

        /// <summary>
        /// ContentRendered fires after the first render, so the dialog is already visible when the
        /// restart begins.
        /// </summary>
        private void restartservicesWindow_ContentRendered(object sender, EventArgs e)
        {
            RestartDaltemexServices();

        }

        private void RestartDaltemexServices()
        {
            List<string> servicesStopped = new List<string>();
            List<string> errorMessages = new List<string>();
            List<string> servicesStarted = new List<string>();


            // The task runs on the thread pool and is not awaited, so the UI thread stays free.
            // Completion is signalled only through RestartCompleted.
            Task task = new Task(new Action(() =>
            {
                _Services.RestartServices(servicesToRestart, ref servicesStopped, ref errorMessages);
            }));

            task.Start();

        }
    }
}
