/*
 * Contract for stopping a named service with an exit option and timeout, and for starting one with
 * startup arguments, both exposed as observables.
 */
namespace Daltemex.ErrorHandling.IReport
{
    using System;
    using System.Reactive;
    using System.ServiceProcess;

    internal interface IServiceUtility
    {
        IObservable<Unit> StopService(string serviceName, ExitOption exitOption, TimeSpan waitTimeout);
        IObservable<Unit> StartService(string serviceName, string startupArgs, TimeSpan waitTimeout);
    }
}
