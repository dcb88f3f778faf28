/*
 * Manual run request manager: holds the externally supplied request collection and a ten-second
 * retry timer. Requests that arrive while the manager is disabled are dropped by Process. On
 * enabling, every existing request is processed and the timer is started. On disabling, the timer
 * is stopped.
 */
using System;
using System.Timers;
using System.Windows.Threading;

using Daltemex.Data;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;
using System.Diagnostics;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	[Switch("Manual Run Request Manager", typeof(SourceSwitch))]
	public partial class ManualRunRequestManager : RunRequestManagerBase
	{
		#region properties

		private bool _IsProcessing = false;
		private readonly ManualRunRequestDecoratorCollection _ManualRunRequests;
		public ManualRunRequestDecoratorCollection ManualRunRequests { get { return _ManualRunRequests; } }

		/// <summary>
		/// Interval in milliseconds: 10000 gives one reprocess attempt every 10 seconds.
		/// </summary>
		private readonly Timer _ReprocessTimer = new Timer(10000);
		private readonly ManualRunRequestDecoratorCollection _ReprocessList = new ManualRunRequestDecoratorCollection();

		#endregion

		public ManualRunRequestManager(
            BackboneConnection connection,
            ScriptTaskDecoratorCollection scriptTasks,
            ManualRunRequestDecoratorCollection manualRunRequests
        )
			: base(connection, scriptTasks)
		{
			if (manualRunRequests == null) throw new ArgumentNullException("manualRunRequests");

			_ManualRunRequests = manualRunRequests;
			// The subscription starts in the constructor, but Process returns at once while
			// IsEnabled is false.
			ManualRunRequests.CollectionChanged += ManualRunRequests_CollectionChanged;
		}

		protected override void OnEnabled()
		{
			ProcessAll();

			// The handler is attached only when the timer is off and no tick is running, and it is
			// detached only when the timer is on.
			if (!_ReprocessTimer.Enabled && !_IsProcessing)
			{
				// Enable the reprocess timer now that everthing is up and running
				_ReprocessTimer.Elapsed += _ReprocessTimer_Elapsed;
				_ReprocessTimer.Enabled = true;
			}
		}

		protected override void OnDisabled()
		{
			if (_ReprocessTimer.Enabled)
			{
				_ReprocessTimer.Elapsed -= _ReprocessTimer_Elapsed;
				_ReprocessTimer.Enabled = false;
			}
		}
	}
}
