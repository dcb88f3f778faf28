using System;
using System.Runtime.InteropServices;
using System.Threading;
using Daltemex.Common;
using Daltemex.Configuration;
using System.Collections.Concurrent;
using System.Linq;

namespace Daltemex.Script.Api.Concrete
{
	/// <summary>
	/// Used to change the power state of the monitor.
	/// </summary>
	internal static class ScreenControl
	{
		/// <summary>
		/// These values go out as the lParam of the monitor power message sent below.
		/// </summary>
		private enum ScreenState
		{
			On = -1,
			Off = 2,
			StandBy = 1,
		}

		[DllImport("user32.dll")]
		private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, UIntPtr dwExtraInfo);

		[DllImport("user32.dll")]
		private static extern int SendMessage(int hWnd, int hMsg, int wParam, int lParam);

		private const int MOUSEEVENTF_MOVE = 0x0001;

		/// <summary>Power the screen off.</summary>
		internal static void PowerOff()
		{
			SetScreenState(ScreenState.Off);
		}

		/// <summary>Powers the screen on and jiggles the mouse pointer to wake it.</summary>
		internal static void PowerOn()
		{
			SetScreenState(ScreenState.On);
			// Some displays don't like to wake up from the API in that they report like
			// everything worked fine but they're display nothing.
			// So the alternative is we have to simulate a mouse movement to get them to be
			// entirely cooperative with waking up.
			mouse_event(MOUSEEVENTF_MOVE, 0, 2, 0, UIntPtr.Zero);
			// The pause lets the first move register before the second one restores the pointer to
			// where it was.
			Thread.Sleep(100);
			// The opposite move puts the cursor back where it started.
			mouse_event(MOUSEEVENTF_MOVE, 0, -2, 0, UIntPtr.Zero);
		}

		/// <summary>Puts the screen into standby.</summary>
		internal static void PowerStandby()
		{
			SetScreenState(ScreenState.StandBy);
		}

		private static void SetScreenState(ScreenState state)
		{
			// Win Constants
			SendMessage(0xffff, 0x112, 0xf170, (int)state);
		}
	}
}
