/*
 * Implements the eye dropper by covering up to two screens with nearly invisible mask windows,
 * then sampling the real screen pixel under the cursor. OnCreateMaskWindows must run first: it
 * builds one ScreenSnapshotRecord per screen into the inherited _screenRecords, and GetColor later
 * receives one of those records with a point in mask coordinates. GetColor turns that point into a
 * physical pixel position, with extra branches for mixed DPI on the secondary screen, and copies
 * one pixel through the inherited _graphics. It removes the mask's tint with ColorCorrection, then
 * refreshes the color cursor and tooltip before publishing Color.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace Daltemex.Controls.EyeDropperTool
{
    public class EyeDropperToolWithTranparentMaskWindow : EyeDropperSelectorMainView
    {
        /// <summary>
        /// This same color is passed to ColorCorrection, so any captured pixel can be cleared of
        /// the mask's slight tint.
        /// </summary>
        private Color _overlay = Color.FromArgb(2, 1, 1, 1);
        private CursorColorPosition? _previouscolorIndicatorPosition;
        /// <summary>
        /// Distance, from the right edge or the top, under which the color indicator flips to the
        /// other side of the cursor.
        /// </summary>
        private const double MarginThreshold = 60;

        protected override void OnCreateMaskWindows()
        {
            //only cursor movement
            base.OnCreateMaskWindows();

            // Created before the loop so that every record can point at it and the primary screen
            // reuses it.
            var primaryMask = new WpfScreenDesktopMask();
            var scaleFactor = DPIHelper.GetDPIScaleFactor(this);
            var dpiFactorX = scaleFactor.X;

            // Only the first two screens in AllScreens order get a mask.
            var screens = System.Windows.Forms.Screen.AllScreens.Take(2);
            foreach (var screen in screens)
            {
                WpfScreenDesktopMask window;
                if (screen.Primary)
                {
                    window = primaryMask;
                }
                else
                {
                    window = new WpfScreenDesktopMask();
                }

                var bounds = screen.Bounds;
               

                int x = bounds.X;
                int y = bounds.Y;

                var rect = new Rect(new Point(x, y), new System.Windows.Size(bounds.Width, bounds.Height));

                window.SnapsToDevicePixels = true;

                // Screen bounds are physical pixels; dividing by the view's scale gives WPF units,
                // e.g. a 3840-pixel width at 1.5 becomes 2560.
                window.Left = bounds.Left / scaleFactor.X;
                window.Top = bounds.Top / scaleFactor.Y;
                window.Width = bounds.Width / scaleFactor.X;
                window.Height = bounds.Height / scaleFactor.Y;

                var nscreen = new ScreenSnapshotRecord()
                {
                    MaskWindow = window,
                    ScreenBounds = rect,
                    DPIFactor = dpiFactorX,
                    PrimaryMaskWindow = primaryMask,
                    Screen = screen,
                    VirtualScreenWidth = SystemParameters.VirtualScreenWidth
                };

                if (screen.Primary)
                {
                    // The primary record uses factor 1; other records keep this view's horizontal
                    // scale.
                    nscreen.DPIFactor = 1;
                    window.Background = new SolidColorBrush(_overlay);
                }
                else
                {
                    window.Background = new SolidColorBrush(_overlay);
                    window.Width = bounds.Width / scaleFactor.X;
                    window.Height = bounds.Height / scaleFactor.Y;
                }

                window.ScreenRecord = nscreen;

                _screenRecords.Add(nscreen);
            }
        }

        protected override void GetColor(ScreenSnapshotRecord screenRecord, Point point)
        {
            try
            {
                var window = screenRecord.MaskWindow;

                double x = screenRecord.ScreenBounds.X;
                double y = screenRecord.ScreenBounds.Y;

                // Scales the point by the mask window's own factor, truncating to whole pixels.
                var pS = DPIHelper.TransformToScreen(window, point);

                var dpiFactor = screenRecord.DPIFactor;
               


                // Primary path: with bounds at 0,0, a factor of 1.5 and point (100, 50), pS is
                // (150, 75) and the pixel read is (150, 75).
                int colorX = (int)(x + pS.X * dpiFactor);
                int colorY = (int)(y + pS.Y * dpiFactor);

                //this code explicitly detects different DPIS
                if (!screenRecord.Screen.Primary)
                {
                    // This is the secondary mask's own scale, compared with the record's stored
                    // factor to pick the screen origin.
                    var maskScaleFactor = DPIHelper.GetDPIScaleFactor(window).X;

                    if (maskScaleFactor == 1) //normal 100% dpi
                    {
                        x = screenRecord.Screen.Bounds.X;
                        y = screenRecord.Screen.Bounds.Y;
                    }
                    else if (dpiFactor == 1) //cursor shows 100% pixel format so we use offset of position.
                    {
                        x = screenRecord.Screen.Bounds.X / maskScaleFactor;
                        y = screenRecord.Screen.Bounds.Y / maskScaleFactor;
                    }
                    else if (dpiFactor == maskScaleFactor) //cursor screenshot and mask window show 100% offset is of pixel position.
                    {
                        x = screenRecord.Screen.Bounds.X;
                        y = screenRecord.Screen.Bounds.Y;
                    }
                    else if (maskScaleFactor > dpiFactor) //Aligns position and uses screen factor values.
                    {
                        var ratio = dpiFactor / maskScaleFactor;
                        x = screenRecord.Screen.Bounds.X * ratio;
                        y = screenRecord.Screen.Bounds.Y * ratio;
                    }
                    else//Screen shot shows @@200%DPI but mask shows 100% Scale. Weird case.
                    {
                        var ratio = (double)1;
                        x = screenRecord.Screen.Bounds.X * ratio;
                        y = screenRecord.Screen.Bounds.Y * ratio;

                    }

                    // With a mask scale of 1, origin 1920, pS.X 200 and a factor of 1.5: 1920 +
                    // 200 * 1.5 / 1 = 2220.
                    colorX = (int)(x + (pS.X * dpiFactor) / maskScaleFactor);
                    colorY = (int)(y + (pS.Y * dpiFactor) / maskScaleFactor);
                }

                // The copy below writes into a shared one-pixel bitmap that GetPixel then reads
                // back, so _graphics must draw into _singlePixelBitMap.
                var result = _singlePixelBitMap;

                _graphics.CopyFromScreen(
                    colorX, colorY,
                    0, 0,
                    SinglePixelSize,
                    CopyPixelOperation.SourceCopy);

                var pixelColor = result.GetPixel(0, 0);

                var capturedColor = Color.FromArgb(pixelColor.A, pixelColor.R, pixelColor.G, pixelColor.B);

                // This is the space remaining to the right of the cursor: a width of 1920 and pS.X
                // 1880 leave 40, which is below the threshold.
                var distanceFromLeftSide = screenRecord.ScreenBounds.Width - pS.X;

                var color = ColorCorrection.GetColorCorrection(capturedColor, _overlay);

                UpdateMouseCursor(distanceFromLeftSide, window, color, point);

                Color = color;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                    throw;
                Trace.TraceError("{0}", ex);
            }

        }


        private Color _previouscolor = new Color();

        /// <summary>
        /// Chooses the indicator corner from the space to the right and the cursor's Y, both
        /// compared with 60. For example, 40 to the right and Y 30 give BottomLeft with offsets
        /// (-80, 20), while 100 to the right and Y 200 give TopRight with (-80, -20).
        /// </summary>
        private void UpdateMouseCursor(double distanceFromMargin, Window window, Color color, Point point)
        {
            var newPosition = CursorColorPosition.TopRight;

            var mmx = point.Y;
            var ypos = -20;
            int xpos = 40;

            if (distanceFromMargin < MarginThreshold &&
                mmx < MarginThreshold)
            {
                newPosition = CursorColorPosition.BottomLeft;
                ypos = 20;
            }
            else if (distanceFromMargin < MarginThreshold)
            {
                newPosition = CursorColorPosition.TopLeft;
                ypos = -10;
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

            // The horizontal flip uses its own threshold of 120, independent of the chosen corner.
            if (distanceFromMargin < 120)
            {
                xpos = -80;
            }

            var mask = window as WpfScreenDesktopMask;
            if (mask != null)
                mask.UpdateToolTipLocation(FormatColor(color), point.X, point.Y, xpos, ypos);

            // The tooltip moves on every call, but a new cursor is built only when the corner or
            // the color changes.
            if (_previouscolorIndicatorPosition != null &&
                _previouscolorIndicatorPosition.Value == newPosition && _previouscolor == color)
                return;

            _previouscolorIndicatorPosition = newPosition;
            _previouscolor = color;
            window.Cursor = _mouseCursorFactory.CreateCursor(color, newPosition);
            // ForceCursor keeps this cursor shown over the window's child elements.
            window.ForceCursor = true;
        }

      
    }
}
