/*
 * Stops and later restarts services through an AsyncServiceControlHelper while a modal progress
 * dialog shows their status. Each method builds a ServicesViewModel bound to a
 * ServiceProgressDialog, and subscribes a handler to the helper's StatusChanged that posts each
 * update to the owner window's dispatcher. It then sets the helper's request flag, calls
 * CreateDelayedWorker, and blocks in ShowDialog until a completed status sets DialogResult. The
 * static ServicesAreStopped flag links the two methods: StopAllServices returns at once when it is
 * already true, and RestartDataServer does nothing unless it is true.
 */
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Views;
using System;
using System.Windows;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    public static class RestartServices
    {
        /// <summary>
        /// Process-wide state. Set to true only when a stop reports completion, and back to false
        /// only when a start reports completion. It is public and writable, so other code can
        /// change it as well.
        /// </summary>
        public static bool ServicesAreStopped = false;

        public static void StopAllServices(string caption, Window owner , MoxieServiceRestartOptions configuration)
        {
            // A second stop request after a completed stop shows no dialog and contacts no
            // service.
            if (ServicesAreStopped)
                return;
            // Create the view model
            var vm = new ServicesViewModel();
            vm.Title = caption;
            vm.ProgressStatus = Properties.Resources.Txt_ServiceStatus_Stopping;

            ServiceProgressDialog view = new ServiceProgressDialog();
            view.DataContext = vm;

            // Create the service helper
            AsyncServiceControlHelper serviceControlHelper = new AsyncServiceControlHelper(configuration);

            //
            // Wire up the view model so we can respond to updates from the remote service
            // restart
            //
            EventHandler<AsyncServiceControlArgs> evntHndlr = new EventHandler<AsyncServiceControlArgs>((s, e) =>
            {
                // The update is posted to the owner's dispatcher, so the dialog and the view model
                // are changed on the owner's UI thread whatever thread raises StatusChanged.
                // BeginInvoke does not wait, so the helper is not blocked by the UI.
                owner.Dispatcher.BeginInvoke
                (
                    new Action<AsyncServiceControlArgs>((a) =>
                    {
                        if (a.IsCompleted)
                        {
                            // Setting DialogResult on a window opened with ShowDialog closes it,
                            // which lets ShowDialog below return.
                            view.DialogResult = true;
                            // The flag is only set on completion, so a stop that never reports
                            // completion leaves it false and a later call tries again.
                            ServicesAreStopped = true;
                        }
                        vm.ProgressStatus = a.Status;
                    }), e
                );

            });
            // The request flag and the handler are in place before CreateDelayedWorker, so
            // statuses reported after that call reach the dialog.
            serviceControlHelper.StopServicesRequest = true;
            serviceControlHelper.StatusChanged += evntHndlr;
            serviceControlHelper.CreateDelayedWorker();

            // Show the wait window
            view.Owner = owner;
            // Blocks here until a completed status closes the dialog or the user closes it. The
            // handler is detached only after that, so it stays attached for the whole wait.
            view.ShowDialog();

            // Remove event handler
            serviceControlHelper.StatusChanged -= evntHndlr;
        }

        public static void RestartDataServer(string caption, Window owner , MoxieServiceRestartOptions configuration)
        {
            // Only runs after a completed stop. Otherwise it returns without showing a dialog.
            if (ServicesAreStopped)
            {
                // Create the view model
                var vm = new ServicesViewModel();
                vm.Title = caption;
                vm.ProgressStatus = Properties.Resources.Txt_ServiceStatus_Starting;

                // Create the service helper
                AsyncServiceControlHelper serviceControlHelper = new AsyncServiceControlHelper(configuration);

                ServiceProgressDialog view = new ServiceProgressDialog();
                view.DataContext = vm;

                //
                // Wire up the view model so we can respond to updates from the remote service
                // restart
                //
                EventHandler<AsyncServiceControlArgs> evntHndlr = new EventHandler<AsyncServiceControlArgs>((s, e) =>
                {
                    owner.Dispatcher.BeginInvoke
                    (
                        new Action<AsyncServiceControlArgs>((a) =>
                        {
                            if (a.IsCompleted)
                            {
                                view.DialogResult = true;
                                // Clearing the flag lets a later StopAllServices call run again.
                                ServicesAreStopped = false;
                            }
                            vm.ProgressStatus = a.Status;
                        }), e
                    );

                });
                serviceControlHelper.StartServicesRequest = true;
                serviceControlHelper.StatusChanged += evntHndlr;
                serviceControlHelper.CreateDelayedWorker();

                // Show the wait window
                view.Owner = owner;
                view.ShowDialog();

                // Remove event handler
                serviceControlHelper.StatusChanged -= evntHndlr;
            }
        }

    }

}
