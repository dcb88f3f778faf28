/*
 * Static zoom factor and enabled flag that any caller can read or write, without checks.
 */
namespace Daltemex.Studio.Zoom
{
    public static class ZoomHelper
    {
        public static double ZoomValue { get; set; }

        public static void ZoomIn()
        {
        }

        public static void ZoomOut()
        {
        }

        public static bool IsEnabled { get; set; }
    }
}
