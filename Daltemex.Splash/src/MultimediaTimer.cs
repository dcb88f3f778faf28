using System;
using System.Threading;
using System.Windows.Forms;

namespace Daltemex.Splash
{
    /// <summary>
    /// A periodic timer: Tick every Period milliseconds once started, raised on the thread of
    /// SynchronizingForm when one is set (a tick is skipped while the last one waits there), else
    /// on a pool thread.
    /// </summary>
    internal sealed class MultimediaTimer : IDisposable
    {
        private System.Threading.Timer _Timer;
        private int _Pending;

        public event EventHandler Tick;

        /// <summary>Milliseconds between ticks.</summary>
        public int Period { get; set; }

        /// <summary>The accuracy asked for, in milliseconds (0: as fine as the system gives).</summary>
        public int Resolution { get; set; }

        public Form SynchronizingForm { get; set; }

        public void Start()
        {
            Stop();
            _Timer = new System.Threading.Timer(OnTimer, null, Period, Period);
        }

        public void Stop()
        {
            var timer = _Timer;
            _Timer = null;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void OnTimer(object state)
        {
            var form = SynchronizingForm;
            if (form == null)
            {
                OnTick();
                return;
            }
            if (!form.IsHandleCreated || Interlocked.Exchange(ref _Pending, 1) == 1)
            {
                return;
            }
            try
            {
                form.BeginInvoke(() =>
                {
                    _Pending = 0;
                    if (_Timer != null)
                    {
                        OnTick();
                    }
                });
            }
            catch (InvalidOperationException)
            {
                // The form's window is gone.
                _Pending = 0;
            }
        }

        private void OnTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
