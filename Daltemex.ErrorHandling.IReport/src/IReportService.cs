/*
 * Contract for reporting an incident with report and restart options, exposed as an observable.
 */
namespace Daltemex.ErrorHandling.IReport 
{
    using System;
    using System.Reactive;

    internal interface IReportService
    {
        IObservable<Unit> ReportIncident(ReportOptions reportOptions, RestartOptions restartOptions);
    }
}
