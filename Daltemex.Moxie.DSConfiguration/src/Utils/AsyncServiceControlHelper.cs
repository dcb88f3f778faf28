using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Moxie.DSConfiguration.Properties;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
  /// <summary>
  /// Runs the stop and/or start work on a thread-pool task that CreateDelayedWorker starts, so
  /// every StatusChanged event is raised off the UI thread and handlers must marshal to the
  /// dispatcher.
  /// </summary>
  internal class AsyncServiceControlHelper
  {
    private readonly TelvidorServices _Services = new TelvidorServices();
    private readonly MoxieServiceRestartOptions _configuration; 
    private List<String> _OmniServices = new List<String>();
    private List<String> _StatUses = new List<String>();
    private event EventHandler<AsyncServiceControlArgs> _statusChanged;

    public AsyncServiceControlHelper(MoxieServiceRestartOptions configuration)
    {
      // A none configuration is rejected before any worker is started; any other value that is not
      // all selects the specific-service search.
      if (configuration == MoxieServiceRestartOptions.none)
        throw new ArgumentException("mdsc configuration enum is none");

      _configuration = configuration;

      // The task is started by CreateDelayedWorker, which the caller calls once it has set the two
      // request flags and its StatusChanged handlers.
    }

    /// <summary>
    /// Stop services in a separate thread so as not to block the UI 
    /// </summary>
    public void CreateDelayedWorker()
    {
      Action worker = delegate
      {
        // to ensure the equipment properties progress bar has enough time to display before it disappers
        Thread.Sleep(100);

        DoWork();
      };

      Task.Factory.StartNew(worker);
    }

    private void DoWork()
    {
      // find the services stat/ov2500
      if (_configuration == MoxieServiceRestartOptions.all)
        _Services.FindAllServices(ref _OmniServices, ref _StatUses);
      else
        _Services.FindSpecificServices(ref _OmniServices, ref _StatUses);

      // With both flags false the services are located but nothing is stopped or started and no
      // completion event is raised.
      if (StopServicesRequest)
        StopServices();

      // When both flags are set, OnCompleted fires twice, once after stopping and once after
      // starting, so a handler that closes on IsCompleted reacts to the first one.
      if (StartServicesRequest)
        StartServices();
    }

    /// <summary>
    /// Stop the relevant services. Wait for services to stop.
    /// </summary>
    private void StopServices()
    {
      if (StopServicesRequest)
      {
        List<String> services_stopped = new List<string>();
        List<String> error_services = new List<string>();

        // Only the service names found in _OmniServices are stopped or started; _StatUses is
        // filled but not used here.
        _Services.StopServices(
          _OmniServices,
          ref services_stopped,
          ref error_services);

        // The stop result lists are not inspected, so errors during stopping never change the
        // status text.
        Thread.Sleep(1000); // give a brief time when services has stopped for the UI status to update

        // propogate the final results   
        OnProgressMade(Daltemex.Moxie.DSConfiguration.Properties.Resources.Txt_ServiceStatus_Stopping);

        OnCompleted();
      }
    }

    private void StartServices()
    {
      List<String> services_started = new List<string>();
      List<String> error_services = new List<string>();

      OnProgressMade(Daltemex.Moxie.DSConfiguration.Properties.Resources.Txt_ServiceStatus_Starting);

      _Services.StartServices(
        _OmniServices,
        ref services_started,
        ref error_services);

      // propogate the final results
      if (error_services.Count == 0)
        OnProgressMade(Daltemex.Moxie.DSConfiguration.Properties.Resources.Txt_ServiceStatus_FinishStarting);
      else
        OnProgressMade(Daltemex.Moxie.DSConfiguration.Properties.Resources.Txt_ServiceStatus_FinishStartingWE);

      // Holds the final status on screen for two seconds before the completion event.
      Thread.Sleep(2000);

      OnCompleted();
    }

    public bool StopServicesRequest { get; set; }
    public bool StartServicesRequest { get; set; }

    public event EventHandler<AsyncServiceControlArgs> StatusChanged
    {
       add
      {
          _statusChanged += value;

      }
      remove
      {
        _statusChanged -= value;

      }

    }
    /// <summary>
    /// send update back to modelviewmodel for display purposes, notify completed if so specied
    /// </summary>
    void OnProgressMade(string status)
    {
      if (_statusChanged != null)
        _statusChanged(this, new AsyncServiceControlArgs { Status = status, IsCompleted = false });
    }

    void OnCompleted()
    {
      // The completion event carries a null Status, so handlers should not display it.
      if (_statusChanged != null)
        _statusChanged(this, new AsyncServiceControlArgs { IsCompleted = true });
    }

  }

  public class AsyncServiceControlArgs : EventArgs
  {
    public string Status { get; set; }
    public bool IsCompleted { get; set; }
  }

}
