/*
 * Manages one borderless, transparent WPF window that is created lazily and shared by all callers
 * through a static field. ShowTransparentWindow creates it if needed, makes it the application's
 * main window and shows it at zero opacity. HideTransparentWindow closes it and clears the field.
 * MoxieSplashScreen calls HideTransparentWindow at the end of its fade-out. The SetWindowLong
 * wrapper lets the Loaded handler add a tool-window style, whichever pointer size the process
 * uses.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Daltemex.Splash
{
    public static class TransparentWindow
    {
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        static extern Int32 IntSetWindowLong(IntPtr hWnd, int nIndex, Int32 dwNewLong);

        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        public static extern void SetLastError(int dwErrorCode);

        public static Window Window
        {
            get
            {
                return GetHiddenWindow();
            }
        }

        /// <summary>
        /// Returns the previous value. It throws Win32Exception only when that value is zero and
        /// the last error is nonzero, because a previous value of zero is legitimate on its own.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            // Win32 SetWindowLong doesn't clear error on success
            SetLastError(0);

            if (IntPtr.Size == 4)
            {
                // use SetWindowLong
                Int32 tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                // use SetWindowLongPtr
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }

            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            }

            return result;
        }

        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // Keeps the low 32 bits with no overflow check; it is only called on the
            // 4-byte-pointer path.
            return unchecked((int)intPtr.ToInt64());
        }

        /// <summary>
        /// Does nothing when no window exists, so repeated calls are harmless; the next Show or
        /// Window access builds a fresh window.
        /// </summary>
        public static void HideTransparentWindow()
        {
            if (_HiddenWindow != null)
            {
                _HiddenWindow.ShowInTaskbar = false;
                _HiddenWindow.Close();
                _HiddenWindow = null;
            }
        }

        public static void ShowTransparentWindow()
        {
            // Requires Application.Current to be non-null for the MainWindow assignment. The
            // window is topmost only while Show runs, which brings it to the front, and zero
            // opacity keeps it invisible.
            InitializeHiddenWindow();
            _HiddenWindow.Topmost = true;
            _HiddenWindow.Opacity = 0;
            Application.Current.MainWindow = _HiddenWindow;
            _HiddenWindow.Show();
            _HiddenWindow.Topmost = false;
        }

        private static Window GetHiddenWindow()
        {
            InitializeHiddenWindow();
            return _HiddenWindow;
        }

        private static void InitializeHiddenWindow()
        {
            if (_HiddenWindow == null)
            {
                // Splash geometry is copied only if the splash form exists when the window is
                // created, offset 200 right and 50 down; otherwise WPF defaults apply.
                // AllowsTransparency must be set before the window is first shown, with
                // WindowStyle None.
                _HiddenWindow = new Window();
                if (MoxieSplashScreen.SplashForm != null)
                {
                    _HiddenWindow.Top = MoxieSplashScreen.SplashForm.Top + 50;
                    _HiddenWindow.Left = MoxieSplashScreen.SplashForm.Left + 200;
                    _HiddenWindow.Width = MoxieSplashScreen.SplashForm.Width;
                    _HiddenWindow.Height = MoxieSplashScreen.SplashForm.Height;
                }
                _HiddenWindow.WindowStyle = WindowStyle.None;
                _HiddenWindow.ResizeMode = ResizeMode.NoResize;
                _HiddenWindow.ShowInTaskbar = false;
                _HiddenWindow.AllowsTransparency = true;
                _HiddenWindow.Loaded += Window_Loaded;
            }
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            const int WS_EX_TOOLWINDOW = 0x00000080;
            const int GWL_EXSTYLE = -20;
            
            // The window handle exists only once it is loaded. WS_EX_TOOLWINDOW keeps the window
            // out of the Alt+Tab list.
            var extendedStyle = new WindowInteropHelper(_HiddenWindow);
            IntPtr currentStyle = GetWindowLong(extendedStyle.Handle, GWL_EXSTYLE);

            var newValue = (int)currentStyle;
            newValue |= WS_EX_TOOLWINDOW;

            SetWindowLong(extendedStyle.Handle, GWL_EXSTYLE, new IntPtr(newValue));
        }

        private static Window _HiddenWindow = null;
    }
}
