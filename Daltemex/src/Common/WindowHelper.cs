/*
 * Wraps Win32 and DWM calls for WPF windows: extending the glass frame into the client area,
 * checking whether composition is on, and editing window styles to strip the minimize and maximize
 * boxes, the icons and some system menu items. Every style method needs the window's native
 * handle, so the window must already be shown; otherwise the method throws
 * InvalidOperationException. Style reads and writes go through the private GetWindowLongPtr and
 * SetWindowLongPtr, which choose the 64-bit or 32-bit user32 export by pointer size.
 * GetWindowFrameThickness returns fixed sizes and does not ask the system.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;


namespace Daltemex.Common
{
    public static class WindowHelper
    {
        /// <summary>
        /// Because MF_BYCOMMAND is zero, passing only MF_DISABLED to EnableMenuItem makes it read
        /// the SC_ values as command IDs rather than as menu positions.
        /// </summary>
        private const int MF_BYCOMMAND = 0x00000000;
        private const int MF_BYPOSITION2 = 0x00000400;
        private const int SC_CLOSE = 0xF060;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_SIZE = 0xF000;
        private const int SC_MOVE = 0xF010;
        private const int SC_RESTORE = 0xF120;

        //GetWindowLong() constants
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Index of the extended style, which SetModalDialogWithNoIconSyle reads and then rewrites
        /// with WS_EX_DLGMODALFRAME added.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const uint MF_DISABLED = 0x00000002;

        //Defined in WinUser.h
        private const int WS_OVERLAPPED = 0x00000000;
        /// <summary>
        /// The value 0x80000000 is above int.MaxValue, so an unchecked cast is needed to store the
        /// top bit in an int.
        /// </summary>
        private const int WS_POPUP = unchecked((int)0x80000000);
        private const int WS_CHILD = 0x40000000;
        private const int WS_MINIMIZE = 0x20000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_DISABLED = 0x08000000;
        private const int WS_CLIPSIBLINGS = 0x04000000;
        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WS_MAXIMIZE = 0x01000000;
        private const int WS_CAPTION = 0x00C00000; //WS_BORDER | WS_DLGFRAME
        private const int WS_BORDER = 0x00800000;
        private const int WS_DLGFRAME = 0x00400000;
        private const int WS_VSCROLL = 0x00200000;
        private const int WS_HSCROLL = 0x00100000;
        private const int WS_SYSMENU = 0x00080000;
        private const int WS_THICKFRAME = 0x00040000;
        private const int WS_GROUP = 0x00020000;
        private const int WS_TABSTOP = 0x00010000;
        /// <summary>
        /// This is the same bit as WS_GROUP, so when RemoveMinMax clears the minimize box it also
        /// clears that bit.
        /// </summary>
        private const int WS_MINIMIZEBOX = 0x00020000;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_TILED = WS_OVERLAPPED;
        private const int WS_ICONIC = WS_MINIMIZE;
        private const int WS_SIZEBOX = WS_THICKFRAME;
        private const int WS_OVERLAPPEDWINDOW = (WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
        private const int WS_TILEDWINDOW = (WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX); private const int WS_POPUPWINDOW = (WS_POPUP | WS_BORDER | WS_SYSMENU);
        private const int WS_CHILDWINDOW = (WS_CHILD);
        /// <summary>
        /// Holds only the caption, system menu and sizing border; SetModalDialogWithIconStyle
        /// writes it as the whole style, so every other style bit, including the minimize and
        /// maximize boxes, is dropped.
        /// </summary>
        private const int WS_MODALDIALOG_WITH_ICON = (WS_CAPTION | WS_SYSMENU | WS_SIZEBOX);
        /*
         * Extended Window Styles
         */
        private const int WS_EX_DLGMODALFRAME = 0x00000001;
        private const int WS_EX_NOPARENTNOTIFY = 0x00000004;
        private const int WS_EX_TOPMOST = 0x00000008;
        private const int WS_EX_ACCEPTFILES = 0x00000010;
        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int WS_EX_MDICHILD = 0x00000040;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_WINDOWEDGE = 0x00000100;
        private const int WS_EX_CLIENTEDGE = 0x00000200;
        private const int WS_EX_CONTEXTHELP = 0x00000400;

        private const int WS_EX_RIGHT = 0x00001000;
        private const int WS_EX_LEFT = 0x00000000;
        private const int WS_EX_RTLREADING = 0x00002000;
        private const int WS_EX_LTRREADING = 0x00000000;
        private const int WS_EX_LEFTSCROLLBAR = 0x00004000;
        private const int WS_EX_RIGHTSCROLLBAR = 0x00000000;

        private const int WS_EX_CONTROLPARENT = 0x00010000;
        private const int WS_EX_STATICEDGE = 0x00020000;
        private const int WS_EX_APPWINDOW = 0x00040000;

        private const int WS_EX_OVERLAPPEDWINDOW = (WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE);
        private const int WS_EX_PALETTEWINDOW = (WS_EX_WINDOWEDGE | WS_EX_TOOLWINDOW | WS_EX_TOPMOST);
        private const int WS_EX_LAYERED = 0x00080000;

        private const int WS_EX_NOINHERITLAYOUT = 0x00100000;
        private const int WS_EX_LAYOUTRTL = 0x00400000;
        private const int WS_EX_NOACTIVATE = 0x08000000;

        //SetWindowPos constants
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;

        //SendMessage constants
        private const uint WM_SETICON = 0x0080;

        //DWM functions
        //Extends the window frame behind the client area
        //The attribute DwmIsCompositionEnabled is a boolean value that indicates whether Desktop Window Manager (DWM) composition is enabled.
        //Non-zero if DWM composition is enabled; otherwise, 0
        [DllImport("dwmapi.dll", PreserveSig = false, EntryPoint = "DwmExtendFrameIntoClientArea")]
        static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);
        /// <summary>
        /// With PreserveSig false, the interop layer returns the native out BOOL as the result and
        /// turns a failing HRESULT into an exception, which GlassAvailable catches.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false, EntryPoint = "DwmIsCompositionEnabled")]
        static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// Called with bReset 0, it returns the window's current system menu so that its items can
        /// be changed in place.
        /// </summary>
        [DllImport("USER32", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "GetSystemMenu", SetLastError = true)]
        private static extern IntPtr apiGetSystemMenu(IntPtr WindowHandle, int bReset);

        [DllImport("USER32", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "DeleteMenu", SetLastError = true)]
        private static extern int apiDeleteMenu(IntPtr MenuHandle, int Flags, int Pos);

        /// <summary>
        /// user32 exports GetWindowLongPtr only in 64-bit builds, so the 32-bit and 64-bit entry
        /// points are declared separately and GetWindowLongPtr below chooses between them.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLong64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern Int32 SetWindowLong32(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, Int32 nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(
            IntPtr hwnd, IntPtr hwndInsertAfter,
            int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(
            IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
        private static extern bool EnableMenuItem (
            IntPtr hMenu,
            uint uIDEnableItem,
            uint uEnable
            );

        /// <summary>
        /// Returns false and leaves the window untouched when composition is off or cannot be
        /// queried; otherwise hwnd must be the handle of a shown WPF window, because its HwndSource
        /// is looked up to clear the render background.
        /// </summary>
        public static bool ExtendGlassFrame(IntPtr hwnd, Thickness margin)
        {
            try
            {
                if (!GlassAvailable())
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            if (hwnd == IntPtr.Zero)
            {
                throw new InvalidOperationException(
                   "The Window must be shown before extending glass.");
            }

            HwndSource mainWindowSrc = HwndSource.FromHwnd(hwnd);
            // Clearing the composition background to transparent lets DWM's glass show through the
            // extended margins instead of the default opaque fill.
            mainWindowSrc.CompositionTarget.BackgroundColor = System.Windows.Media.Colors.Transparent;

            // The Thickness values are truncated to ints, so a left margin of 8.6 becomes 8.
            MARGINS margins = new MARGINS(margin);
            // A failing HRESULT raises an exception here, and this method does not catch it.
            DwmExtendFrameIntoClientArea(hwnd, ref margins);

            return true;
        }

        /// <summary>
        /// Check if glass is ready
        /// </summary>
        /// <returns></returns>
        public static bool GlassIsOn()
        {
            // Glass counts as on only when composition is enabled and both DWM registry values
            // under HKCU match; CompositionPolicy is read only if Composition already matched.
            if (GlassAvailable())
            {
                const string segkeyDwm = "SOFTWARE\\Microsoft\\Windows\\DWM";
                const string segvalComp = "Composition";
                const string segvalCompPolicy = "CompositionPolicy";

                //HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\DWM value DWORD Composition value 0x00000001 (1)
                //HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\DWM value DWORD CompositionPolicy value 0x00000002 (2)
                bool glassIsOn = false;
                try
                {

                    RegistryKey rk = Registry.CurrentUser.OpenSubKey(segkeyDwm);
                    if (rk != null)
                    {
                        // The cast needs a DWORD; a missing value gives null and a value of
                        // another type gives an object that cannot be cast, so both throw and the
                        // catch below turns them into false.
                        glassIsOn = (int)rk.GetValue(segvalComp) == 1;
                    }
                    rk.Close();
                    if (glassIsOn)
                    {
                        rk = Registry.CurrentUser.OpenSubKey(segkeyDwm);
                        if (rk != null)
                        {
                            glassIsOn = (int)rk.GetValue(segvalCompPolicy) == 2;
                        }
                        rk.Close();
                    }
                }
                catch (Exception)
                {
                    glassIsOn = false;
                }
                return glassIsOn;
            }
            return false;
        }

        public static bool GlassAvailable()
        {
            try
            {
                // A missing dwmapi.dll or a failing HRESULT throws, so false means either that
                // composition is off or that DWM could not be queried.
                return DwmIsCompositionEnabled();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The handle stays zero until the window has been shown, and the IntPtr overload then
        /// throws, but only after the composition checks pass; the WPF background is made
        /// transparent before any of these checks.
        /// </summary>
        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            //Set the background to transparent fromm WPF.
            window.Background = System.Windows.Media.Brushes.Transparent;

            return ExtendGlassFrame(hwnd, margin);

        }

        /// <summary>
        /// Set dialog style to normal resizeable window.
        /// </summary>
        /// <param name="window"></param>
        public static void SetModalDialogWithIconStyle(Window window)
        {
            // Replaces the whole style with WS_MODALDIALOG_WITH_ICON instead of adding to the
            // current one.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            if (hwnd == IntPtr.Zero)
            {
                throw new InvalidOperationException(
                    "The Window must be shown before Removing Minimize button.");
            }
            //Modify the window style.
            SetWindowLongPtr(hwnd, GWL_STYLE, (IntPtr)(WS_MODALDIALOG_WITH_ICON));
        }

        /// <summary>
        /// Call this function in order to set dialog window style without any icon in title bar and no background
        /// </summary>
        /// <param name="window"></param>
        public static void SetModalDialogWithNoIconSyle(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            if (hwnd == IntPtr.Zero)
            {
                throw new InvalidOperationException(
                    "The Window must be shown before removing Minimize.");
            }

            // The current extended style is read first and ORed with the modal frame bit, so
            // existing extended bits are kept.
            long extendedStyle = GetWindowLongPtr(hwnd, GWL_EXSTYLE).ToInt64();
            SetWindowLongPtr(hwnd, GWL_EXSTYLE, new IntPtr((long)extendedStyle | WS_EX_DLGMODALFRAME));

            // RemoveMinMax repeats the handle check, which has already passed at this point.
            RemoveMinMax(window);
            //Reset the icon to remove it from the window frame.
            SendMessage(hwnd, WM_SETICON, new IntPtr(0), IntPtr.Zero);
            // wParam 0 clears the small icon and wParam 1 clears the big one; a null lParam means
            // no icon.
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);

            // Only windows with NoResize lose Maximize, Minimize, Size and Restore in the system
            // menu; Close and Move stay enabled.
            if (window.ResizeMode == ResizeMode.NoResize)
            {
                //Disable all menu items exept close
                IntPtr hMenu = apiGetSystemMenu(hwnd, 0);
                EnableMenuItem(hMenu, SC_MAXIMIZE, MF_DISABLED);
                EnableMenuItem(hMenu, SC_MINIMIZE, MF_DISABLED);
                EnableMenuItem(hMenu, SC_SIZE, MF_DISABLED);
                EnableMenuItem(hMenu, SC_RESTORE, MF_DISABLED);
            }
        }

        private static System.IntPtr SetWindowLongPtr(System.IntPtr hWnd, int nIndex, System.IntPtr dwNewLong)
        {
            // On 32-bit builds SetWindowLong is used instead, and ToInt32 cannot overflow there
            // because pointers are 4 bytes; the return value is the previous style.
            return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, dwNewLong) : new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
        }

        private static System.IntPtr GetWindowLongPtr(System.IntPtr hWnd, int nIndex)
        {
            return IntPtr.Size == 8 ? GetWindowLong64(hWnd, nIndex) : GetWindowLong32(hWnd, nIndex);
        }

        public static void RemoveMinMax(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            if (hwnd == IntPtr.Zero)
            {
                throw new InvalidOperationException(
                    "The Window must be shown before removing Minimize.");
            }

            // The int masks sign-extend to long, so the high bits are kept; for example, a style
            // of 0x00CF0000 loses 0x00020000 and 0x00010000 and becomes 0x00CC0000.
            long style = GetWindowLongPtr(hwnd, GWL_STYLE).ToInt64();
            style &= ~WS_MINIMIZEBOX;
            style &= ~WS_MAXIMIZEBOX;
            SetWindowLongPtr(hwnd, GWL_STYLE, new IntPtr(style));
        }

        /// <summary>
        /// Gets the actual frame thickness of a window.
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public static Thickness GetWindowFrameThickness(this Window window)
        {
            // The sizes are fixed and not measured: SingleBorderWindow and ThreeDBorderWindow give
            // 8 left, 28 top, 8 right and 8 bottom, ToolWindow has a 26 top, and None or any other
            // style gives zero.
            switch (window.WindowStyle)
            {
                case WindowStyle.SingleBorderWindow:
                case WindowStyle.ThreeDBorderWindow:
                    return new Thickness(8, 28, 8, 8);
                case WindowStyle.ToolWindow:
                    return new Thickness(8, 26, 8, 8);
                case WindowStyle.None:
                default:
                    return new Thickness();
            }
        }

        //Win32 MARGINS struct
        struct MARGINS
        {
            /// <summary>
            /// The double sides are truncated to whole pixels and mapped by name, because Thickness
            /// orders its sides left, top, right, bottom.
            /// </summary>
            public MARGINS(Thickness t)
            {
                Left = (int)t.Left;
                Right = (int)t.Right;
                Top = (int)t.Top;
                Bottom = (int)t.Bottom;
            }
            /// <summary>
            /// The fields must stay in this Left, Right, Top, Bottom order, because the struct is
            /// passed by ref to DwmExtendFrameIntoClientArea and has to match the native MARGINS
            /// layout.
            /// </summary>
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }
    }
}
