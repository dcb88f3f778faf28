/*
 * Modal progress dialog whose message is followed by one to three dots, refreshed every half
 * second. ShowProgress starts the timer and queues ShowDialog on the dispatcher, so it returns at
 * once. StopProgress stops the timer and closes the window. If StopProgress runs before the queued
 * call, the dialog never opens.
 */
namespace DPServerAuthConfig.Views
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private DispatcherTimer _timer;
        private string _text;

        public ProgressWindow()
        {
            InitializeComponent();
            _timer = new DispatcherTimer(DispatcherPriority.Normal);
            _timer.Interval = TimeSpan.FromSeconds(0.5);
            _timer.Tick += _timer_Tick;
            Closed += ProgressWindow_Closed;
        }

        public void ShowProgress(string text)
        {
            _text = text;
            txtProgress.Text = _text;
            _timer.Start();
            Action openDialog = delegate
            {
                if (_timer.IsEnabled)
                {
                    ShowDialog();
                }
            };

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, openDialog);
        }

        public void StopProgress()
        {
            _timer.Stop();
            if (this.IsVisible)
            {
                // WPF allows DialogResult only on a window shown as a dialog, hence the visibility
                // check. Setting it also ends ShowDialog.
                this.DialogResult = true;
            }
            this.Close();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // The dot count follows the wall-clock second. For example, second 47 gives 47 % 3 =
            // 2, which shows three dots.
            int x = DateTime.Now.Second % 3;
            txtProgress.Text = _text + " " + new string('.', x + 1);
        }

        private void ProgressWindow_Closed(object sender, EventArgs e)
        {
            _timer.Tick -= _timer_Tick;
            _timer.Stop();
            Closed -= ProgressWindow_Closed;
        }
    }
}
