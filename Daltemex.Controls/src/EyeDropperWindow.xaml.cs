/*
 * Lets the user pick a color from anywhere on the desktop. Once the host window loads, each screen
 * is covered with a WpfScreenDesktopMask window, and every mouse move samples the screen pixel
 * under the pointer and shows it as a custom cursor plus a hex tooltip. Each sample is passed with
 * the _overlay tint to ColorCorrection and then stored in Color, which raises PropertyChanged. A
 * left click ends the dialog with DialogResult true, while a key press, or a mask losing keyboard
 * focus with no mask still active, ends it with false. All masks share _screenRecords, the 1x1
 * capture bitmap and the last cursor state, and closing unhooks the masks and frees the GDI
 * objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Controls.EyeDropperTool;
using Media = System.Windows.Media;
using Form = System.Windows.Forms;
using Drawing = System.Drawing;

namespace Daltemex.Controls
{
    public partial class EyeDropperWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Hotspot offsets passed to MouseCursorFactory with the cursor image; they fix which point
        /// of the image sits on the mouse position.
        /// </summary>
        private const double BaseImageXHotspot = 2.0;
        private const double BaseImageYHotspot = 13.0;
        /// <summary>
        /// Distance within which the pointer counts as near the right or top edge in
        /// UpdateMouseCursor, which moves the color indicator to the other side.
        /// </summary>
        private const double MarginThreshold = 60;
        private MouseCursorFactory _mouseCursorFactory;
        private Media.Color _color;
        private Drawing.Graphics _graphics;
        /// <summary>
        /// One reusable 1x1 bitmap that each color sample copies the screen pixel into; _graphics,
        /// made from it in the constructor, does the copying, so nothing is allocated per mouse
        /// move.
        /// </summary>
        private readonly Drawing.Bitmap _singlePixelBitMap = new Drawing.Bitmap(1, 1);
        private static readonly Drawing.Size SinglePixelSize = new Drawing.Size(1, 1);
        /// <summary>
        /// One record per mask window, linking it to its screen bounds, DPI factor and any
        /// snapshot; mouse handlers find their record by window, and ReleaseResources walks the
        /// list on close.
        /// </summary>
        private readonly List<ScreenSnapshotRecord> _screenRecords = new List<ScreenSnapshotRecord>(5);
        /// <summary>
        /// Last indicator position given to the cursor; null until the first cursor is built, so
        /// the first UpdateMouseCursor call always creates one.
        /// </summary>
        private CursorColorPosition? _previouscolorIndicatorPosition = null;
        private Media.Color _previouscolor;
        /// <summary>
        /// Background tint painted on the color-correction masks; GetColor hands the same value to
        /// ColorCorrection.GetColorCorrection with each sampled pixel.
        /// </summary>
        private Media.Color _overlay = Media.Color.FromArgb(2, 1, 1, 1);

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Picked color; the setter stores it and raises PropertyChanged only when the value
        /// differs, so hovering over one pixel raises no repeated events.
        /// </summary>
        public Media.Color Color
        {
            set
            {
                if (_color != value)
                {
                    // color has changed, update the view model
                    _color = value;

                    // Notify clients that color has changed
                    OnPropertyChanged("Color");
                }
            }

            get { return _color; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EyeDropperWindow"/> class.
        /// </summary>
        public EyeDropperWindow()
        {
            // The cursor image is loaded as a pack resource from the Daltemex.Controls assembly.
            string mouseCursorImagePath = @"pack://application:,,,/Daltemex.Controls;component/images/EyeDropper.png";
            InitializeComponent();
            _mouseCursorFactory = new MouseCursorFactory(this, mouseCursorImagePath, BaseImageXHotspot, BaseImageYHotspot);
            Top = 10000;
            Left = 10000;
            // Only the color-correction load handler is attached; it builds the mask windows after
            // the host window has loaded.
            Loaded += OnEyeDropperWindowLColorCorrection;
            // Any key on the host window cancels, using the same handler as the masks.
            KeyDown += win_KeyDown;
            Closed += OnEyeDropperWindowClosed;
            _graphics = Drawing.Graphics.FromImage(_singlePixelBitMap);
        }

        /// <summary>
        /// Samples the pixel under point with per-axis DPIHelper transforms, adding the screen
        /// origin first and then dividing the sum by DPIFactor: origin X 1920, transformed X 300
        /// and factor 1.5 give (1920 + 300) / 1.5 = 1480. The raw pixel goes to the cursor and
        /// Color without overlay correction.
        /// </summary>
        private void GetColorSnapTry2(ScreenSnapshotRecord screenRecord, Point point)
        {
            try
            {
                var window = screenRecord.MaskWindow;
                var xPositionOffset = screenRecord.ScreenBounds.X;
                var yPositionOffset = screenRecord.ScreenBounds.Y;
                var mousePositionOnScreen = DPIHelper.TransformToScreen(window, point);
                int x = DPIHelper.TransformToScreen(window, point.X, true);
                int y = DPIHelper.TransformToScreen(window, point.Y, false);
                double scalefactor = screenRecord.DPIFactor;

                int xPosition = (int)((xPositionOffset + x) / scalefactor);
                int yPosition = (int)((yPositionOffset + y) / scalefactor);

                var snap = _singlePixelBitMap;
                _graphics.CopyFromScreen(xPosition, yPosition, 0, 0, SinglePixelSize, Drawing.CopyPixelOperation.SourceCopy);
                var xDPointColor = snap.GetPixel(0, 0);
                var color = Media.Color.FromArgb(xDPointColor.A, xDPointColor.R, xDPointColor.G, xDPointColor.B);
                double screenWidth = screenRecord.ScreenBounds.Width;
                double distanceFromScreenRightMargin = screenWidth - mousePositionOnScreen.X;
                UpdateMouseCursor(distanceFromScreenRightMargin, window, color, point);
                Color = color;
            }
            catch (Exception ex)
            {
                // OutOfMemoryException is rethrown; any other failure is only traced, and Color
                // keeps its previous value.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Queues two dispatcher actions at the same priority, so the masks are built and listed in
        /// _screenRecords before the second action starts. That action is async: it waits one
        /// second, then snapshots every recorded screen.
        /// </summary>
        private void OnEyeDropperWindowLoaded(object sender, RoutedEventArgs e)
        {
            Action actionInitAndCreateWindows = () =>
            {
                _mouseCursorFactory.InitCursorCoreVisualTree();
                CreateDesktopMaskWindows2();
            };
            Dispatcher.BeginInvoke(actionInitAndCreateWindows, System.Windows.Threading.DispatcherPriority.Normal);
            Action actionTakeSnapsAndCreateCropes = async () =>
            {
                await Task.Delay(1000);
                foreach (ScreenSnapshotRecord record in _screenRecords)
                {
                    TakeSnapShots(record);
                }
            };
            Dispatcher.BeginInvoke(actionTakeSnapsAndCreateCropes, System.Windows.Threading.DispatcherPriority.Normal);


        }

        /// <summary>
        /// Creates one mask per screen, converting device-pixel bounds to WPF units by dividing by
        /// the host window's DPI factor; a screen at X 1920, 1920 wide, with factor 1.25 gives Left
        /// 1536 and Width 1536. No snapshot is taken here; TakeSnapShots fills that in later.
        /// </summary>
        private void CreateDesktopMaskWindows2()
        {
            var dpiFactor = DPIHelper.GetDPIScaleFactor(this);
            foreach (var screen in Form.Screen.AllScreens)
            {
                var bounds = screen.Bounds;
                // The host window's X factor is stored for every screen, whatever each screen's
                // own scaling.
                var scalefactor = dpiFactor.X;
                var win = new WpfScreenDesktopMask();
                
                var xScreen = bounds.X;
                var yScreen = bounds.Y;
                var screenBounds = new Rect(new Point(xScreen, yScreen), new Size(bounds.Width, bounds.Height));

                win.Left = bounds.Left/dpiFactor.X;
                win.Top = bounds.Top/dpiFactor.Y;
                win.Width = bounds.Width/dpiFactor.X;
                win.Height = bounds.Height/dpiFactor.Y;
                // Masks start almost transparent with a wait cursor; TakeSnapShots raises opacity
                // to 1 and its color sample replaces the cursor.
                win.Opacity = 0.01;
                // The image inside the mask is sized in device pixels, not WPF units, and pinned
                // to the top-left corner.
                win.image.Width = bounds.Width;
                win.image.Height = bounds.Height;
                win.image.HorizontalAlignment = HorizontalAlignment.Left;
                win.image.VerticalAlignment = VerticalAlignment.Top;
                win.SnapsToDevicePixels = true;
                var record = new ScreenSnapshotRecord
                {
                    MaskWindow = win,
                    ScreenBounds = screenBounds,
                    DPIFactor = scalefactor
                };
                this._screenRecords.Add(record);

                // The same handlers serve every mask; the sender tells win_MouseMove which record
                // applies.
                win.KeyDown += win_KeyDown;
                win.LostKeyboardFocus += win_LostKeyboardFocus;
                win.MouseLeftButtonDown += win_MouseLeftButtonDown;

                win.MouseMove += win_MouseMove;
                // With this window as owner, each mask closes together with the dialog.
                win.Owner = this;
                win.Show();
                win.Cursor = Cursors.Wait;
                win.ForceCursor = true;
            }
        }

        /// <summary>
        /// Captures the record's whole screen into a new bitmap and keeps the bitmap, its Graphics
        /// and an HBITMAP handle in the record for ReleaseResources. It then samples the color at
        /// the current mouse position, so the cursor changes before the first move. The capture
        /// size is the bounds scaled up by DPIFactor, so a 1920x1080 screen with factor 1.25 is
        /// captured as 2400x1350.
        /// </summary>
        private void TakeSnapShots(ScreenSnapshotRecord record)
        {
            var w = record.MaskWindow as WpfScreenDesktopMask;
            var scalefactor = record.DPIFactor;

            var xPositionOffset = record.ScreenBounds.X;
            var yPositionOffset = record.ScreenBounds.Y;

            var screenWidth = (int)(record.ScreenBounds.Width * scalefactor);
            var screenHeight = (int)(record.ScreenBounds.Height * scalefactor);
            var screenSize = new Drawing.Size(screenWidth, screenHeight);
            // The mask's opacity is 0 while CopyFromScreen runs, and it is set back to 1 only
            // after the capture is stored.
            w.Opacity = 0;
            
            var bitmap = new Drawing.Bitmap(screenWidth, screenHeight);
            var graphics = Drawing.Graphics.FromImage(bitmap);
            graphics.CopyFromScreen((int)xPositionOffset, (int)yPositionOffset, 0, 0, screenSize, Drawing.CopyPixelOperation.SourceCopy);
            // GetHbitmap creates a separate GDI bitmap, which ReleaseResources frees with
            // DeleteObject.
            var ptr = bitmap.GetHbitmap();

            record.ScreenSnapshot = bitmap;
            record.ScreenGDIGraphics = graphics;
            record.GDIPtr = ptr;
            w.Opacity = 1.0;
            var point = Mouse.GetPosition(w);
            GetColor(record, point); 
        }

        /// <summary>
        /// Handles at most the first two screens. The first loop captures every screen before any
        /// mask is shown; only the second loop wires the handlers and shows the masks, so no mask
        /// from this method is on screen during a capture.
        /// </summary>
        private void CreateDesktopMaskWindows()
        {
            var dpiFactor = DPIHelper.GetDPIScaleFactor(this);
            foreach (var screen in Form.Screen.AllScreens.Take(2))
            {
                var bounds = screen.Bounds;
                var scalefactor = dpiFactor.X;
                var win = new WpfScreenDesktopMask();
                var xScreen = bounds.X;
                var yScreen = bounds.Y;
                // The capture size is the bounds times the host DPI factor; for example 1920 x 1.5
                // = 2880 pixels wide.
                var width = (int)(bounds.Width * scalefactor);
                var height = (int)(bounds.Height * scalefactor);
                var screenSize = new Drawing.Size(width, height);
                var bitmap = new Drawing.Bitmap(width, height);
                var graphics = Drawing.Graphics.FromImage(bitmap);
                graphics.CopyFromScreen(xScreen, yScreen, 0, 0, screenSize, Drawing.CopyPixelOperation.SourceCopy);
                var screenBounds = new Rect(new Point(xScreen, yScreen), new Size(bounds.Width, bounds.Height));

                win.Left = bounds.Left/dpiFactor.X;
                win.Top = bounds.Top/dpiFactor.Y;
                win.Width = bounds.Width/dpiFactor.X;
                win.Height = bounds.Height/dpiFactor.Y;
                // Opacity ends at 1.0, since the second assignment replaces the first.
                win.Opacity = 0.01;
                win.Opacity = 1.0;
                win.image.Width = bounds.Width;
                win.image.Height = bounds.Height;
                win.image.HorizontalAlignment = HorizontalAlignment.Left;
                win.image.VerticalAlignment = VerticalAlignment.Top;
                win.SnapsToDevicePixels = true;
                var ptr = bitmap.GetHbitmap();
                var record = new ScreenSnapshotRecord
                {
                    MaskWindow = win,
                    ScreenBounds = screenBounds,
                    ScreenSnapshot = bitmap,
                    ScreenGDIGraphics = graphics,
                    GDIPtr = ptr,
                    DPIFactor = scalefactor,
                };
                this._screenRecords.Add(record);
            }
            foreach (var record in _screenRecords)
            {

                var win = record.MaskWindow;
                win.KeyDown += win_KeyDown;
                win.LostKeyboardFocus += win_LostKeyboardFocus;
                win.MouseLeftButtonDown += win_MouseLeftButtonDown;
                win.MouseMove += win_MouseMove;
                win.Owner = this;
                win.Show();
                win.Cursor = Cursors.Wait;
                win.ForceCursor = true;
            }
        }

        /// <summary>
        /// Samples the pixel at the transformed point plus the screen origin, with no DPI division
        /// and no overlay correction; origin X 1920 and transformed X 300 read device X 2220.
        /// </summary>
        private void GetColorOrig(ScreenSnapshotRecord screenRecord, Point point)
        {
            try
            {
                var window = screenRecord.MaskWindow;
                var xPositionOffset = screenRecord.ScreenBounds.X;
                var yPositionOffset = screenRecord.ScreenBounds.Y;
                var mousePositionOnScreen = DPIHelper.TransformToScreen(window, point);
                var xPosition = (int)(xPositionOffset + mousePositionOnScreen.X);
                var yPosition = (int)(yPositionOffset + mousePositionOnScreen.Y);
                var snap = _singlePixelBitMap;
                _graphics.CopyFromScreen(xPosition, yPosition, 0, 0, SinglePixelSize, Drawing.CopyPixelOperation.SourceCopy);
                var xDPointColor = snap.GetPixel(0, 0);
                var color = Media.Color.FromArgb(xDPointColor.A, xDPointColor.R, xDPointColor.G, xDPointColor.B);
                double screenWidth = screenRecord.ScreenBounds.Width;
                double distanceFromScreenRightMargin = screenWidth - mousePositionOnScreen.X;
                UpdateMouseCursor(distanceFromScreenRightMargin, window, color, point);
                Color = color;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Chooses where the color indicator sits relative to the pointer, then moves the hex
        /// tooltip and updates its text on every call. The cursor is rebuilt only when the
        /// indicator position or the color changed. distanceFromMargin is measured from the right
        /// edge and point.Y from the top of the mask, and each counts as near when it is below
        /// MarginThreshold.
        /// </summary>
        private void UpdateMouseCursor(double distanceFromMargin, Window window, Media.Color color, System.Windows.Point point)
        {
            var position = CursorColorPosition.TopRight;
            double pointy = point.Y;
            int yadjust = -20;
            // Near both the right and top edges gives BottomLeft; near the right only gives
            // TopLeft; near the top only gives BottomRight, with the tooltip 20 below instead of
            // 20 above; otherwise TopRight. For example, distance 30 and Y 100 give TopLeft with
            // the tooltip top at Y 80.
            if (distanceFromMargin < MarginThreshold &&
                pointy < MarginThreshold)
            {
                position = CursorColorPosition.BottomLeft;
                yadjust = -20;
            }
            else if (distanceFromMargin < MarginThreshold)
            {
                position = CursorColorPosition.TopLeft;
            }
            else if (pointy < MarginThreshold)
            {
                position = CursorColorPosition.BottomRight;
                yadjust = 20;
            }
            else
            {
                position = CursorColorPosition.TopRight;
            }

            // The tooltip always sits 40 units right of the pointer; yadjust decides whether it
            // goes above or below.
            Canvas.SetLeft((window as WpfScreenDesktopMask).toolTip, point.X + 40);
            Canvas.SetTop((window as WpfScreenDesktopMask).toolTip, point.Y + yadjust);
            (window as WpfScreenDesktopMask).toolTip.Text = FormatColor(color);

            // Skips building a cursor when neither position nor color changed since the last call,
            // so steady hovering creates no new cursor per mouse move.
            if (_previouscolorIndicatorPosition.HasValue &&
                _previouscolorIndicatorPosition == position &&
                _previouscolor == color
                )
            {
                return;
            }
            _previouscolorIndicatorPosition = position;
            _previouscolor = color;
            window.Cursor = _mouseCursorFactory.CreateCursor(color, position);
            // ForceCursor makes this cursor win over any cursor set on the mask's child elements.
            window.ForceCursor = true;
        }

        /// <summary>
        /// Unhooks every mask and frees each record's HBITMAP and snapshot Graphics, then the
        /// shared 1x1 bitmap and its Graphics, and empties _screenRecords. Records without a
        /// snapshot, as in the color-correction path, have a null ScreenGDIGraphics and skip that
        /// Dispose.
        /// </summary>
        private void ReleaseResources()
        {
            try
            {
                foreach (var record in _screenRecords)
                {
                    var window = record.MaskWindow;
                    UnwireEvents(window);
                    UnsafeNativeMethods.DeleteObject(record.GDIPtr);
                    if (record.ScreenGDIGraphics != null)
                    {
                        record.ScreenGDIGraphics.Dispose();
                    }
                }
                _singlePixelBitMap.Dispose();
                _screenRecords.Clear();
                _graphics.Dispose();
            }
            catch (Exception ex)
            {
                // OutOfMemoryException is rethrown; other cleanup failures are traced, and the
                // cleanup steps after the failing one do not run.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Detaches the four handlers the mask creators attach, so the masks no longer call into
        /// this dialog.
        /// </summary>
        private void UnwireEvents(Window window)
        {
            window.KeyDown -= win_KeyDown;
            window.LostKeyboardFocus -= win_LostKeyboardFocus;
            window.MouseLeftButtonDown -= win_MouseLeftButtonDown;
            window.MouseMove -= win_MouseMove;
        }

        /// <summary>
        /// Finds the record for the mask under the mouse and samples there; events from windows not
        /// in _screenRecords, for instance after ReleaseResources cleared it, are ignored.
        /// </summary>
        private void win_MouseMove(object sender, MouseEventArgs e)
        {
            var window = sender as WpfScreenDesktopMask;
            if (window != null)
            {
                var screenSnapshotRecord = _screenRecords.FirstOrDefault(r => r.MaskWindow == window);
                if (screenSnapshotRecord != null)
                {
                    var currentMousePosition = e.GetPosition(window);
                    GetColor(screenSnapshotRecord, currentMousePosition);
                }
            }
        }

        /// <summary>
        /// Any key on the host or a mask cancels: DialogResult false, then Close, which runs
        /// ReleaseResources through the Closed handler.
        /// </summary>
        private void win_KeyDown(object sender, KeyEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Cancels when a mask loses keyboard focus and no mask is active any more, such as after
        /// switching to another application; focus moving between masks keeps the dialog open.
        /// </summary>
        private void win_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // make sure one of the screen masks has keyboard focus...
            bool close = true;
            foreach (var record in _screenRecords)
            {
                var win = record.MaskWindow;
                if (win.IsActive)
                {
                    // one of the windows has keyboard focus...don't close the form
                    close = false;
                }
            }
            if (close)
            {
                // DialogResult already has a value once a click or key press has closed the
                // dialog, so a focus loss during that close neither sets it again nor closes a
                // second time.
                if (!DialogResult.HasValue)
                {
                    DialogResult = false;
                    Close();
                }
            }
        }

        /// <summary>
        /// A left click on any mask accepts the value that the last mouse move stored in Color.
        /// </summary>
        private void win_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Every way of closing ends here, freeing the records and GDI objects.
        /// </summary>
        private void OnEyeDropperWindowClosed(object sender, EventArgs e)
        {
            ReleaseResources();
        }


        /// <summary>
        /// Queues, at one dispatcher priority, the cursor factory's visual tree setup and then
        /// CreateDesktopMaskWindowsCC. This path takes no snapshots; each mouse move reads the live
        /// screen pixel through GetColor.
        /// </summary>
        private void OnEyeDropperWindowLColorCorrection(object sender, RoutedEventArgs e)
        {
            Action actionInitAndCreateWindows = () =>
            {
                _mouseCursorFactory.InitCursorCoreVisualTree();
                CreateDesktopMaskWindowsCC();
            };
            Dispatcher.BeginInvoke(actionInitAndCreateWindows, System.Windows.Threading.DispatcherPriority.Normal);
            Action actionTakeSnapsAndCreateCropes = () =>
            {
                foreach (ScreenSnapshotRecord record in _screenRecords)
                {
                }
            };
            Dispatcher.BeginInvoke(actionTakeSnapsAndCreateCropes, System.Windows.Threading.DispatcherPriority.Normal);


        }

        /// <summary>
        /// Numbers the bitmap files written by TakeSnapShotsNew; it grows by one per capture.
        /// </summary>
        int call = 0;

        /// <summary>
        /// Builds one mask per screen, each sized to the whole desktop rather than its own screen.
        /// The size is the summed screen widths and the tallest screen height, or the virtual
        /// screen size where that is larger; 1920x1080 and 1280x1024 screens side by side give at
        /// least 3200x1080. The primary screen's mask is made in the first loop so every record can
        /// carry it as PrimaryMaskWindow.
        /// </summary>
        private void CreateDesktopMaskWindowsCC()
        {
            var dpiFactor = DPIHelper.GetDPIScaleFactor(this);
            // Removes the first two numbered files that TakeSnapShotsNew writes; File.Delete does
            // not throw for a missing file, and the catch discards any other failure, such as a
            // missing folder.
            try
            {
                System.IO.File.Delete(@"C:\temp\a\test_0.bmp");
                System.IO.File.Delete(@"C:\temp\a\test_1.bmp");
            }
            catch (Exception ex)
            {

            }
            WpfScreenDesktopMask primaryWpfScreenDesktopMask = null;
            int maxheight = 0;
            int totalWidth = 0;
            foreach (var screen in Form.Screen.AllScreens)
            {
                maxheight = Math.Max(maxheight, screen.Bounds.Height);
                totalWidth += screen.Bounds.Width;
                if (screen.Primary)
                {
                    primaryWpfScreenDesktopMask = new WpfScreenDesktopMask();
                }
            }

            foreach (var screen in Form.Screen.AllScreens)
            {
                var win = new WpfScreenDesktopMask();
                if (screen.Primary)
                {
                    win = primaryWpfScreenDesktopMask;
                }
                var bounds = screen.Bounds;
                var scalefactor = dpiFactor.X;
                var xScreen = bounds.X;
                var yScreen = bounds.Y;
                // Math.Max picks the larger of the summed screen size and SystemParameters'
                // virtual screen size.
                double height = Math.Max(maxheight, SystemParameters.VirtualScreenHeight);
                double width = Math.Max(totalWidth, SystemParameters.VirtualScreenWidth);

                // ScreenBounds keeps this screen's origin but the combined size, so GetColor
                // measures the right-edge distance across the whole desktop width.
                var screenBounds = new Rect(new Point(xScreen, yScreen), new Size(width, height));

                win.Left = bounds.Left / dpiFactor.X;
                win.Top = bounds.Top / dpiFactor.Y;
                win.Width = bounds.Width / dpiFactor.X;
                win.Height = bounds.Height / dpiFactor.Y;
                // These replace the per-screen width and height set just above; only Left and Top
                // stay per screen.
                win.Width = width;
                win.Height = height;

                var record = new ScreenSnapshotRecord
                {
                    MaskWindow = win,
                    ScreenBounds = screenBounds,
                    DPIFactor = scalefactor,
                    PrimaryMaskWindow = primaryWpfScreenDesktopMask,
                };
                // The primary record uses factor 1.0, so GetColor adds only the screen origin
                // there; other screens keep the host window's X factor.
                if (screen.Primary)
                {
                    record.DPIFactor = 1.0;
                }
                // The masks are painted with _overlay, the same color GetColor passes to
                // ColorCorrection.GetColorCorrection with each sample.
                win.Background = new SolidColorBrush(_overlay);
                this._screenRecords.Add(record);

                win.KeyDown += win_KeyDown;
                win.LostKeyboardFocus += win_LostKeyboardFocus;
                win.MouseLeftButtonDown += win_MouseLeftButtonDown;

                win.MouseMove += win_MouseMove;
                win.Owner = this;
                win.Show();
                win.Cursor = Cursors.Wait;
                win.ForceCursor = true;
            }
        }

        /// <summary>
        /// Formats as #RRGGBB in uppercase hex and drops alpha; R 255, G 16, B 0 gives #FF1000.
        /// </summary>
        private string FormatColor(Media.Color color)
        {
            var builder = new StringBuilder();
            builder.Append("#");
            builder.AppendFormat("{0:X2}", color.R);
            builder.AppendFormat("{0:X2}", color.G);
            builder.AppendFormat("{0:X2}", color.B);

            return builder.ToString();

        }

        /// <summary>
        /// Converts the window point with DPIHelper.TransformToScreen, divides it by the record's
        /// DPIFactor and adds the screen origin. It copies that one screen pixel into the shared
        /// 1x1 bitmap, corrects it for _overlay, and passes the result to the cursor and Color.
        /// With origin (1920, 0), transformed point (300, 200) and factor 1.5, it reads pixel
        /// (2120, 133), because the casts truncate.
        /// </summary>
        private void GetColor(ScreenSnapshotRecord screenRecord, Point point)
        {
            try
            {
                var window = screenRecord.MaskWindow;

                var xPositionOffset = screenRecord.ScreenBounds.X;
                var yPositionOffset = screenRecord.ScreenBounds.Y;
                var mousePositionOnScreen = DPIHelper.TransformToScreen(window, point);
                var scalefactor = screenRecord.DPIFactor;

                var xPosition = (int)(xPositionOffset + (mousePositionOnScreen.X / scalefactor));
                var yPosition = (int)(yPositionOffset + (mousePositionOnScreen.Y / scalefactor));
                var primaryWpfScreenDesktopMask = screenRecord.PrimaryMaskWindow;

                var snap = _singlePixelBitMap;
                _graphics.CopyFromScreen(xPosition, yPosition, 0, 0, SinglePixelSize, Drawing.CopyPixelOperation.SourceCopy);
                var xDPointColor = snap.GetPixel(0, 0);
                var color = Media.Color.FromArgb(xDPointColor.A, xDPointColor.R, xDPointColor.G, xDPointColor.B);
                double screenWidth = screenRecord.ScreenBounds.Width;
                // The right-edge distance uses the undivided transformed X against
                // ScreenBounds.Width; width 3200 and X 3170 give 30, below MarginThreshold.
                double distanceFromScreenRightMargin = screenWidth - mousePositionOnScreen.X;

                // The cursor, tooltip and Color all receive the corrected color, never the raw
                // pixel.
                Media.Color colorCorrected = ColorCorrection.GetColorCorrection(color, this._overlay);


                UpdateMouseCursor(distanceFromScreenRightMargin, window, colorCorrected, point);
                Color = colorCorrected;
            }
            catch (Exception ex)
            {
                // OutOfMemoryException is rethrown; any other sampling failure is traced, and
                // Color keeps its previous value.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Queues cursor setup and then CreateDesktopMaskWindowsSnapShotsTake2, which captures each
        /// screen while creating its mask.
        /// </summary>
        private void OnEyeDropperWindowLoadedSnapTry2(object sender, RoutedEventArgs e)
        {
            Action actionInitAndCreateWindows = () =>
            {
                _mouseCursorFactory.InitCursorCoreVisualTree();
                CreateDesktopMaskWindowsSnapShotsTake2();
            };
            Dispatcher.BeginInvoke(actionInitAndCreateWindows, System.Windows.Threading.DispatcherPriority.Normal);
            Action actionTakeSnapsAndCreateCropes = () =>
            {
                foreach (ScreenSnapshotRecord record in _screenRecords)
                {
                }
            };
            Dispatcher.BeginInvoke(actionTakeSnapsAndCreateCropes, System.Windows.Threading.DispatcherPriority.Normal);


        }

        /// <summary>
        /// Creates one mask per screen, sized to that screen in WPF units, and captures the screen
        /// through TakeSnapShotsNew before the record is added and the mask is shown. The primary
        /// screen's record gets DPIFactor 1.0; the others get the host window's X factor.
        /// </summary>
        private void CreateDesktopMaskWindowsSnapShotsTake2()
        {
            var dpiFactor = DPIHelper.GetDPIScaleFactor(this);
            // Removes the first two numbered capture files; a missing file does not throw, and the
            // catch discards other failures.
            try
            {
                System.IO.File.Delete(@"C:\temp\a\test_0.bmp");
                System.IO.File.Delete(@"C:\temp\a\test_1.bmp");
            }
            catch (Exception ex)
            {

            }


            foreach (var screen in Form.Screen.AllScreens)
            {
                var bounds = screen.Bounds;
                var scalefactor = dpiFactor.X;
                var win = new WpfScreenDesktopMask();

                var xScreen = bounds.X;
                var yScreen = bounds.Y;

                var screenBounds = new Rect(new Point(xScreen, yScreen), new Size(bounds.Width, bounds.Height));

                win.Left = bounds.Left / dpiFactor.X;
                win.Top = bounds.Top / dpiFactor.Y;
                win.Width = bounds.Width / dpiFactor.X;
                win.Height = bounds.Height / dpiFactor.Y;

                win.image.Margin = new Thickness(0);
                win.image.HorizontalAlignment = HorizontalAlignment.Left;
                win.image.VerticalAlignment = VerticalAlignment.Top;
                win.SnapsToDevicePixels = true;
                var record = new ScreenSnapshotRecord
                {
                    MaskWindow = win,
                    ScreenBounds = screenBounds,
                    DPIFactor = scalefactor,
                };
                if (screen.Primary)
                {
                    record.DPIFactor = 1.0;
                }
                // The capture runs before Show, so this screen's own mask is not yet visible at
                // that time.
                TakeSnapShotsNew(record);
                this._screenRecords.Add(record);

                win.KeyDown += win_KeyDown;
                win.LostKeyboardFocus += win_LostKeyboardFocus;
                win.MouseLeftButtonDown += win_MouseLeftButtonDown;

                win.MouseMove += win_MouseMove;
                win.Owner = this;
                win.Show();
                win.Cursor = Cursors.Wait;
                win.ForceCursor = true;
            }
        }

        /// <summary>
        /// Captures the record's screen at its unscaled bounds size, starting at the origin divided
        /// by DPIFactor: origin X 1920 with factor 1.25 starts at 1536, while the primary screen,
        /// at factor 1.0, starts at its own origin. The bitmap is saved to a numbered file and kept
        /// with its Graphics and HBITMAP in the record, and then the color under the mouse is
        /// sampled.
        /// </summary>
        private void TakeSnapShotsNew(ScreenSnapshotRecord record)
        {
            var w = record.MaskWindow as WpfScreenDesktopMask;
            var scalefactor = record.DPIFactor;

            var xPositionOffset = record.ScreenBounds.X / scalefactor;
            var yPositionOffset = record.ScreenBounds.Y / scalefactor;

            var screenWidth = (int)(record.ScreenBounds.Width * scalefactor);
            var screenHeight = (int)(record.ScreenBounds.Height * scalefactor);
            var screenSize1 = new Drawing.Size(screenWidth, screenHeight);
            // The mask's opacity is 0 during the capture and returns to 1 once the record holds
            // the snapshot.
            w.Opacity = 0;

            var screenSize = new Drawing.Size((int)record.ScreenBounds.Width, (int)record.ScreenBounds.Height);
            var bitmap = new System.Drawing.Bitmap((int)record.ScreenBounds.Width, (int)record.ScreenBounds.Height);
            var graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.CopyFromScreen((int)xPositionOffset, (int)yPositionOffset, 0, 0, screenSize, System.Drawing.CopyPixelOperation.SourceCopy);
            // The file name carries call, which increments after each save, so successive captures
            // go to consecutive numbers.
            var pathtosave = String.Format(@"C:\temp\a\test_{0}.bmp", call);

            bitmap.Save(pathtosave);
            call++;
            var ptr = bitmap.GetHbitmap();

            record.ScreenSnapshot = bitmap;
            record.ScreenGDIGraphics = graphics;
            record.GDIPtr = ptr;
            w.Opacity = 1.0;
            var point = Mouse.GetPosition(w);
            GetColor(record, point);
        }
    }
}
