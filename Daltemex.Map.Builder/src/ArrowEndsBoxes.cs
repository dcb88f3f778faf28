/*
 * Keeps one pre-boxed object for each ArrowEnds value. Code that needs the value as an object then
 * reuses that instance instead of boxing again on every call.
 */
namespace Daltemex.MapBuilder
{
    using Daltemex.MapBuilder.Controls;

    internal static class ArrowEndsBoxes
    {
        internal static object Box(ArrowEnds value)
        {
            object result = null;
            switch (value)
            {
                case ArrowEnds.None:
                    result = NoneBox;
                    break;
                case ArrowEnds.StartOpen:
                    result = StartOpenBox;
                    break;
                case ArrowEnds.EndOpen:
                    result = EndOpenBox;
                    break;
                case ArrowEnds.BothOpen:
                    result = BothOpenBox;
                    break;
                case ArrowEnds.StartClosed:
                    result = StartClosedBox;
                    break;
                case ArrowEnds.EndClosed:
                    result = EndClosedBox;
                    break;
                case ArrowEnds.StartOpenEndClosed:
                    result = StartOpenEndClosedBox;
                    break;
                case ArrowEnds.StartClosedEndClosed:
                    result = StartClosedEndClosedBox;
                    break;
                case ArrowEnds.StartClosedEndOpen:
                    result = StartClosedEndOpenBox;
                    break;
                // Any value other than the nine listed leaves result null, so Box returns null
                // rather than a new box.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Each field is boxed once, when the class is initialized. Box returns these same
        /// references, so equal values also share one reference.
        /// </summary>
        internal static object NoneBox = ArrowEnds.None;

        internal static object StartOpenBox = ArrowEnds.StartOpen;

        internal static object EndOpenBox = ArrowEnds.EndOpen;

        internal static object BothOpenBox = ArrowEnds.BothOpen;

        internal static object StartClosedBox = ArrowEnds.StartClosed;

        internal static object EndClosedBox = ArrowEnds.EndClosed;

        internal static object StartOpenEndClosedBox = ArrowEnds.StartOpenEndClosed;

        internal static object StartClosedEndClosedBox = ArrowEnds.StartClosedEndClosed;

        internal static object StartClosedEndOpenBox = ArrowEnds.StartClosedEndOpen;
    }
}
