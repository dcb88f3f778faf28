/*
 * Controls monitor power through Win32 calls. Each public method broadcasts a monitor-power system
 * command with an on, standby or off state. The off and on paths also inject small relative mouse
 * movements.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Daltemex.ScriptClientExtension
{
    public static class ScreenControl
    {
        [DllImport("user32.dll")]
        static extern void mouse_event(Int32 dwFlags, Int32 dx, Int32 dy, Int32 dwData, UIntPtr dwExtraInfo);

        private const int MOUSEEVENTF_MOVE = 0x0001;

        [DllImport("user32.dll")]
        private static extern Int32
        SendMessage(int hWnd,           // handle to destination window 
           int hMsg,          // message 
           int wParam,       // first message parameter 
           int lParam);       // second message parameter

        private enum ScreenState : int
        {
            On = -1,
            StandBy = 1,
            Off = 2
        }

        public static void PowerOff()
        {
            mouse_event(MOUSEEVENTF_MOVE, 0, 1, 0, UIntPtr.Zero);
            SetScreenState(ScreenState.Off);
        }

        /// <summary>
        /// Sends the on state, then moves the pointer two pixels down, waits 100 ms and moves it
        /// back, so the pointer ends where it started.
        /// </summary>
        public static void PowerOn()
        {
            SetScreenState(ScreenState.On);
            mouse_event(MOUSEEVENTF_MOVE, 0, 2, 0, UIntPtr.Zero);
            Thread.Sleep(100);
            mouse_event(MOUSEEVENTF_MOVE, 0, -2, 0, UIntPtr.Zero);
        }

        public static void PowerStandby()
        {
            SetScreenState(ScreenState.StandBy);
        }

        /// <summary>
        /// Broadcasts WM_SYSCOMMAND with SC_MONITORPOWER to all top-level windows (HWND_BROADCAST)
        /// and passes the state as lParam.
        /// </summary>
        private static void SetScreenState(ScreenState state)
        {
            // Windows Vista, 7 and 8 monitor power management
            // http://msdn.microsoft.com/en-us/library/aa394670(v=vs.85).aspx
            SendMessage(0xffff, 0x0112, 0xF170, (int)state);
        }
    }
}
