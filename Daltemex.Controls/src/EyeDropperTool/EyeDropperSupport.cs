using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using Screen = System.Windows.Forms.Screen;

namespace Daltemex.Controls.EyeDropperTool
{
    /// <summary>
    /// One screen under the eye dropper: its mask window, its bounds in screen pixels, its DPI factor and, for the
    /// snapshot tools, the captured picture and the GDI objects to release with it.
    /// </summary>
    public class ScreenSnapshotRecord
    {
        public Window MaskWindow { get; set; }

        public WpfScreenDesktopMask PrimaryMaskWindow { get; set; }

        public Rect ScreenBounds { get; set; }

        public double DPIFactor { get; set; }

        public Bitmap ScreenSnapshot { get; set; }

        public Graphics ScreenGDIGraphics { get; set; }

        public IntPtr GDIPtr { get; set; }

        public Screen Screen { get; set; }

        public double VirtualScreenWidth { get; set; }
    }

    /// <summary>
    /// A borderless window laid over one screen while a colour is picked: it shows the screen's snapshot (image)
    /// and the picked colour's text beside the pointer (toolTip).
    /// </summary>
    public class WpfScreenDesktopMask : Window
    {
        public readonly Image image = new Image { Stretch = Stretch.None };

        public readonly TextBlock toolTip = new TextBlock { Background = Brushes.White, Padding = new Thickness(2) };

        public WpfScreenDesktopMask()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            var canvas = new Canvas();
            canvas.Children.Add(image);
            canvas.Children.Add(toolTip);
            Content = canvas;
        }

        public ScreenSnapshotRecord ScreenRecord { get; set; }

        public void SetImageSource(ImageSource source)
        {
            image.Source = source;
        }

        /// <summary>Shows the text at the pointer position moved by the given offsets.</summary>
        public void UpdateToolTipLocation(string text, double x, double y, double xOffset, double yOffset)
        {
            toolTip.Text = text;
            Canvas.SetLeft(toolTip, x + xOffset);
            Canvas.SetTop(toolTip, y + yOffset);
        }
    }

    /// <summary>
    /// Builds the eye dropper's mouse cursor: the dropper picture with a square of the picked colour at one of its
    /// corners, rendered and written as a cursor file whose hot spot is the dropper's tip.
    /// </summary>
    public class MouseCursorFactory
    {
        private const int IndicatorSize = 12;

        private FrameworkElement _owner;
        private readonly string _imagePath;
        private readonly double _hotspotX;
        private readonly double _hotspotY;
        private BitmapSource _image;

        public MouseCursorFactory(FrameworkElement owner, string imagePath, double hotspotX, double hotspotY)
        {
            _owner = owner;
            _imagePath = imagePath;
            _hotspotX = hotspotX;
            _hotspotY = hotspotY;
        }

        /// <summary>Loads the dropper picture once, before the first cursor is built.</summary>
        public void InitCursorCoreVisualTree()
        {
            if (_image == null)
            {
                _image = new BitmapImage(new Uri(_imagePath, UriKind.Absolute));
            }
        }

        public void Detach()
        {
            _owner = null;
            _image = null;
        }

        public System.Windows.Input.Cursor CreateCursor(Color color, CursorColorPosition position)
        {
            InitCursorCoreVisualTree();
            double imageWidth = _image.PixelWidth, imageHeight = _image.PixelHeight;
            int width = (int)imageWidth + 2 * IndicatorSize, height = (int)imageHeight + 2 * IndicatorSize;

            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawImage(_image, new Rect(IndicatorSize, IndicatorSize, imageWidth, imageHeight));
                double left = position == CursorColorPosition.TopRight || position == CursorColorPosition.BottomRight
                    ? width - IndicatorSize : 0;
                double top = position == CursorColorPosition.BottomLeft || position == CursorColorPosition.BottomRight
                    ? height - IndicatorSize : 0;
                dc.DrawRectangle(new SolidColorBrush(color), new Pen(Brushes.Black, 1), new Rect(left, top, IndicatorSize, IndicatorSize));
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            var png = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(png);

            // A cursor file: the icon directory header (type 2) with one entry whose hot spot is the dropper's tip,
            // followed by the picture as PNG.
            var cursor = new MemoryStream();
            var writer = new BinaryWriter(cursor);
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            writer.Write((byte)width);
            writer.Write((byte)height);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)(_hotspotX + IndicatorSize));
            writer.Write((short)(_hotspotY + IndicatorSize));
            writer.Write((int)png.Length);
            writer.Write(22);
            writer.Write(png.ToArray());
            writer.Flush();
            cursor.Position = 0;
            return new System.Windows.Input.Cursor(cursor);
        }
    }

    /// <summary>The GDI and user32 calls of the eye dropper.</summary>
    internal static class UnsafeNativeMethods
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);
    }

    /// <summary>GetDeviceCaps indexes.</summary>
    internal static class Constants
    {
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;
    }
}

namespace Daltemex.Controls.EyeDropperTool.Cursor
{
    // Named by an alias in EyeDropperToolWithTranparentMaskWindow.cs; nothing in it is called.
    internal static class NamespaceMarker
    {
    }
}
