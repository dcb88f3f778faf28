namespace Daltemex.ErrorHandling.IReport
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.ServiceProcess;
    using Logger = Daltemex.ErrorHandling.Common.Logger;

    /// <summary>
    /// Wraps service stop and start as cold observables through ServiceController; like
    /// ProcessUtility, the work runs on each subscription.
    /// </summary>
    internal class ServiceUtility : IServiceUtility
    {
        public IObservable<Unit> StopService(string serviceName, ExitOption exitOption, TimeSpan waitTimeout)
        {
            // The work runs inside Subscribe, blocking the subscriber for up to waitTimeout.
            return Observable.Create<Unit>(
                (obs) =>
                {
                    // exitOption changes only the log line; both paths stop the service the same
                    // way.
                    if (exitOption == ExitOption.Kill)
                    {
                        Logger.LogMessage("Attempting to stop service '{0}'", serviceName);
                    }
                    else
                    {
                        Logger.LogMessage("Waiting for service '{0}' to stop", serviceName);
                    }

                    try
                    {
                        // An unknown service name fails when Status is read; the exception goes to
                        // OnError.
                        using (var controller = new ServiceController(serviceName))
                        {
                            // A service can only be stopped through the service control manager;
                            // one that is already stopping or stopped is just waited on.
                            var status = controller.Status;
                            if (status != ServiceControllerStatus.Stopped && status != ServiceControllerStatus.StopPending)
                            {
                                controller.Stop();
                            }

                            // Throws System.ServiceProcess.TimeoutException once waitTimeout
                            // passes, reported through OnError.
                            controller.WaitForStatus(ServiceControllerStatus.Stopped, waitTimeout);
                        }

                        obs.OnNext(Unit.Default);
                        obs.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        obs.OnError(ex);
                    }

                    // Nothing to cancel: the work is over when Subscribe returns.
                    return () => { };
                });
        }

        public IObservable<Unit> StartService(string serviceName, string startupArgs, TimeSpan waitTimeout)
        {
            return Observable.Create<Unit>(
                (obs) =>
                {
                    Logger.LogMessage("Attempting to start service '{0}' with startup args '{1}'", serviceName, startupArgs);
                    try
                    {
                        using (var controller = new ServiceController(serviceName))
                        {
                            // The arguments are split on spaces with empty entries dropped, and
                            // quotes are not honoured: "a  b" gives {"a", "b"}, and "\"x y\""
                            // gives two arguments.
                            if (string.IsNullOrWhiteSpace(startupArgs))
                            {
                                controller.Start();
                            }
                            else
                            {
                                controller.Start(startupArgs.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                            }

                            // Waits for Running; a timeout goes to OnError, as does a failed
                            // Start.
                            controller.WaitForStatus(ServiceControllerStatus.Running, waitTimeout);
                        }

                        obs.OnNext(Unit.Default);
                        obs.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        obs.OnError(ex);
                    }

                    return () => { };
                });
        }
    }
}
