/*
 * Reads display scaling in two ways and converts WPF device-independent coordinates into physical
 * screen pixels. Per-visual methods read TransformToDevice from the visual's PresentationSource;
 * M11 and M22 are the horizontal and vertical scale factors. When a visual has no presentation
 * source, GetDPI and GetDPIScaleFactor fall back to 96 DPI or a factor of 1. GetSystemDPI instead
 * queries the screen device context through Win32 GetDC and GetDeviceCaps. DPI is a small
 * immutable pair of integers.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CursorEx = Daltemex.Controls.EyeDropperTool.Cursor;
using SWM = System.Windows.Media;

namespace Daltemex.Controls.EyeDropperTool
{
    public static class DPIHelper
    {
        /// <summary>
        /// Evaluated once, when the type is first used, so later system DPI changes are not
        /// reflected.
        /// </summary>
        public static readonly DPI SystemDPI = GetSystemDPI();

        /// <summary>
        /// Gets the DPI of the provided visual.
        /// </summary>
        /// <param name="visual">The visual to get the DPI of.</param>
        /// <returns>The DPI of the provided visual</returns>
        public static DPI GetDPI(Visual visual)
        {
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }

            // A visual not yet connected to a shown window has no presentation source, so the
            // default DPI is returned.
            PresentationSource presentationSource = PresentationSource.FromVisual(visual);

            if (presentationSource == null)
            {
                return DPI.Default;
            }

            Matrix m = presentationSource.CompositionTarget.TransformToDevice;

            // Converts the scale factor back to DPI: a factor of 1.5 gives round(96 * 1.5) = 144.
            int dpiX = (int)Math.Round(DPI.Default.X * m.M11);
            int dpiY = (int)Math.Round(DPI.Default.Y * m.M22);

            return new DPI(dpiX, dpiY);
        }

        /// <summary>
        /// Gets the system DPI.
        /// </summary>
        /// <returns>The system DPI</returns>
        public static DPI GetSystemDPI()
        {
            // A zero window handle makes GetDC return the device context of the whole screen.
            IntPtr desktopWnd = IntPtr.Zero;
            IntPtr dc = IntPtr.Zero;

            try
            {
                dc = UnsafeNativeMethods.GetDC(desktopWnd);

                if (dc == IntPtr.Zero)
                {
                    // This can happen when the window is not visible
                    return DPI.Default;
                }

                int dpiX = UnsafeNativeMethods.GetDeviceCaps(dc, Constants.LOGPIXELSX);
                int dpiY = UnsafeNativeMethods.GetDeviceCaps(dc, Constants.LOGPIXELSY);

                return new DPI(dpiX, dpiY);
            }
            catch (Exception e)
            {
                // Out-of-memory is rethrown; any other failure is traced and answered with 96 DPI.
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                System.Diagnostics.Trace.TraceError("GetSystemDPI {0}", e);

                return DPI.Default;
            }
            finally
            {
                // The context is released only if GetDC succeeded, which also covers the early
                // return.
                if (dc != IntPtr.Zero)
                {
                    UnsafeNativeMethods.ReleaseDC(desktopWnd, dc);
                }
            }
        }

        /// <summary>
        /// Gets the DPI scale factor for the provided visual.
        /// </summary>
        /// <param name="visual">The visual to meassure the factor for.</param>
        /// <returns>The DPI scale factor for the provided visual</returns>
        public static System.Windows.Point GetDPIScaleFactor(Visual visual)
        {
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }

            PresentationSource presentationSource = PresentationSource.FromVisual(visual);

            if (presentationSource == null)
            {
                return new System.Windows.Point(1, 1);
            }

            Matrix m = presentationSource.CompositionTarget.TransformToDevice;

            // Returns the raw factors, e.g. (1.25, 1.25) at 125% scaling.
            return new System.Windows.Point(m.M11, m.M22);
        }

        public static System.Windows.Point TransformToScreen(Visual visual, System.Windows.Point p)
        {
            var factor = GetDPIScaleFactor(visual);

            // Truncates rather than rounds: (101, 50) at factor 1.5 gives (151, 75).
            return new System.Windows.Point((int)(p.X * factor.X), (int)(p.Y * factor.Y));
        }

        public static int TransformToScreen(Visual visual, double value, bool xAxis)
        {
            // Unlike GetDPIScaleFactor, this overload has no fallback and requires the visual to
            // be attached to a presentation source.
            var presentationSource = PresentationSource.FromVisual(visual);
            double dfactorx = presentationSource.CompositionTarget.TransformToDevice.M11;
            double dfactory = presentationSource.CompositionTarget.TransformToDevice.M22;
            double factor = xAxis ? dfactorx : dfactory;

            return (int)(value * factor);
        }
    }

    public struct DPI
    {
        private int _x;
        private int _y;

        /// <summary>
        /// 96 DPI corresponds to a scale factor of 1.
        /// </summary>
        public static readonly DPI Default = new DPI(96, 96);

        public DPI(int x, int y)
        {
            this._x = x;
            this._y = y;
        }

        public int X
        {
            get { return this._x; }
        }

        public int Y
        {
            get { return this._y; }
        }
    }

}
