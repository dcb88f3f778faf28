// Stand-in for enums of the ComponentArt input library (ComponentArt.Win.UI.Input) that part 003's
// range slider and axes use and that are not among its files; compiled into 003's assembly. The
// traversal directions are names for the two ways along an axis, as the axes and sliders call them.
namespace ComponentArt.Win.UI.Input
{
    public enum SliderTickMarkTraversalDirection
    {
        Decreasing = 0,
        Left = Decreasing,
        Down = Decreasing,
        Previous = Decreasing,
        Increasing = 1,
        Up = Increasing,
        Next = Increasing
    }

    /// <summary>The step to the next tick mark: the small or large change, any tick mark, or none named (the small change).</summary>
    public enum SliderTickMarkKind
    {
        None = 0,
        Small = 1,
        Large = 2,
        AnyKind = 3
    }

    public enum SliderAxisDateTimeIntervals
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year
    }
}
