/*
 * Shows a progress message with a cycling image in a status bar. StartDelayAnimation makes the
 * border visible and sets the text. It also starts a timer that steps through an image array every
 * 100 ms. StopDelayAnimation stops the timer and fades the border out: after a 1 second delay,
 * opacity falls to 0 over 2 seconds. The border is then hidden and its opacity restored. Starting
 * again while a fade is pending cancels the fade and restores opacity first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for statusbarDM.xaml
    /// </summary>
    public partial class StatusBarDM : UserControl
    {
        /// <summary>
        /// Filled from the ImageArray resource on Loaded. It stays null if that resource is missing
        /// or is not an Image array, and the timer then stops itself on its first tick.
        /// </summary>
        private Image[] _DelayImageSequence;

        private int CurrentImageIndex;
        private DispatcherTimer _DelayAnimationTimer;
        private AnimationClock _HidingClock;
        /// <summary>
        /// Opacity to put back after a fade ends or is cancelled. It is captured when the animation
        /// starts and again, as the unanimated base value, when a fade begins.
        /// </summary>
        private double _OriginalOpacity;

        #region HideAnim parameters
        static readonly TimeSpan HideBeginTime = TimeSpan.FromSeconds(1.0d);
        static readonly TimeSpan HideDuration = TimeSpan.FromSeconds(2.0d);
        static readonly TimeSpan TimerTickInterval = TimeSpan.FromMilliseconds(100.0d);
        #endregion

        public StatusBarDM()
        {
            this.InitializeComponent();

            //In order to setup the animation we need to wait until all our elments are set up,
            //most notably the Resources of this class.
            Loaded += new RoutedEventHandler(StatusBarDM_Loaded);

            //Setup timer
            _DelayAnimationTimer = new DispatcherTimer();
            _DelayAnimationTimer.Interval = TimerTickInterval;
            _DelayAnimationTimer.Tick += new EventHandler(DelayAnimationTimer_Tick);
        }

        /// <summary>
        /// Starts the delay animation timer.
        /// </summary>
        public void StartDelayAnimation(string firstMessage)
        {
            CurrentImageIndex = 0;

            // _HidingClock is never cleared after a fade completes, so this may also run on a
            // finished clock; CancelHide then only detaches it and restores opacity again.
            if (_HidingClock != null)
            {
                CancelHide();
            }

            _BorderTextProgress.Visibility = Visibility.Visible;

            UpdateProgressText(firstMessage);

            // Read after CancelHide has restored opacity, so a cancelled fade does not leave a
            // partly faded value as the baseline.
            _OriginalOpacity = _BorderTextProgress.Opacity;

            _DelayAnimationTimer.Start();
        }

        /// <summary>
        /// Stops the delay animation timer and hides the visual element.
        /// </summary>
        public void StopDelayAnimation()
        {
            _DelayAnimationTimer.Stop();
            StartHide();
        }

        public void UpdateProgressText(string progressMessage)
        {
            textMessage.Text = progressMessage;

        }

        private void StatusBarDM_Loaded(object sender, RoutedEventArgs e)
        {
            _DelayImageSequence = this.Resources["ImageArray"] as Image[];
        }

        private void DelayAnimationTimer_Tick(object sender, EventArgs e)
        {
            if (_DelayImageSequence != null)
            {
                // The index wraps around: with 8 images it runs 1 to 7 and then back to 0, so the
                // first tick after a start shows image 1, not image 0.
                CurrentImageIndex++;
                if (CurrentImageIndex > _DelayImageSequence.GetLength(0) - 1)
                {
                    CurrentImageIndex = 0;
                }
                delayImage.Source = _DelayImageSequence[CurrentImageIndex].Source;
            }
            else
            {
                _DelayAnimationTimer.Stop();
            }
        }


        private void StartHide()
        {
            // GetAnimationBaseValue ignores any running animation, so a fade started over another
            // fade still restores the real opacity.
            _OriginalOpacity = (double)_BorderTextProgress.GetAnimationBaseValue(Border.OpacityProperty);
            DoubleAnimation opacityAnimation = new DoubleAnimation(0, new Duration(HideDuration));

            // The clock waits 1 second before the 2 second fade to 0, so Completed fires about 3
            // seconds after StartHide.
            opacityAnimation.BeginTime = HideBeginTime;
            _HidingClock = opacityAnimation.CreateClock();
            _HidingClock.Completed += _HidingClock_Completed;

            // SnapshotAndReplace drops any animation already on Opacity and continues from its
            // current animated value.
            this._BorderTextProgress.ApplyAnimationClock(Border.OpacityProperty, _HidingClock, HandoffBehavior.SnapshotAndReplace);
        }


        void _HidingClock_Completed(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run once per clock.
            _HidingClock.Completed -= _HidingClock_Completed;

            _BorderTextProgress.Visibility = Visibility.Hidden;

            // Release the clock's hold on the bordertextProgress's Opacity property
            // so that we can properly restore it back to its original value.
            _BorderTextProgress.ApplyAnimationClock(Border.OpacityProperty, null);

            // Restore the original opacity value.
            _BorderTextProgress.Opacity = _OriginalOpacity;
        }

        private void CancelHide()
        {
            _HidingClock.Completed -= _HidingClock_Completed;

            // Detaching the clock before setting the local value lets the restored opacity show at
            // once, instead of being masked by the paused fade.
            _BorderTextProgress.ApplyAnimationClock(Border.OpacityProperty,
                null, HandoffBehavior.SnapshotAndReplace);

            _BorderTextProgress.Opacity = _OriginalOpacity;

        }
    }
}
