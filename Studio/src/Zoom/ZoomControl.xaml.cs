/*
 * Zoom toolbar control that keeps a slider, a percentage text box and the in, out and fit buttons
 * in step with one zoom factor. It applies that factor by executing NavigationCommands.Zoom on the
 * main form's module content. Every change goes through ZoomUpdate, which clamps the factor to
 * 0.2–5, moves the slider to the factor's position in an 18-entry table of stops, rewrites the
 * text and runs the command. Dragging the slider near the 100% stop snaps to 100% and holds it
 * briefly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Daltemex.Studio;
using System.Windows.Markup;
using Daltemex.Studio.Properties;

namespace Daltemex.Studio.Zoom
{
    public partial class ZoomControl : UserControl, IComponentConnector
    {
        #region Variables...
        public const double MaxValue = 5; //500%
        public const double MidValue = 1; //100%
        public const double MinValue = 0.2; //20%

        //Handy aliases...
        private readonly double MaxIndex = _ZoomValues.Length - 1;
        /// <summary>
        /// Slider position of MidValue in _ZoomValues. The sticky zone is centred here, so this
        /// must change if the table does.
        /// </summary>
        private const double MidIndex = 8;
        private const double MinIndex = 0;

        //Static values...
        private static readonly double[] _ZoomValues = new double[] { MinValue, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, MidValue, 1.25, 1.5, 2, 2.5, 3, 3.5, 4, 4.5, MaxValue };

        private event EventHandler zoomChange;
        public static MouseWheelGesture ZoomDecreaseMouseGesture { get; private set; }
        public static MouseWheelGesture ZoomIncreaseMouseGesture { get; private set; }

        /// <summary>
        /// Milliseconds during which slider moves out of the sticky zone still keep 100%, counted
        /// from when the slider enters the zone.
        /// </summary>
        private const double StickyDelay = 50.0; //ms...
        private const double StickyWidth = 0.5; //How many units before sticking

        private bool _Enabled;
        private bool _Updating;
        /// <summary>
        /// End time of the sticky hold, or null when no hold is pending. It starts as the
        /// construction time, so the first move outside the zone finds that time already passed,
        /// follows the slider and clears the hold.
        /// </summary>
        private DateTime? _LastZoomSliderValueChange = DateTime.Now;

        #endregion
        #region Events...

        public event EventHandler ZoomChange
        {
            add { zoomChange += value; }
            remove { zoomChange -= value; }
        }

        #endregion

        static ZoomControl()
        {
            ZoomDecreaseMouseGesture = new MouseWheelGesture(MouseWheelGesture.MouseWheelActions.WheelDown, ModifierKeys.Control);
            ZoomIncreaseMouseGesture = new MouseWheelGesture(MouseWheelGesture.MouseWheelActions.WheelUp, ModifierKeys.Control);
        }

        #region CTOR...

        public ZoomControl()
        {
            InitializeComponent();

            Loaded += LoadedHandler;
            NavigationCommands.Zoom.CanExecuteChanged += new EventHandler(Zoom_CanExecuteChanged);
            zoomText.PreviewMouseDown += zoomText_PreviewMouseDown;
            zoomText.KeyDown += zoomText_KeyDown;
            zoomText.PreviewTextInput += zoomText_PreviewTextInput;
            zoomText.LostKeyboardFocus += zoomText_LostKeyboardFocus;
            zoomOut.Click += zoomOut_Click;
            zoomOut.ToolTip = Properties.Resources.ZoomOut;

            zoomSlider.Minimum = MinIndex;
            zoomSlider.Maximum = MaxIndex;
            zoomSlider.ValueChanged += zoomSlider_ValueChanged;
            zoomSlider.IsEnabled = _Enabled;
            zoomSlider.ToolTip = Properties.Resources.Zoom;

            zoomIn.Click += zoomIn_Click;
            zoomIn.ToolTip = Properties.Resources.ZoomIn;

            zoomLayoutFit.Click += ZoomLayoutFitOnClick;
            zoomLayoutFit.ToolTip = Properties.Resources.FitToScreen;

            InputBindings.Add(new InputBinding(
                NavigationCommands.DecreaseZoom, ZoomDecreaseMouseGesture));

            InputBindings.Add(new InputBinding(
                NavigationCommands.IncreaseZoom, ZoomIncreaseMouseGesture));

            // These gestures go on the shared NavigationCommands objects, so Ctrl with minus or
            // plus (main or numpad keys) acts wherever those commands are bound, not only inside
            // this control.
            NavigationCommands.DecreaseZoom.InputGestures.Add(new KeyGesture(
                Key.OemMinus, ModifierKeys.Control));

            NavigationCommands.IncreaseZoom.InputGestures.Add(new KeyGesture(
                Key.OemPlus, ModifierKeys.Control));

            NavigationCommands.DecreaseZoom.InputGestures.Add(new KeyGesture(
                Key.Subtract, ModifierKeys.Control));

            NavigationCommands.IncreaseZoom.InputGestures.Add(new KeyGesture(
                Key.Add, ModifierKeys.Control));

            // BrowseHome stands for fit-to-screen and Refresh for 100%, each reachable through the
            // Ctrl gestures below.
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseHome, FitLayoutToScreen));
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, Zoom100Percent));

            NavigationCommands.BrowseHome.InputGestures.Add(new KeyGesture(Key.Oem1, ModifierKeys.Control));
            NavigationCommands.BrowseHome.InputGestures.Add(new KeyGesture(Key.NumPad1, ModifierKeys.Control));
            NavigationCommands.BrowseHome.InputGestures.Add(new KeyGesture(Key.D1, ModifierKeys.Control));

            NavigationCommands.Refresh.InputGestures.Add(new KeyGesture(Key.NumPad0, ModifierKeys.Control));
            NavigationCommands.Refresh.InputGestures.Add(new KeyGesture(Key.D0, ModifierKeys.Control));

            // _ZoomValue is still 0, so this differs from 1 and runs in full: the slider goes to
            // index 8, the text reads "100 %", and the Zoom command runs, which needs App.MainForm
            // to exist already.
            ZoomUpdate(MidValue);
        }

        private void Zoom100Percent(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.Zoom.Execute(MidValue, App.MainForm._ModuleContent.Child);
        }

        private void FitLayoutToScreen(object sender, ExecutedRoutedEventArgs e)
        {
            FitLayoutToScreen();
        }
        #endregion

        #region Methods...

        public double ZoomValue
        {
            get { return this._ZoomValue; }
            set { ZoomUpdate(value); }
        }

        /// <summary>
        /// The controls are enabled only when the caller allows it, module content exists and the
        /// Zoom command can execute at the current factor. When they are disabled, the factor is
        /// reset to 100%.
        /// </summary>
        public void IsEnabledCheck(bool newValue)
        {
            _Enabled = newValue && App.MainForm._ModuleContent.Child != null && NavigationCommands.Zoom.CanExecute(_ZoomValue, App.MainForm._ModuleContent.Child);

            zoomOut.IsEnabled = _Enabled;
            zoomSlider.IsEnabled = _Enabled;

            if (!_Enabled)
                ZoomUpdate(MidValue);

            zoomText.IsEnabled = _Enabled;
            zoomIn.IsEnabled = _Enabled;

            _Updating = false;
        }
        /// <summary>
        /// A slider resting between stops, such as 8.3, drops to its lower stop 8 (1.0). A slider
        /// exactly on stop 8 goes to 7 (0.9).
        /// </summary>
        public void ZoomDecrease()
        {
            // if non-sticky position...
            if (zoomSlider.Value > (int)zoomSlider.Value)
            {
                ZoomUpdate(CalcValue((int)zoomSlider.Value));
            }
            else
            {
                ZoomUpdate(CalcValue(zoomSlider.Value - 1));
            }

            NavigationCommands.Zoom.Execute(this._ZoomValue, App.MainForm._ModuleContent.Child);
        }
        /// <summary>
        /// Goes to the next whole stop above the slider's floor: 8.3 and 8 both give 9 (1.25). From
        /// 17, index 18 is past the table, so CalcValue returns 5.
        /// </summary>
        public void ZoomIncrease()
        {
            ZoomUpdate(CalcValue((int)zoomSlider.Value + 1));
            NavigationCommands.Zoom.Execute(this._ZoomValue, App.MainForm._ModuleContent.Child);
        }
        /// <summary>
        /// Maps a factor to a slider position: the index of the last stop not above it, plus the
        /// raw difference in factor. For 1.1, the loop meets 1.25 at i = 9, steps back to 8 and
        /// returns 8 + 0.1 = 8.1. The fraction is not scaled to the gap between stops.
        /// </summary>
        private double CalcIndex(double value)
        {
            int i = 0;
            for (i = 0; i < _ZoomValues.Length; i++)
            {
                if (_ZoomValues[i] == value)
                {
                    break;
                }
                else if (_ZoomValues[i] > value)
                {
                    i--;
                    break;
                }
            }

            return i + (value - _ZoomValues[i]);
        }
        /// <summary>
        /// Floors the index to a stop. Anything below 0 gives 0.2 and anything from 18 up gives 5,
        /// so 8.9 gives 1.0 and 9.0 gives 1.25.
        /// </summary>
        private double CalcValue(double index)
        {
            if (index < 0)
                return _ZoomValues[0];

            if (index >= _ZoomValues.Length)
                return _ZoomValues[_ZoomValues.Length - 1];

            int lowIndex = (int)index;
            double result = 1;

            if (lowIndex >= 0 && lowIndex < _ZoomValues.Length)
                result = _ZoomValues[lowIndex];

            return result;
        }
        /// <summary>
        /// Tests for the 100% zone around MidIndex, reaching further on the side of travel: moving
        /// up it spans 7.5 to 9.0, moving down 7.0 to 8.5, and with no movement 7.5 to 8.5.
        /// </summary>
        private bool InSticky(double pos, double delta)
        {
            if (delta > 0)
            {
                return (pos >= MidIndex - StickyWidth) && (pos <= MidIndex + StickyWidth + 0.5);
            }
            else if (delta < 0)
            {
                return (pos <= MidIndex + StickyWidth) && (pos >= MidIndex - StickyWidth - 0.5);
            }
            else
            {
                return (pos >= MidIndex - StickyWidth) && (pos <= MidIndex + StickyWidth);
            }
        }

        private void LoadedHandler(object sender, EventArgs e)
        {
        }

        #endregion

        #region Events...

        private void zoomIn_Click(object sender, EventArgs e)
        {
            ZoomIncrease();
        }

        private void zoomOut_Click(object sender, EventArgs e)
        {
            ZoomDecrease();
        }

        private void ZoomLayoutFitOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            FitLayoutToScreen();
        }

        private void FitLayoutToScreen()
        {
            NavigationCommands.BrowseHome.Execute(0, App.MainForm._ModuleContent.Child);
        }

        private void zoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ZoomUpdateSlider sets zoomSlider.Value, which raises this handler again, so this
            // check makes that echo return at once.
            if (_Updating) return;

            double delta = e.NewValue - e.OldValue;

            //Check for sticky positions...
            if (InSticky(zoomSlider.Value, delta))
            {
                ZoomUpdate(MidValue);

                // A hold starts only if none is pending, so repeated moves inside the zone don't
                // push its end further out.
                if (!_LastZoomSliderValueChange.HasValue)
                {
                    _LastZoomSliderValueChange = DateTime.Now.AddMilliseconds(StickyDelay);
                }
            }
            else
            {
                // Outside the zone, the slider is followed when there is no hold. Before the hold
                // ends, 100% is kept; after it ends, the slider is followed and the hold is
                // cleared.
                if (!_LastZoomSliderValueChange.HasValue)
                {
                    ZoomUpdate(CalcValue(e.NewValue));
                }
                else if (DateTime.Now < _LastZoomSliderValueChange)
                {
                    ZoomUpdate(MidValue);
                }
                else if (DateTime.Now > (DateTime)_LastZoomSliderValueChange)
                {
                    ZoomUpdate(CalcValue(e.NewValue));
                    _LastZoomSliderValueChange = null;
                }
            }

            NavigationCommands.Zoom.Execute(this._ZoomValue, App.MainForm._ModuleContent.Child);
        }

        private void zoomText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the typed value and rewrites the text in "N %" form. Escape only
            // rewrites it from the current factor, which drops the typed text. Clearing focus ends
            // editing.
            if (e.Key == Key.Return)
            {
                ZoomUpdateEnteredValue(sender);
                ZoomUpdateText();
                e.Handled = true;
                Keyboard.Focus(null);
            }
            else if (e.Key == Key.Escape)
            {
                ZoomUpdateText();
                e.Handled = true;
                Keyboard.Focus(null);
            }
        }

        private void zoomText_LostKeyboardFocus(object sender, EventArgs e)
        {
            ZoomUpdateText();
        }

        private void zoomText_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null) textBox.Clear();
        }

        /// <summary>
        /// Takes over all text input: digits are appended only while the box held fewer than 5
        /// characters before this input, and appending stops at the first other character. Setting
        /// Handled keeps the TextBox from inserting the raw text itself.
        /// </summary>
        private void zoomText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string s = zoomText.Text;

            if (s.Length < 5)
            {
                for (int i = 0; i < e.Text.Length; i++)
                {
                    char c = e.Text[i];

                    if (c >= '0' && c <= '9')
                    {
                        s = s + c;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            var textBox = sender as TextBox;
            if (textBox != null) textBox.Text = s;
            e.Handled = true;
        }

        private double _ZoomValue;

        private void ZoomUpdate(double newValue)
        {
            double limitedValue = newValue;
            // For example, 7 clamps to 5, so the slider goes to 17 and the text reads "500 %". An
            // unchanged value, or a call made during an update, returns before anything changes.
            if (newValue < MinValue)
            {
                limitedValue = MinValue;
            }
            else if (newValue > MaxValue)
            {
                limitedValue = MaxValue;
            }

            if (_Updating || this._ZoomValue == limitedValue)
                return;

            _Updating = true;
            try
            {
                this._ZoomValue = limitedValue;
                ZoomUpdateSlider(CalcIndex(limitedValue));
                ZoomUpdateText();
                NavigationCommands.Zoom.Execute(this._ZoomValue, App.MainForm._ModuleContent.Child);
            }
            finally
            {
                // The finally block clears the flag even if the Zoom command throws, so later
                // updates are not blocked.
                _Updating = false;
            }
        }

        private void ZoomUpdateEnteredValue(object sender)
        {
            TextBox sourceText = sender as TextBox;
            if (sourceText != null)
            {
                string text = sourceText.Text;

                try
                {
                    if (text.Length > 0 && text.Length <= 3)
                    {
                        text = text.Substring(0, text.Length);
                    }

                    // The text is read as a percentage, so "150" gives 1.5. Empty or unparsable
                    // text throws, is ignored, and leaves the zoom as it was.
                    double value = double.Parse(text);

                    ZoomUpdate(value / 100);

                    NavigationCommands.Zoom.Execute(this._ZoomValue, App.MainForm._ModuleContent.Child);
                }
                catch
                {
                }
            }
        }

        private void ZoomUpdateSlider(double value)
        {
            // While the control is Hidden, the slider and text are left alone and can lag behind
            // _ZoomValue until a later update.
            if (zoomSlider == null || Visibility == Visibility.Hidden)
                return;

            zoomSlider.Value = value;
        }

        private void ZoomUpdateText()
        {
            if (zoomText == null || Visibility == Visibility.Hidden)
                return;

            // The cast truncates, so a factor of 0.337 shows as "33 %".
            zoomText.Text = String.Format("{0} %", (int)(_ZoomValue * 100));
            zoomText.InvalidateVisual();
        }

        private void Zoom_CanExecuteChanged(object sender, EventArgs e)
        {
            if (App.MainForm._ModuleContent.Child != null)
                IsEnabledCheck(NavigationCommands.Zoom.CanExecute(_ZoomValue, App.MainForm._ModuleContent.Child));
        }



        #endregion
    }
}
