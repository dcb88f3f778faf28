using Daltemex.EnterpriseSetupLibrary;

namespace MdscConfig
{
    public static class DaltemexServicesController
    {
        /// <summary>
        /// This flag is shared by both operations and is set only by the status callbacks, so each
        /// wait below depends on those callbacks arriving.
        /// </summary>
        public static bool ServicesAreStopped;

        public static void RestartDataServer(MoxieServiceRestartOptions configuration)
        {
            if (ServicesAreStopped)
            {
                // The loop below relies on the helper's status events to clear the flag.
                AsyncServiceControlHelper worker = new AsyncServiceControlHelper(configuration);
                {
                    //setup config so that nothing gets stoped
                    worker.StopServicesRequest = false;
                    worker.StartServicesRequest = true;

                    // The handler is removed before it is added so it is never attached twice.
                    worker.StatusChanged -= ServicesStartWorker_StatusChanged;
                    worker.StatusChanged += ServicesStartWorker_StatusChanged;
                };
                worker.CreateDelayedWorker();
                // Waits with no timeout until a status event sets the flag to false.
                while (ServicesAreStopped)
                {
                    System.Threading.Thread.Sleep(1000);
                }                 
            }
        }

        /// <summary>
        /// Returns straight away if the services are already recorded as stopped.
        /// </summary>
        public static void StopAllServices(MoxieServiceRestartOptions configuration)
        {
            if (ServicesAreStopped)
            {
                return;
            }
            AsyncServiceControlHelper serviceController = new AsyncServiceControlHelper(configuration);
            {
                serviceController.StatusChanged -= ServiceStopAsyncWorker_StatusChanged;
                serviceController.StatusChanged += ServiceStopAsyncWorker_StatusChanged;

                serviceController.StopServicesRequest = true;
                serviceController.StartServicesRequest = false;
            };
            serviceController.CreateDelayedWorker();
            // Waits with no timeout until a status event reports completion.
            while (!ServicesAreStopped)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        private static void ServicesStartWorker_StatusChanged(object sender, AsyncServiceControlArgs e)
        {
            // Reports completion as the inverse of the stopped flag, so a finished start sets it to false
            // and the restart loop then stops waiting.
            ServicesAreStopped = !e.IsCompleted;
        }

        private static void ServiceStopAsyncWorker_StatusChanged(object sender, AsyncServiceControlArgs e)
        {
            ServicesAreStopped = e.IsCompleted;
        }

    }
}
