/*
 * Implements mask creation and color sampling for the eyedropper window. For the primary screen
 * only, it creates a WpfScreenDesktopMask covering the virtual screen size, captures the screen
 * into a bitmap that the mask displays, and stores the bitmap, its Graphics and its HBITMAP in the
 * record, which the base class later releases. GetColor maps a point on the mask to a screen
 * pixel, copies that one pixel into the shared bitmap, then updates the tooltip, the cursor and
 * Color. The cursor is rebuilt only when the indicator corner or the color changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bitmap = System.Drawing.Bitmap;
using CopyPixelOperation = System.Drawing.CopyPixelOperation;
using Graphics = System.Drawing.Graphics;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using PixelFormat = System.Windows.Media.PixelFormat;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Daltemex.Controls.EyeDropperTool
{
    public class EyeDropperToolWithSnapshotMaskWindow:EyeDropperSelectorMainView
    {
        private Color _overlay = Color.FromArgb(2, 1, 1, 1);

        /// <summary>
        /// Last color and indicator corner used for the cursor; UpdateMouseCursor compares them to
        /// skip rebuilding an unchanged cursor.
        /// </summary>
        private Color _previouscolor;
        private int call;
        /// <summary>
        /// Distance in mask units from the right edge or the top below which the color indicator
        /// moves to another corner.
        /// </summary>
        private const double MarginThreshold = 60;

        private CursorColorPosition? _previouscolorIndicatorPosition = null;

        public EyeDropperToolWithSnapshotMaskWindow()
        { }


        protected override void OnCreateMaskWindows()
        {
            CreateDesktopMaskWindowsSnapShotsTake2();
        }

        /// <summary>
        /// Get color at the point
        /// </summary>
        /// <param name="screenRecord"></param>
        /// <param name="point"></param>
        protected override void GetColor(ScreenSnapshotRecord screenRecord, Point point)
        {
            try
            {
                // Pixel X is the truncated value of (ScreenBounds.X + transformedX) / DPIFactor;
                // with X 0, transformedX 150.6 and factor 1 it becomes 150. The Y coordinate uses
                // the same steps.
                var window = screenRecord.MaskWindow;
                var left = screenRecord.ScreenBounds.X;
                var top = screenRecord.ScreenBounds.Y;
                var screenPoint = DPIHelper.TransformToScreen(window, point);
                var transformedX = DPIHelper.TransformToScreen(window, point.X, true);
                var transformedY = DPIHelper.TransformToScreen(window, point.Y, false);
                var factor = screenRecord.DPIFactor;
                var  screenPointX = (int)((left + transformedX) / factor);
                var screenPointY =  (int)((top + transformedY) / factor);
                var graphics = _graphics;
                var pixel = _singlePixelBitMap;

                // Copies one screen pixel into the shared one-pixel bitmap and reads it back,
                // carrying over alpha along with RGB.
                graphics.CopyFromScreen(screenPointX, screenPointY , 0, 0, SinglePixelSize, CopyPixelOperation.SourceCopy);
                var sdcolor = pixel.GetPixel(0, 0);
                Color color = System.Windows.Media.Color.FromArgb(sdcolor.A, sdcolor.R, sdcolor.G, sdcolor.B);

                var rightMargin = screenRecord.ScreenBounds.Width;
                // The distance from the right edge uses the DPIHelper screen X against the record
                // width, while the top test in UpdateMouseCursor uses the raw mask Y.
                var distanceFromRightMargin = rightMargin - screenPoint.X;
                UpdateMouseCursor(distanceFromRightMargin, window, color, point);
                this.Color = color ;//whatever happens always update the colour even if the cursor doens't change
            }
            catch (Exception ex)
            {
                // Other failures are only traced, so Color keeps its earlier value.
                if (ex is OutOfMemoryException) { throw; }

                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
        }

        private void UpdateMouseCursor(double distanceFromMargin, Window window, Color color, Point point)
        {
            CursorColorPosition colorIndicatorPosition = CursorColorPosition.TopRight;

            double top = point.Y;
            int yOffset = -20;

            // Corner choice: near both the right edge and the top gives BottomLeft with yOffset
            // -20, near the right only gives TopLeft, near the top only gives BottomRight with
            // +20, and anything else gives TopRight; for example Y 30 with distance 500 gives
            // BottomRight.
            if (distanceFromMargin < MarginThreshold && top < MarginThreshold )
            {
                colorIndicatorPosition = CursorColorPosition.BottomLeft;
                yOffset = -20;
            }
            else
            if (distanceFromMargin < MarginThreshold)
            {
                colorIndicatorPosition = CursorColorPosition.TopLeft;
            }
            else if ( top < MarginThreshold ) 
            {
                colorIndicatorPosition = CursorColorPosition.BottomRight;
                yOffset = 20;
            }
            else 
            {
                colorIndicatorPosition = CursorColorPosition.TopRight;
            }


           

            // The tooltip moves to (X+40, Y+yOffset) and its text is updated on every call, even
            // when the cursor is not rebuilt.
            Canvas.SetLeft((window as WpfScreenDesktopMask).toolTip, point.X + 40);

            Canvas.SetTop((window as WpfScreenDesktopMask).toolTip, point.Y +yOffset);
            (window as WpfScreenDesktopMask).toolTip.Text = FormatColor(color);
            if (_previouscolorIndicatorPosition.HasValue &&  _previouscolorIndicatorPosition.Value == colorIndicatorPosition && _previouscolor == color)
                return;
            _previouscolorIndicatorPosition = colorIndicatorPosition;
            _previouscolor = color;
            window.Cursor = _mouseCursorFactory.CreateCursor(color, colorIndicatorPosition);
            // ForceCursor makes this window's cursor override any cursor set on its child
            // elements.
            window.ForceCursor = true;
        }


        private void CreateDesktopMaskWindowsSnapShotsTake2()
        {
            //Get DPIFactor
            Point dpiFactor = DPIHelper.GetDPIScaleFactor(this);

            try
            {
                File.Delete("C:\\temp\\a\\test_0.bmp");
                File.Delete("C:\\temp\\a\\test_1.bmp");
            }
            catch (Exception x)
            {

            }

            // Only the primary screen gets a mask and record; other screens are skipped.
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Primary == true)
                {
                    var bounds = screen.Bounds;
                    var dpiFactorX = dpiFactor.X;
                    var wpfMask = new WpfScreenDesktopMask();
                    var left = bounds.X;
                    var top = bounds.Y;
                    
                    Rect fakeScreenRect =
                        new Rect(new Point(left, top),
                            new System.Windows.Size(bounds.Width, bounds.Height));
                    
                    // Bounds are in device pixels and are divided by the scale factor to get WPF
                    // units for the window position.
                    wpfMask.Left = bounds.Left / (dpiFactor.X);
                    wpfMask.Top = bounds.Top / (dpiFactor.Y);


                    wpfMask.Width = bounds.Width / (dpiFactor.X) ;
                    wpfMask.Height = bounds.Height / (dpiFactor.Y);

     
                    // These replace the primary-screen size set above, so the mask and
                    // ScreenBounds span the virtual screen size.
                    wpfMask.Width = SystemParameters.VirtualScreenWidth;
                    wpfMask.Height = SystemParameters.VirtualScreenHeight;

                     fakeScreenRect =
                        new Rect(new Point(left, top),
                            new System.Windows.Size(SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight));

                    // Anchoring the image at top-left with no margin lines the snapshot's pixel
                    // (0,0) up with the mask origin.
                    wpfMask.image.Margin = new Thickness(0);
                    wpfMask.image.HorizontalAlignment = HorizontalAlignment.Left;
                    wpfMask.image.VerticalAlignment = VerticalAlignment.Top;
                    wpfMask.SnapsToDevicePixels = true;

                    var record = new ScreenSnapshotRecord()
                    {
                        MaskWindow = wpfMask,
                        ScreenBounds = fakeScreenRect,
                        DPIFactor = dpiFactorX
                    };
                    if (screen.Primary == true)
                    {
                        record.DPIFactor = 1;
                    }
                    TakeSnapShotsNew(record);
                    _screenRecords.Add(record);
                }

            }


        }

        private void TakeSnapShotsNew(ScreenSnapshotRecord record)
        {
            var window = record.MaskWindow as WpfScreenDesktopMask;
            double factor = record.DPIFactor;
            // The capture origin is the ScreenBounds origin divided by the factor, truncated to
            // int.
            var screenPointX = (int)(record.ScreenBounds.X / factor);
            var screenPointY = (int)(record.ScreenBounds.Y / factor);
            int width = (int)record.ScreenBounds.Width;
            int height = (int)record.ScreenBounds.Height;
            width = 6000;

            var sourceSize = new System.Drawing.Size(width, height);
            // The mask is hidden while the screen is copied and made visible again once its image
            // is set.
            window.Opacity = 0;

            var destinationSize = sourceSize;
            var bitmap = new Bitmap(width, height);
            var graphics = Graphics.FromImage(bitmap);
            graphics.CopyFromScreen(screenPointX, screenPointY, 0, 0, destinationSize, CopyPixelOperation.SourceCopy);

            
            var path = String.Format(@"C:\temp\a\test_{0}.bmp", call);

       
            call++;

            IntPtr hBitmap;
                
                // GetHbitmap creates a GDI handle owned by the caller; it is kept in GDIPtr so
                // ReleaseResourcesBase can delete it with DeleteObject.
                hBitmap = bitmap.GetHbitmap();

                // The source rectangle and the output size are both the full capture size, so the
                // image is not scaled.
                var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, new Int32Rect(0, 0,
                    destinationSize.Width, destinationSize.Height), BitmapSizeOptions.FromWidthAndHeight(destinationSize.Width, destinationSize.Height));

                window.SetImageSource(bitmapSource);

                //Assign to our record
                record.ScreenSnapshot = bitmap;
                record.ScreenGDIGraphics = graphics;
                record.GDIPtr = hBitmap;
                window.Opacity = 1;
                // An immediate sample at the current mouse position sets the tooltip, cursor and
                // Color before any mouse move happens.
                var point = Mouse.GetPosition(window);
                GetColor(record, point);
        }
    }
}
