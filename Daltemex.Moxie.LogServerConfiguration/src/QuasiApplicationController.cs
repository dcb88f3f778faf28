/*
 * Drives the configuration window's startup and its reaction to repository state changes. Show
 * displays the main window, creates the repository service, subscribes to its state notifications
 * and opens it on a background task; the service is also published through the static
 * SingletonRepository. Each notification is brought onto the window's dispatcher thread, where its
 * state string is shown as progress. Retrieval-complete copies the parsed configuration into
 * ConfigOptions and enables Next, and update-complete runs the service restarter dialog and then
 * shuts the application down.
 */
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Repository;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;
using Daltemex.Moxie.ContentLogging.Configuration.Views;
using Daltemex.Moxie.Serialization;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Daltemex.Moxie.ContentLogging.Configuration;

internal class QuasiApplicationController
{
    /// <summary>
    /// Assigned in StartLogRepositoryService, so it is null until Show has run.
    /// </summary>
    public static ILogServerConfigRepositoryService SingletonRepository;
    /// <summary>
    /// Set once the configuration has been retrieved. It gates the enabling of the Next button.
    /// </summary>
    bool _LogServerConfigItemWasFound = false;

    private MainAppWindow _MainWindow = null;
    private MainAppWindowViewModel _MainWindowModel = null;
    private ILogServerConfigRepositoryService _Repository = null;

    public QuasiApplicationController(MainAppWindow mainWindow)
    {
        _MainWindow = mainWindow;
    }

    /// <summary>
    /// Must follow Show, because _Repository is only assigned there.
    /// </summary>
    public void Close()
    {
        _Repository.Close();
    }

    public void Show()
    {
        StartLogRepositoryService();
    }

    /// <summary>
    /// If parsing fails, the errors are ignored and ConfigOptions keeps its current values.
    /// </summary>
    private static void EnsureConfigurationIsUpdatedBasedOnRepositoryValue(string currentRepositoryValue)
    {
        string[] errors                          = null;
        ILogServerConfiguration newRepoConfig = null;

        ISerializerService service          = ModelUtilities.GetSerializerService();
        if (ModelUtilities.TryGetLogServerConfiguration(service, currentRepositoryValue, out newRepoConfig, out errors))
        {
            ModelUtilities.ReverseAdapter(newRepoConfig, ConfigOptions.ConfigurationOptions);
        }
    }

    private void EnsureEnableNextButton()
    {
        // The flag is set just before this call, so in practice Next is only enabled after a
        // retrieval-complete notification.
        if (_LogServerConfigItemWasFound)
        {
            _MainWindowModel.NextButtonVisible                                               = true;
            _MainWindowModel.NextButtonIsEnabled                                             = true;
            RetrieveCurrentLogServerConfigurationViewModel.SingletonModel.ProgressMessage    = LogServerRepositoryState.LogServerConfigurationRetrievalComplete.ToString();
        }
    }

    private void StartLogRepositoryService()
    {
        _MainWindow.Show();
        // The as cast yields null if the window has no "viewModel" resource of this type.
        _MainWindowModel = _MainWindow.Resources["viewModel"] as MainAppWindowViewModel;

        _Repository      = new MoxieLogServerConfigRepositoryService();
        // The handler is subscribed before Open, so no state change raised during opening is
        // missed.
        _Repository.RepositoryServiceStateChanged += _Repository_RepositoryServiceStateChanged;
        SingletonRepository = _Repository;

        Action startAction = () =>
                             {
                                 _Repository.Open();
                             };

        // Open runs on the thread pool, so its notifications arrive off the UI thread and are
        // marshalled by the handler below.
        Task.Factory.StartNew(startAction);
    }

    private void UpdateStatus(LogServerConfigRepositoryEventArgs args)
    {
        RetrieveCurrentLogServerConfigurationViewModel.SingletonModel.ProgressMessage    = args.State;

        // States travel as strings, so they are compared against the enum member names produced by
        // ToString.
        if (args.State == LogServerRepositoryState.LogServerConfigurationRetrievalComplete.ToString())
        {
            _LogServerConfigItemWasFound = true;
            EnsureConfigurationIsUpdatedBasedOnRepositoryValue(_Repository.RawLogServerConfiguration);
            EnsureEnableNextButton();
        }
        else if (args.State == LogServerRepositoryState.UpdateConfigurationComplete.ToString())
        {
            // The restarter dialog is modal; shutdown happens only after it closes and is
            // disposed.
            using (LogServerServiceRestarter restarter = new LogServerServiceRestarter(MainAppWindowViewModel.ServiceName, _MainWindow ))
            {
                restarter.ShowDialog();
            }
            Application.Current.Shutdown();
        }
    }

    void _Repository_RepositoryServiceStateChanged(object sender, LogServerConfigRepositoryEventArgs e)
    {
        // Only notifications raised off the UI thread are marshalled to UpdateStatus. Ones raised
        // on the UI thread call it directly.
        if (!_MainWindow.Dispatcher.CheckAccess() )
        {
            Action updateStatusAction = () =>
                                        {
                                            UpdateStatus(e);
                                        };

            // BeginInvoke queues the update and returns without waiting for the UI thread to run
            // it.
            _MainWindow.Dispatcher.BeginInvoke(updateStatusAction, DispatcherPriority.Normal, new object[] { });
        }
        else
        {
            UpdateStatus(e);
        }
    }
}
