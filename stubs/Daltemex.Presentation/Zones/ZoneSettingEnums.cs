// Stand-in for the layout engine's zone setting kinds (Daltemex.Presentation): the values of the clock, gauge, map,
// video capture and media settings the Layout Designer's property pages switch on.
namespace Daltemex.Presentation
{
    public enum ClockMode
    {
        Normal,
        CountDown,
        Timer,
        TimerPastTarget,
    }

    public enum TimerMode
    {
        CountUp,
        CountDown,
        Start,
        Stop,
        CountFromTimerStartToStop,
        CountSinceTargetDateTime,
        CountUntilTargetDateTime,
    }

    public enum ClockHandStyle
    {
        Color,
        Image,
    }

    public enum ClockHandCompleteStyle
    {
        None,
        Color,
        Image,
    }

    public enum GaugeTickPlacement
    {
        Automatic,
        Steps,
    }

    /// <summary>How a route is drawn on a map.</summary>
    public enum AnimationTypeEnum
    {
        Line,
        LineSegments,
        LineTrace,
        Arrows,
        FootPrints,
        FirstToLast,
        LastToFirst,
    }

    public enum VideoCaptureSource
    {
        Video,
        SmartCard,
    }
}
