/*
 * Reads and writes per-module zoom levels kept on ModuleProperties, and keeps the main window's
 * shared zoom control in step for whichever module is focused. A null item or unknown module reads
 * as 1.0 and makes writes do nothing.
 */
using Daltemex.Module.Services;

namespace Daltemex.Studio.Services
{
    public class ZoomService : HostServiceBase, IZoomService
    {
        public ZoomService()
        {
            Name = "Zoom Service";
        }

        public double GetValue(BasicItem item)
        {
            return GetZoomValue(item);
        }

        public void SetValue(BasicItem item, double value)
        {
            SetZoomValue(item, value);
        }

        /// <summary>
        /// Bounds exposed to callers; SetValue stores the value it is given as is.
        /// </summary>
        public double Max { get { return 5.0; } }
        public double Min { get { return 0.2; } }

        private static double GetZoomValue(BasicItem item)
        {
            if (item == null)
            {
                return 1.0;
            }

            ModuleProperties p = ModuleManager.GetModuleProperties(item.ModuleName);
            if (p == null)
            {
                return 1.0;
            }

            // For the focused module the live zoom control wins: if the user zoomed through it,
            // its value is copied back into the module's properties before being returned.
            if (p.IsFocused)
            {
                // Sync current tab value
                double current = App.MainForm.ZoomControl.ZoomValue;
                p.ZoomValue = current;
                return current;
            }
            else
            {
                // Return original value stored at the tab level
                return p.ZoomValue;
            }
        }

        private static void SetZoomValue(BasicItem item, double value)
        {
            if (item == null)
            {
                return;
            }

            ModuleProperties p = ModuleManager.GetModuleProperties(item.ModuleName);
            if (p == null)
            {
                return;
            }

            p.ZoomValue = value; // Set value in ModuleProperty

            // Unfocused modules only keep the value, so it takes effect on screen when they read
            // it back while focused.
            if (p.IsFocused)
            {
                App.MainForm.ZoomControl.ZoomValue = value;
            }
        }
    }
}
