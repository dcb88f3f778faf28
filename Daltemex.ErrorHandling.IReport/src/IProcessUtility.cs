/*
 * Contract for stopping a process by ID and starting an executable, each exposed as an observable
 * of Unit.
 */
namespace Daltemex.ErrorHandling.IReport
{
    using System;
    using System.Reactive;

    internal interface IProcessUtility
    {
        IObservable<Unit> StopProcess(int processId, ExitOption exitOption, TimeSpan waitTimeout);
        IObservable<Unit> StartProcess(string processName, string arguments);
    }
}
