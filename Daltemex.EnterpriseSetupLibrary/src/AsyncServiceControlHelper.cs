using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	/// AsyncServiceControlHelper:
	/// </summary>
	public class AsyncServiceControlHelper {
		/// <summary>
		/// Filled by the service lookup in DoWork with service names. _StatUses holds the matching
		/// statuses in the same positions.
		/// </summary>
		private List<string> _OmniServices = new List<string>();
		private List<string> _StatUses = new List<string>();
		private readonly TelvidorServices _Services = new TelvidorServices();
		private readonly MoxieServiceRestartOptions _configuration;

		/// <summary>Initializes a new instance of the <see cref="AsyncServiceControlHelper" /> class.</summary>
		/// <param name="configuration">The configuration.</param>
		/// <exception cref="System.ArgumentException">mdsc configuration enum is none</exception>
		public AsyncServiceControlHelper(MoxieServiceRestartOptions configuration) {
			// none is rejected because DoWork only distinguishes all from the specific services.
			if (configuration == MoxieServiceRestartOptions.none) {
				throw new ArgumentException("mdsc configuration enum is none");
			}

			_configuration = configuration;
			// The worker is started by CreateDelayedWorker, which the caller calls once it has set
			// StopServicesRequest, StartServicesRequest and its StatusChanged handlers.
		}

		#region StopServicesRequest:Public bool

		/// <summary>Gets or sets a value indicating whether [stop services request].</summary>
		/// <value>
		///   <c>true</c> if [stop services request]; otherwise, <c>false</c>.</value>
		public bool StopServicesRequest { get; set; }

		#endregion

		#region StartServicesRequest:Public bool

		/// <summary>Gets or sets a value indicating whether [start services request].</summary>
		/// <value>
		///   <c>true</c> if [start services request]; otherwise, <c>false</c>.</value>
		public bool StartServicesRequest { get; set; }

		#endregion

		#region StatusChanged event:Public event EventHandler<AsyncServiceControlArgs> StatusChanged

		/// <summary>
		///   StatusChanged event; raised when the status of the service operation changes.
		/// </summary>
		public event EventHandler<AsyncServiceControlArgs> StatusChanged {
			add       { _statusChanged += value; }
			remove    { _statusChanged -= value; }
		}

		#endregion

		#region _statusChanged:Private event EventHandler<AsyncServiceControlArgs>

		private event EventHandler<AsyncServiceControlArgs> _statusChanged;

		#endregion

		#region CreateDelayedWorker:Public void CreateDelayedWorker()

		public void CreateDelayedWorker() {
			Action worker = new Action(
				() => {
					System.Threading.Thread.Sleep(100);
					DoWork();
				}
			);
			Task.Factory.StartNew(worker);
		}

		#endregion

		#region DoWork:Private void DoWork()

		private void DoWork() {
			// Only all lists every service. Any other non-none option uses the specific list.
			if (_configuration == MoxieServiceRestartOptions.all) {
				_Services.FindAllServices(ref _OmniServices, ref _StatUses);
			}
			else {
				_Services.FindSpecificServices(ref _OmniServices, ref _StatUses);
			}

			// check for stop request
			if (StopServicesRequest) {
				// If both stop and start are requested, completion is raised twice, once after the
				// stop and once after the start.
				StopServices();
			}

			// optionally start services
			if (StartServicesRequest) {
				StartServices();
			}
		}

		#endregion

		#region StopServices:Private void StopServices()

		private void StopServices() {
			if (StopServicesRequest) {
				var stopped = new List<string>();
				var errors = new List<string>();
				_Services.StopServices(_OmniServices, ref stopped, ref errors);
				// The "stopping" status is reported only after the stop call returns and a
				// one-second pause has passed.
				System.Threading.Thread.Sleep(1000);
				OnProgressMade(Properties.Resources.Txt_ServiceStatus_Stopping);
				OnCompleted();
			}
		}

		#endregion

		#region StartServices:Private void StartServices()

		private void StartServices() {
			var stopped = new List<string>();
			var errors = new List<string>();
			OnProgressMade(Properties.Resources.Txt_ServiceStatus_Starting);
			_Services.StartServices(_OmniServices, ref stopped, ref errors);
			// Success is judged only by the errors list. The list of stopped services is ignored.
			if (errors.Count == 0) {
				OnProgressMade(Properties.Resources.Txt_ServiceStatus_FinishStarting);
			}
			else {
				OnProgressMade(Properties.Resources.Txt_ServiceStatus_FinishStartingWE);
			}
			System.Threading.Thread.Sleep(2000);
			OnCompleted();
		}

		#endregion

		#region OnProgressMade:Private void OnProgressMade(string status)

		/// <summary>
		///   Called when [progress made].
		/// </summary>
		/// <param name="status">
		///   The status.
		/// </param>
		private void OnProgressMade(string status) {
			if (_statusChanged != null) {
				_statusChanged(this, new AsyncServiceControlArgs { Status = status, IsCompleted = false });
			}
		}

		#endregion

		#region OnCompleted:Private void OnCompleted()

		/// <summary>
		///   Called when [completed].
		/// </summary>
		private void OnCompleted() {
			if (_statusChanged != null) {
				_statusChanged(this, new AsyncServiceControlArgs { IsCompleted = true});
			}
		}

		#endregion
	}
}
