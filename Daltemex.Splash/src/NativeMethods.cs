/*
 * Wraps the few user32 and gdi32 calls that draw a layered window and, when the platform is not
 * Win32NT, carries them out in managed code. On that path a device context is a number from a
 * counter kept in one dictionary, which maps it to the bitmap last selected into it.
 * UpdateLayeredWindow looks up the source context's bitmap there, so SelectObject must come before
 * it. It then makes a GDI+ Image from that bitmap, sets it as the form's background and turns the
 * blend's constant alpha into form opacity. DeleteObject frees a bitmap through GDI+, and DeleteDC
 * or ReleaseDC drops the context from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Daltemex.Splash
{
    /// <summary>
    /// The Win32 calls that blend the splash picture onto its layered window (user32, gdi32).
    /// Where Windows is not (Mono on Linux) these libraries are not there, and the same calls are
    /// done in managed code: a device context is a handle of this class, the bitmap selected into
    /// it is the one Bitmap.GetHbitmap gave, and UpdateLayeredWindow shows that bitmap as the
    /// window's background at the blend's opacity.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Flag tested on the managed path to decide whether the blend's constant alpha sets the
        /// opacity.
        /// </summary>
        public const int ULW_ALPHA = 0x02;
        public const byte AC_SRC_OVER = 0x00;
        public const byte AC_SRC_ALPHA = 0x01;

        /// <summary>
        /// Evaluated once, when the type is first used.
        /// </summary>
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        /// <summary>
        /// Every access locks this dictionary itself, since contexts can be created and used on
        /// different threads.
        /// </summary>
        private static readonly Dictionary<IntPtr, IntPtr> _SelectedBitmaps = new Dictionary<IntPtr, IntPtr>();
        /// <summary>
        /// Counter for managed contexts; the first handle is 1, so none can equal IntPtr.Zero, the
        /// null handle.
        /// </summary>
        private static int _LastContext;

        /// <summary>
        /// Sequential layout gives the same field order as the Win32 POINT, so it can be passed by
        /// ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;

            public Size(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        /// <summary>
        /// Pack = 1 keeps the four bytes adjacent, as the Win32 BLENDFUNCTION lays them out.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        public static IntPtr GetDC(IntPtr hWnd)
        {
            return IsWindows ? Win32GetDC(hWnd) : NewContext();
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            // On the managed path, 1 means the context was known and dropped and 0 means it was
            // not, like the Win32 int result.
            return IsWindows ? Win32ReleaseDC(hWnd, hDC) : ForgetContext(hDC) ? 1 : 0;
        }

        public static IntPtr CreateCompatibleDC(IntPtr hDC)
        {
            return IsWindows ? Win32CreateCompatibleDC(hDC) : NewContext();
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            return IsWindows ? Win32DeleteDC(hdc) : ForgetContext(hdc);
        }

        /// <summary>Selects the bitmap into the context; gives the one selected before.</summary>
        public static IntPtr SelectObject(IntPtr hDC, IntPtr hObject)
        {
            if (IsWindows)
            {
                return Win32SelectObject(hDC, hObject);
            }
            lock (_SelectedBitmaps)
            {
                IntPtr previous;
                // A context with no bitmap selected yet leaves previous at IntPtr.Zero.
                _SelectedBitmaps.TryGetValue(hDC, out previous);
                _SelectedBitmaps[hDC] = hObject;
                return previous;
            }
        }

        public static bool DeleteObject(IntPtr hObject)
        {
            // GDI+ returns status 0 (Ok) on success, hence the comparison.
            return IsWindows ? Win32DeleteObject(hObject) : GdipDisposeImage(hObject) == 0;
        }

        public static bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pprSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags)
        {
            if (IsWindows)
            {
                return Win32UpdateLayeredWindow(hwnd, hdcDst, ref pptDst, ref psize, hdcSrc, ref pprSrc, crKey, ref pblend, dwFlags);
            }
            // Control.FromHandle returns null for a handle that is not a control in this process,
            // so the call then fails with false.
            var form = Control.FromHandle(hwnd) as Form;
            IntPtr bitmap;
            lock (_SelectedBitmaps)
            {
                _SelectedBitmaps.TryGetValue(hdcSrc, out bitmap);
            }
            if (form == null || bitmap == IntPtr.Zero)
            {
                return false;
            }
            var previous = form.BackgroundImage;
            form.BackgroundImage = Image.FromHbitmap(bitmap);
            // With ULW_ALPHA set and SourceConstantAlpha 191, opacity is 191 / 255 ≈ 0.75; without
            // the flag the form is fully opaque.
            form.Opacity = (dwFlags & ULW_ALPHA) != 0 ? pblend.SourceConstantAlpha / 255.0 : 1.0;
            // The old image is disposed only after the new one is set, so the form never holds a
            // disposed image.
            if (previous != null)
            {
                previous.Dispose();
            }
            return true;
        }

        private static IntPtr NewContext()
        {
            // Interlocked.Increment gives each caller a distinct number even when calls run at the
            // same time.
            var context = new IntPtr(System.Threading.Interlocked.Increment(ref _LastContext));
            lock (_SelectedBitmaps)
            {
                // A new context starts with no bitmap, which UpdateLayeredWindow refuses with
                // false.
                _SelectedBitmaps[context] = IntPtr.Zero;
            }
            return context;
        }

        private static bool ForgetContext(IntPtr context)
        {
            lock (_SelectedBitmaps)
            {
                return _SelectedBitmaps.Remove(context);
            }
        }

        /// <summary>
        /// The entry points are mapped to Win32-prefixed names so the public wrappers can keep the
        /// Win32 names.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr Win32GetDC(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int Win32ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC", SetLastError = true)]
        private static extern IntPtr Win32CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC", SetLastError = true)]
        private static extern bool Win32DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        private static extern IntPtr Win32SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool Win32DeleteObject(IntPtr hObject);

        [DllImport("user32.dll", EntryPoint = "UpdateLayeredWindow", SetLastError = true)]
        private static extern bool Win32UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pprSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        /// <summary>Frees the GDI+ bitmap that Mono's Bitmap.GetHbitmap hands out as a bitmap handle.</summary>
        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);
    }
}
