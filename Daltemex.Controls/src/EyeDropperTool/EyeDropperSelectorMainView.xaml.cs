/*
 * Runs a full-screen eyedropper color picker: once the window is loaded, it schedules on the
 * dispatcher the cursor setup, mask window creation by a subclass, and the wiring and showing of
 * each mask. Mouse moves over a mask, and the first render of a mask while the mouse is over it,
 * pass through ProcessMousePosition to the overridable GetColor for the matching record. A mouse
 * press on a mask sets DialogResult to true and closes this window. Closing then releases the
 * masks, their GDI objects, the shared one-pixel bitmap and its Graphics, and the cursor factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Daltemex.Controls.EyeDropperTool
{
    public partial class EyeDropperSelectorMainView:Window, IEyeDropperColorSelector, INotifyPropertyChanged
    {
        public  event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copy size for sampling exactly one screen pixel into _singlePixelBitMap.
        /// </summary>
        protected static readonly System.Drawing.Size SinglePixelSize = new System.Drawing.Size(1, 1);

        /// <summary>
        /// X hotspot handed to MouseCursorFactory together with the eyedropper image; the Y hotspot
        /// below is passed alongside it.
        /// </summary>
        private const double BaseImageXHotspot = 2;

        private const double BaseImageYHotspot = 13;
        

        protected MouseCursorFactory _mouseCursorFactory;


        /// <summary>
        /// Filled by OnCreateMaskWindows in subclasses, then used for wiring, window lookup, the
        /// focus check and release, and emptied in ReleaseResourcesBase.
        /// </summary>
        protected readonly List<ScreenSnapshotRecord> _screenRecords = new List<ScreenSnapshotRecord>(5);

        /// <summary>
        /// Shared sampling target with _graphics drawn into it; both are disposed in
        /// ReleaseResourcesBase and must not be used afterwards.
        /// </summary>
        protected Bitmap _singlePixelBitMap = new Bitmap(1, 1);
        protected Graphics _graphics;

        private void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when a handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }


        #region Public Methods

        public EyeDropperSelectorMainView()
        {
            var imageSource = @"pack://application:,,,/Daltemex.Controls;component/images/EyeDropper.png";
            // The cursor factory is built before InitializeComponent and receives this window, the
            // image pack URI and the hotspot.
            _mouseCursorFactory = new MouseCursorFactory(this, imageSource, BaseImageXHotspot, BaseImageYHotspot);
            InitializeComponent();
            this.Loaded += EyeDropperSelectorMainView_Loaded;
            this.Closed += EyeDropperSelectorMainView_Closed;
            _graphics = Graphics.FromImage(_singlePixelBitMap); 
        }

        private void EyeDropperSelectorMainView_Closed(object sender, EventArgs e)
        {
            ReleaseResources();
        }

        #endregion Public Methods

        #region Protected Methods

        private void EyeDropperSelectorMainView_Loaded(object sender, RoutedEventArgs e)
        {
            OnInitializeViews();
        }


        protected virtual void OnInitializeViews()
        {
            
            // Order matters: masks must be created, which fills _screenRecords, before the loop
            // wires them, or no mask would be shown or get handlers.
            Action initVisuals = () =>
            {
                _mouseCursorFactory.InitCursorCoreVisualTree();

                OnCreateMaskWindows();

                foreach (var record in _screenRecords)
                {
                    WireEvents(record.MaskWindow);
                }
            };
            // BeginInvoke queues the work at Normal priority, so it runs after the Loaded handler
            // has returned rather than inside it.
            Dispatcher.BeginInvoke(initVisuals, DispatcherPriority.Normal, null);
        }

        protected virtual void ReleaseResources()
        {
            ReleaseResourcesBase();
        }

        /// <summary>
        /// Base adds no records, so without an override no masks are shown.
        /// </summary>
        protected virtual void OnCreateMaskWindows()
        {
            //Not Implemented in base
        }

        protected virtual void GetColor(ScreenSnapshotRecord screenRecord, Point point)
        {
            //Not Implemented in base
        }

        /// <summary>
        /// Builds "#RRGGBB" from uppercase two-digit hex and drops alpha; for example R=255, G=128,
        /// B=0 gives "#FF8000".
        /// </summary>
        protected string FormatColor(Color color)
        {
            var builder = new StringBuilder();
            builder.Append("#");
            builder.AppendFormat("{0:X2}", color.R);
            builder.AppendFormat("{0:X2}", color.G);
            builder.AppendFormat("{0:X2}", color.B);

            return builder.ToString();
        }


        #endregion Protected Methods

        #region Private Methods

        private void ProcessMousePosition(Window window, Point point)
        {
            if (window != null)
            {
                // Matches by reference; a null window or a window with no record leaves everything
                // unchanged.
                var screenRecord = _screenRecords.FirstOrDefault(r => r.MaskWindow == window);
                if (screenRecord != null)
                    GetColor(screenRecord, point);
            }
        }

        private void ScreenMaskOnContentRender(object sender, EventArgs e)
        {
            //Synthetically perform a MouseMove when the Desktop Shapshot is rendered since the very first move with toolTip will populate once loaded
            if (sender is Window window)
            {
                // The handler removes itself, so this synthetic sample runs at most once per mask.
                window.ContentRendered -= ScreenMaskOnContentRender;
                if (window.IsMouseOver)
                {
                    var point = Mouse.GetPosition(window);
                    ProcessMousePosition(window, point);
                }
            }
        }

        private void ScreenMaskOnMouseMove(object sender, MouseEventArgs e)
        {
            // A sender that is not a Window becomes null, which ProcessMousePosition ignores.
            var window = sender as Window;
            var point = e.GetPosition(window);
            ProcessMousePosition(window, point);
        }

        private void ScreenMaskKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ScreenMaskLostKeboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //the first (non-hit) mask will get a lost keyboard focus.
            var lostFocus = true;

            // lostFocus stays true only when no mask window is active.
            foreach (var screenRec in _screenRecords)
            {
                var window = screenRec.MaskWindow;
                if (window.IsActive)
                {
                    lostFocus = false;
                    break;
                }
            }

            if (lostFocus)
            {
                if (DialogResult == null)
                {
                }
            }


        }

        private void ScreenMaskOnMouseClick(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button press accepts the Color currently held; setting DialogResult is
            // only valid when this window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void ReleaseResourcesBase()
        {
            // Any exception other than OutOfMemoryException is traced and swallowed, so a failure
            // midway leaves the remaining steps of this block undone.
            try
            {
                foreach (var record in _screenRecords)
                {
                    var window = record.MaskWindow;
                    record.PrimaryMaskWindow = null;
                    Owner = null;
                    window.Close();
                    UnwireEvents(window);
                    // Only a non-zero handle is deleted; the handle comes from GetHbitmap in the
                    // subclass.
                    if (record.GDIPtr != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.DeleteObject(record.GDIPtr);
                    }
                    if (record.ScreenGDIGraphics != null)
                    {
                        record.ScreenGDIGraphics.Dispose();
                    }
                }
                // Shared objects are released after the loop, because each record's cleanup runs
                // first.
                _singlePixelBitMap.Dispose();
                _screenRecords.Clear();
                _graphics.Dispose();
                _mouseCursorFactory.Detach();
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException) { throw; }

                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Besides attaching handlers, this makes the mask owned by this window, shows it, and sets
        /// a wait cursor that stays until a sampled color sets a dropper cursor.
        /// </summary>
        private void WireEvents(Window monitorScreenMask)
        {
            monitorScreenMask.KeyDown += ScreenMaskKeyDown;
            monitorScreenMask.LostKeyboardFocus += ScreenMaskLostKeboardFocus;
            monitorScreenMask.MouseDown += ScreenMaskOnMouseClick;
            monitorScreenMask.MouseMove += ScreenMaskOnMouseMove;
            monitorScreenMask.ContentRendered += ScreenMaskOnContentRender;
            monitorScreenMask.Owner = this;
            monitorScreenMask.Show();
            monitorScreenMask.Cursor = Cursors.Wait;
        }

        /// <summary>
        /// Detaches the same five handlers WireEvents attached; owner and visibility are left as
        /// they are.
        /// </summary>
        private void UnwireEvents(Window monitorScreenMask)
        {
            monitorScreenMask.KeyDown -= ScreenMaskKeyDown;
            monitorScreenMask.LostKeyboardFocus -= ScreenMaskLostKeboardFocus;
            monitorScreenMask.MouseDown -= ScreenMaskOnMouseClick;
            monitorScreenMask.MouseMove -= ScreenMaskOnMouseMove;
            monitorScreenMask.ContentRendered -= ScreenMaskOnContentRender;
        }


        #endregion Private Methods

        #region Test

        public Color Color
        {
            get { return _color; }
            set
            {
                // Setting an equal value raises no PropertyChanged, so listeners see only actual
                // changes.
                if (_color != value)
                {
                    _color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }

        private Color _color;





        #endregion Test
    }
}
