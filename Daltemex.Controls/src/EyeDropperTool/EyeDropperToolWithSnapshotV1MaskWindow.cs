/*
 * Covers each of the first two screens with a mask window that shows a screenshot of that screen,
 * and reads the color under the pointer straight from the screen. OnCreateMaskWindows builds the
 * windows and their first captures. One second later, on the dispatcher, it recaptures every
 * screen through TakeSnapShots, which swaps a new bitmap, graphics and handle into each record and
 * then calls GetColor. GetColor copies the single pixel at the pointer, and UpdateMouseCursor uses
 * the pointer's nearness to the right and top edges to place the tooltip and to pick the color
 * cursor's corner.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace Daltemex.Controls.EyeDropperTool
{
    public sealed class EyeDropperToolWithSnapshotV1MaskWindow : EyeDropperSelectorMainView
    {
        private Color _overlay = Color.FromArgb(2, 1, 1, 1);
        /// <summary>
        /// Corner and color of the last cursor built; null until UpdateMouseCursor first runs, so
        /// the first call always builds a cursor.
        /// </summary>
        private CursorColorPosition? _previouscolorIndicatorPosition;
        /// <summary>
        /// Distance below which the pointer counts as near the right or top edge in
        /// UpdateMouseCursor.
        /// </summary>
        private const double MarginThreshold = 60;

        private Color _previouscolor = new Color();

        protected override void OnCreateMaskWindows()
        {
            // The windows and records must exist in _screenRecords before the delayed recapture
            // below walks that list.
            CreateDesktopMaskWindowsSnapShots();

            // The lambda is async, so the Action returns at its first await and the recapture runs
            // one second later, calling TakeSnapShots for each record in list order.
            var async = new Action(async () =>
            {
                await Task.Delay(1000);

                foreach (var record in _screenRecords)
                {
                    TakeSnapShots(record);
                }
            });
            
            //we have to close invoke this. the renderer has to be on the UI thread.
            Dispatcher.BeginInvoke(async, System.Windows.Threading.DispatcherPriority.Normal);
        }

        protected override void GetColor(ScreenSnapshotRecord screenRecord, Point point)
        {
            try
            {
                var window = screenRecord.MaskWindow;

                double x = screenRecord.ScreenBounds.X;
                double y = screenRecord.ScreenBounds.Y;

                // The window point is converted with DPIHelper.TransformToScreen and then offset
                // by the screen origin kept in ScreenBounds, giving the absolute position to
                // sample.
                var pS = DPIHelper.TransformToScreen(window, point);

                int colorX = (int)(x + pS.X);
                int colorY = (int)(y + pS.Y);
                var result = _singlePixelBitMap;

                // Only SinglePixelSize is copied into _singlePixelBitMap at 0,0, so GetPixel(0,0)
                // reads the live screen color under the pointer rather than the stored snapshot.
                _graphics.CopyFromScreen(
                    colorX, colorY,
                    0, 0,
                    SinglePixelSize,
                    CopyPixelOperation.SourceCopy);
                var pixelColor = result.GetPixel(0, 0);

                var color = Color.FromArgb(pixelColor.A, pixelColor.R, pixelColor.G, pixelColor.B);

                // Screen width minus the transformed X, which falls toward zero near the right
                // edge; e.g. 1920 - 1880 = 40, below MarginThreshold.
                var distanceFromLeftSide = screenRecord.ScreenBounds.Width - pS.X;
                UpdateMouseCursor(distanceFromLeftSide, window, color, point);

                Color = color;
            }
            catch (Exception ex)
            {
                // Any failure other than OutOfMemoryException is traced and dropped, leaving Color
                // at its last value.
                if (ex is OutOfMemoryException)
                    throw;
                Trace.TraceError("{0}", ex);
            }

        }
        

        private void UpdateMouseCursor(double distanceFromMargin, Window window, Color color, Point point)
        {
            // Example: distanceFromMargin 30 and point.Y 100 choose TopLeft with ypos -20; with
            // point.Y 10 as well, BottomLeft.
            var newPosition = CursorColorPosition.TopRight;

            var mmx = point.Y;
            var ypos = -20;
            // Both edges near is tested first, because each single-edge branch below would also
            // match that case.
            if (distanceFromMargin < MarginThreshold &&
                mmx < MarginThreshold)
            {
                newPosition = CursorColorPosition.BottomLeft;
                ypos = -20;
            }
            else if (distanceFromMargin < MarginThreshold)
            {
                newPosition = CursorColorPosition.TopLeft;
            }
            else if (point.Y < MarginThreshold)
            {
                newPosition = CursorColorPosition.BottomRight;
                ypos = 20;
            }
            else
            {
                newPosition = CursorColorPosition.TopRight;
            }


            // The tooltip is moved and relabeled on every call, even when the cursor itself is
            // reused below.
            Canvas.SetLeft((window as WpfScreenDesktopMask).toolTip, point.X + 40);
            Canvas.SetTop((window as WpfScreenDesktopMask).toolTip, point.Y + ypos);
            (window as WpfScreenDesktopMask).toolTip.Text = FormatColor(color);



            // A new cursor is built only when the corner or the color has changed, not on every
            // pointer move.
            if (_previouscolorIndicatorPosition != null &&
                _previouscolorIndicatorPosition.Value == newPosition && _previouscolor == color)
                return;

            _previouscolorIndicatorPosition = newPosition;
            _previouscolor = color;
            // ForceCursor makes this cursor override any cursor set on the window's child
            // elements.
            window.Cursor = _mouseCursorFactory.CreateCursor(color, newPosition);
            window.ForceCursor = true;
        }

        private void CreateDesktopMaskWindowsSnapShots()
        {
            var scaleFactor = DPIHelper.GetDPIScaleFactor(this);

            // Only the first two entries of AllScreens get a mask window and a record.
            var screens = System.Windows.Forms.Screen.AllScreens.Take(2);
            foreach (var screen in screens)
            {
                var bounds = screen.Bounds;
                double dpiFactorX = scaleFactor.X;
                var window = new WpfScreenDesktopMask();

                int x = bounds.X;
                int y = bounds.Y;

                // Both dimensions use the X scale factor; e.g. 1920x1080 at 1.25 gives a 2400x1350
                // capture.
                int width = (int)(bounds.Width * dpiFactorX);
                int height = (int)(bounds.Height * dpiFactorX);
                Size s = new Size(width, height);
                Bitmap result = new Bitmap(width, height);
                System.Drawing.Graphics g = Graphics.FromImage(result);

                g.CopyFromScreen(
                    x, y,
                    0, 0,
                    s,
                    CopyPixelOperation.SourceCopy);

                // The record keeps the unscaled bounds; GetColor and TakeSnapShots read its origin
                // and size.
                var rect = new Rect(new Point(x, y), new System.Windows.Size(bounds.Width, bounds.Height));

                // Bounds are divided by the scale factors to give WPF units; e.g. 1920 / 1.25 =
                // 1536 wide.
                window.Left = bounds.Left / scaleFactor.X;
                window.Top = bounds.Top / scaleFactor.Y;
                window.Width = bounds.Width / scaleFactor.X;
                window.Height = bounds.Height / scaleFactor.Y;

                window.Opacity = .01;

                window.Opacity = 1;

                window.image.Width = bounds.Width;
                window.image.Height = bounds.Height;
                window.image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                window.image.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                window.SnapsToDevicePixels = true;
                // The bitmap, its graphics and this GDI handle stay alive in the record;
                // TakeSnapShots releases them when it swaps in a new capture.
                IntPtr ptr = result.GetHbitmap();
                var temp = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, new Int32Rect(0, 0, s.Width, s.Height),
                    BitmapSizeOptions.FromWidthAndHeight(s.Width, s.Height));


                window.SetImageSource(temp);

                var nscreen = new ScreenSnapshotRecord()
                {
                    MaskWindow = window,
                    ScreenBounds = rect,
                    ScreenSnapshot = result,
                    ScreenGDIGraphics = g,
                    GDIPtr = ptr,
                    DPIFactor = dpiFactorX
                };

                _screenRecords.Add(nscreen);
            }
        }

        private void TakeSnapShots(ScreenSnapshotRecord record)
        {
            var window = record.MaskWindow as WpfScreenDesktopMask;

            var dpiFactor = record.DPIFactor;

            int x = (int)record.ScreenBounds.X;
            int y = (int)record.ScreenBounds.Y;

            // Same sizing rule as at creation, using the stored DPIFactor and ScreenBounds.
            int width = (int)(record.ScreenBounds.Width * dpiFactor);
            int height = (int)(record.ScreenBounds.Height * dpiFactor);
            Size s = new Size(width, height);
            // The window is made fully transparent while the screen is copied and is set back to 1
            // afterward.
            window.Opacity = 0;
            Bitmap result = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(result);


            g.CopyFromScreen(
                x, y,
                0, 0,
                s,
                CopyPixelOperation.SourceCopy);

            IntPtr ptr = result.GetHbitmap();

            // The record now holds the new bitmap, graphics and handle. The earlier ones are
            // released first.
            record.ScreenGDIGraphics?.Dispose();
            record.ScreenSnapshot?.Dispose();
            if (record.GDIPtr != IntPtr.Zero)
                UnsafeNativeMethods.DeleteObject(record.GDIPtr);
            record.ScreenSnapshot = result;
            record.ScreenGDIGraphics = g;
            record.GDIPtr = ptr;

            window.Opacity = 1;

            // Refreshes Color, the tooltip and the cursor for the current pointer position right
            // after the recapture, without waiting for a mouse move.
            var mousePosition = Mouse.GetPosition(window);
            GetColor(record, mousePosition);
        }
    }
}
