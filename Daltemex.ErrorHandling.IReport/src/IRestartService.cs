/*
 * Contract for running a restart from RestartOptions, signalled through an observable of Unit.
 */
namespace Daltemex.ErrorHandling.IReport 
{
    using System;
    using System.Reactive;

    internal interface IRestartService
    {
        IObservable<Unit> Restart(RestartOptions options);
    }
}
