// Stand-in for the layout engine's time manager (Daltemex.Presentation.TimeManager): it runs a zone's timeline as a WPF
// clock (started, stopped), and keeps the moment a designer seeks to. What the timeline animates is drawn by WPF; the engine's own scheduling is not rebuilt.
using System;
using System.Windows.Media.Animation;

namespace Daltemex.Presentation
{
    public class TimeManager
    {
        readonly Timeline _Timeline;
        Clock _Clock;

        public TimeManager(Timeline timeline)
        {
            _Timeline = timeline;
        }

        /// <summary>Starts the timeline's clock from its beginning.</summary>
        public void Run()
        {
            Stop();
            if (_Timeline == null)
                return;
            _Clock = _Timeline.CreateClock();
            if (_Clock.Controller != null)
                _Clock.Controller.Begin();
        }

        public void Stop()
        {
            if (_Clock != null && _Clock.Controller != null)
                _Clock.Controller.Stop();
            _Clock = null;
        }

        /// <summary>The moment last sought to.</summary>
        public TimeSpan CurrentTime { get; private set; }

        public bool IsShutdown { get; private set; }

        /// <summary>Moves the timeline's clock (when it runs) to the moment.</summary>
        public void Seek(TimeSpan time)
        {
            if (IsShutdown)
                throw new InvalidOperationException("The time manager is shut down.");
            CurrentTime = time;
            if (_Clock != null && _Clock.Controller != null)
                _Clock.Controller.Seek(time, TimeSeekOrigin.BeginTime);
        }

        public void Shutdown()
        {
            Stop();
            IsShutdown = true;
        }
    }
}
