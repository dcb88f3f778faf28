/*
 * Returns one of two shared boxed booleans, so passing a bool as an object needs no new
 * allocation.
 */
namespace Daltemex.MapBuilder
{
    internal static class BoolBoxes
    {
        internal static object Box(bool value)
        {
            if (value)
            {
                return BoolBoxes.TrueBox;
            }
            return BoolBoxes.FalseBox;
        }

        internal static object TrueBox = true;

        internal static object FalseBox = false;
    }
}
