using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daltemex.Presentation.Design
{
    /// <summary>Places the main window of another running program (a shape zone's background application).</summary>
    internal static class AppHelper
    {
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool MoveWindow(IntPtr window, int x, int y, int width, int height, [MarshalAs(UnmanagedType.Bool)] bool repaint);

        /// <summary>
        /// Moves and sizes the window of the program: the window of the title, else the main window of the first process of
        /// the name; false when none is found or it cannot be moved.
        /// </summary>
        public static bool PositionApplication(string processName, string windowTitle, int x, int y, int width, int height)
        {
            IntPtr window = IntPtr.Zero;
            if (!string.IsNullOrEmpty(windowTitle))
                window = FindWindow(null, windowTitle);
            if (window == IntPtr.Zero && !string.IsNullOrEmpty(processName))
            {
                var process = Process.GetProcessesByName(processName).FirstOrDefault(p => p.MainWindowHandle != IntPtr.Zero);
                if (process != null)
                    window = process.MainWindowHandle;
            }
            return window != IntPtr.Zero && MoveWindow(window, x, y, width, height, true);
        }
    }
}
