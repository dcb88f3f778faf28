/*
 * Event data for the Control+Scroll routed event. The constructor reduces the raw wheel delta to a
 * direction, and InvokeEventHandler lets the routed-event system call ControlZoomEventHandler with
 * these typed arguments.
 */
namespace Daltemex.Presentation.Design
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    ///     Event data for the Control+Scroll zoom event.
    /// </summary>
    public class MoxieScrollViewerEventArgs : MouseEventArgs
    {
        private readonly int _delta;

        public int Delta
        {
            get
            {
                return _delta;
            }
        }

        /// <summary>
        /// A zero delta also yields -1: for example, 120 gives 1, while 0 and -120 both give -1.
        /// </summary>
        public MoxieScrollViewerEventArgs(MouseDevice mouse, int timestamp, int delta)
            : base(mouse, timestamp) 
        {
            // 1 if the wheel is scrolling forward, otherwise -1
            _delta = delta > 0 ? 1 : -1;
        }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            var handler =(MoxieScrollViewer.ControlZoomEventHandler)genericHandler;
            handler(genericTarget, this);
        }
    }
}
