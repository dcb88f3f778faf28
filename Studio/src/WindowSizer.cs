/*
 * Hooks a WPF window's message procedure so that, when asked for its maximize size and position,
 * the window fits the work area of the monitor nearest to it. If the taskbar is on that same
 * monitor and auto-hidden, one pixel is taken off the edge where the taskbar sits, leaving a strip
 * along that edge uncovered. Initialize only hooks a window that already has a handle; otherwise
 * it does nothing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Daltemex.Studio
{

    internal static class WindowSizer
    {
        private const Int32 MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>
        /// Pixels taken off the auto-hide taskbar's edge.
        /// </summary>
        private const Int32 ADJUSTMENT = 1;

        [DllImport("user32", EntryPoint = "GetMonitorInfo")]
        static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32", EntryPoint = "MonitorFromWindow")]
        static extern IntPtr MonitorFromWindow(IntPtr handle, Int32 flags);

        [DllImport("user32", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("shell32", EntryPoint = "SHAppBarMessage")]

        static extern Int32 SHAppBarMessage(Int32 dwMessage, ref APPBARDATA pData);

        public static void Initialize(Window window)
        {
            if (window == null) return;
            try
            {
                IntPtr handle = (new WindowInteropHelper(window)).Handle;
                // The handle is zero until the window is created; in that case no hook is added
                // and nothing retries.
                if (handle == IntPtr.Zero) return;

                HwndSource source = HwndSource.FromHwnd(handle);
                if (source != null) source.AddHook(WindowProc);
            }
            catch (Exception exception)
            {
               Trace.TraceError("Error Attaching Window Sizer {0}.", exception);
            }
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only this message is handled. It is marked handled even if the adjustment throws,
            // and all other messages pass through untouched.
            if (msg == 0x0024)
            {
                try
                {
                    WmGetMinMaxInfo(hwnd, lParam);
                }
                catch(Exception exception)
                {
                    Trace.TraceError("Error on  WmGetMinMaxInfo {0}.", exception);
                }
                handled = true;
            }
            return IntPtr.Zero;
        }
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the structure out of lParam; changes only take effect when written back
            // below.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Position is relative to the monitor origin: monitor left 1920 and work-area left
                // 1960 (a 40-pixel left taskbar) give x = 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // Size is the work area: 0..1920 by 0..1040 gives 1920x1040; the track size is set
                // equal so dragging cannot exceed it.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
                mmi.ptMaxTrackSize.x = mmi.ptMaxSize.x;
                mmi.ptMaxTrackSize.y = mmi.ptMaxSize.y;
                mmi = AdjustWorkingAreaForAutoHide(monitor, mmi);
                Marshal.StructureToPtr(mmi, lParam, true);
            }
        }
        private static MINMAXINFO AdjustWorkingAreaForAutoHide(IntPtr monitorContainingApplication, MINMAXINFO mmi)
        {
            // The taskbar is located by class name; the adjustment applies only when it is on the
            // application's monitor.
            IntPtr autoHideTaskBarHandle = FindWindow("Shell_TrayWnd", null);

            if (autoHideTaskBarHandle == IntPtr.Zero)
                return mmi;

            IntPtr monitorWithTaskBar = MonitorFromWindow(autoHideTaskBarHandle, MONITOR_DEFAULTTONEAREST);
            if (!monitorContainingApplication.Equals(monitorWithTaskBar)) return mmi;

            APPBARDATA abd = new APPBARDATA();
            abd.cbSize = Marshal.SizeOf(abd);
            abd.hWnd = autoHideTaskBarHandle;
            SHAppBarMessage(5, ref abd);
            // GetEdge reads abd.rc as left by the preceding call.
            ABEdge edge = GetEdge(abd.rc);
            // Any nonzero state result is treated as auto-hide.
            bool autoHide = Convert.ToBoolean(SHAppBarMessage(4, ref abd)); // ABM_GETSTATE = 4
            if (!autoHide) return mmi;
            // For the left or top edge the position moves in by one and the size shrinks by one (x
            // 0 to 1, width 1920 to 1919); for the right or bottom edge only the size shrinks.
            switch (edge)
            {
                case ABEdge.ABE_LEFT:
                    mmi.ptMaxPosition.x += ADJUSTMENT;
                    mmi.ptMaxTrackSize.x -= ADJUSTMENT;
                    mmi.ptMaxSize.x -= ADJUSTMENT;
                    break;
                case ABEdge.ABE_RIGHT:
                    mmi.ptMaxSize.x -= ADJUSTMENT;
                    mmi.ptMaxTrackSize.x -= ADJUSTMENT;
                    break;
                case ABEdge.ABE_TOP:
                    mmi.ptMaxPosition.y += ADJUSTMENT;
                    mmi.ptMaxTrackSize.y -= ADJUSTMENT;
                    mmi.ptMaxSize.y -= ADJUSTMENT;
                    break;
                case ABEdge.ABE_BOTTOM:
                    mmi.ptMaxSize.y -= ADJUSTMENT;
                    mmi.ptMaxTrackSize.y -= ADJUSTMENT;
                    break;
                default:
                    return mmi;
            }

            return mmi;
        }

        /// <summary>
        /// Example: left 0, top 0, right 40, bottom 1080 gives top equal to left and bottom greater
        /// than right, so left edge; left 0, top 1040, right 1920, bottom 1080 gives top greater
        /// than left, so bottom.
        /// </summary>
        private static ABEdge GetEdge(RECT rc)
        {
            ABEdge edge = ABEdge.ABE_UNDEFINED;
            if (rc.top == rc.left && rc.bottom > rc.right)
                edge = ABEdge.ABE_LEFT;
            else if (rc.top == rc.left && rc.bottom < rc.right)
                edge = ABEdge.ABE_TOP;
            else if (rc.top > rc.left)
                edge = ABEdge.ABE_BOTTOM;
            else
                edge = ABEdge.ABE_RIGHT;
            return edge;
        }

    }
}
