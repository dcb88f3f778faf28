/*
 * Shows a connection wizard at startup and then closes the application. The constructor starts a
 * 10 ms timer. Its first Elapsed stops the timer and runs the wizard on the UI thread through the
 * dispatcher. If the wizard returns true, TelvidorServices lists the installed product services
 * other than the agent and data server, and a modal dialog restarts them. The wizard's connection
 * is then disposed and the application shuts down with exit code 0.
 */
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Connection;
using Daltemex.Connection;
using System.Collections.Generic;


namespace Daltemex.DataServer.Connection
{
    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so any UI work it triggers
        /// has to go through the Dispatcher.
        /// </summary>
        private Timer _Timer;
        private readonly TelvidorServices _Services;

        public MainWindow()
        {
            // When this window closes, the process will close
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            this.Closed += MainWindow_Closed;
            _Services = new TelvidorServices();
            InitializeComponent();
            this.Icon = new BitmapImage(new Uri("pack://application:,,,/Daltemex.Connection;component/Images/DataServerConnection.ico"));
            this.ShowInTaskbar = true;

            // Deferring through the timer lets the constructor return before the wizard is shown.
            StartTimer();
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Dispatcher.InvokeShutdown();
        }

        private void StartTimer()
        {
            _Timer = new Timer();
            // AutoReset keeps its default of true, so the timer would fire every 10 ms until the
            // handler stops it.
            _Timer.Interval = 10;
            _Timer.Elapsed += _Timer_Elapsed;
            _Timer.Start();
        }

        private void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps further Elapsed events from arriving while the blocking
            // Dispatcher.Invoke below waits for the wizard.
            _Timer.Stop();
            try
            {
                ShowConnection();
            }
            catch (Exception ex)
            {
                // Dispatcher.Invoke rethrows exceptions from the dispatched work on this thread,
                // where they are only traced.
                Trace.TraceError("{0}", ex);
            }
        }

        private void ShowConnection()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                bool? showWizard = null;

                string deployId = Guid.Empty.ToString();

                ConnectionWizard wizard = ConnectionWizardFactory.GetConnectionWizardObject(deployId, false, false);

                try
                {
                    showWizard = wizard.ShowWizard();
                    // ShowWizard returns bool?, so both false and null skip the service restart.
                    if (showWizard == true)
                    {
                        List<string> restOfServices = new List<string>();
                        if (_Services != null && _Services.CheckIfAnyOmniServicesToRestart(ref restOfServices))
                        {
                            if (restOfServices != null)
                            {
                                RestartingServicesDialog restartDlg = new RestartingServicesDialog(this, _Services, restOfServices);
                                restartDlg.ShowDialog();
                            }
                        }
                    }
                    // Close raises Closed, which calls InvokeShutdown. The finally block below
                    // still runs afterwards.
                    Close();
                }
                finally
                {
                    try
                    {
                        if (wizard != null)
                        {
                            wizard.DisposeConnection();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs even when the wizard or DisposeConnection throws, so the exit code
                        // is 0 in every case.
                        Application.Current.Shutdown(0);
                    }
                }
            }));
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;
        }
    }
}
