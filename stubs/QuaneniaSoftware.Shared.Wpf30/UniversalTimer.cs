// Stand-in for the vendor shared base's timer (QuaneniaSoftware.Windows.UniversalTimer): a timer whose callback
// runs on the thread (synchronization context) that created it, and whose due time and period can be changed.
using System;
using System.Threading;

namespace QuaneniaSoftware.Windows {

	/// <summary>A timer that calls back on the creating thread's synchronization context.</summary>
	public sealed class UniversalTimer : IDisposable {

		private readonly Action<UniversalTimer> callback;
		private readonly SynchronizationContext context;
		private readonly Timer timer;

		/// <summary>Creates a stopped timer that calls <paramref name="callback"/>.</summary>
		public UniversalTimer(Action<UniversalTimer> callback) {
			if (callback == null) throw new ArgumentNullException("callback");
			this.callback = callback;
			this.context = SynchronizationContext.Current;
			this.timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>Calls back once after <paramref name="dueTime"/> milliseconds; 0 stops the timer.</summary>
		public void Change(int dueTime) {
			timer.Change(dueTime > 0 ? dueTime : Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Calls back after <paramref name="dueTime"/> milliseconds (after one period when it is 0), then every
		/// <paramref name="period"/> milliseconds.
		/// </summary>
		public void Change(int dueTime, int period) {
			timer.Change(dueTime > 0 ? dueTime : period, period);
		}

		/// <summary>Stops the timer.</summary>
		public void Stop() {
			timer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		public void Dispose() {
			timer.Dispose();
		}

		private void OnTimer(object state) {
			if (context != null)
				context.Post(delegate { callback(this); }, null);
			else
				callback(this);
		}
	}
}
