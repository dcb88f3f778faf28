/*
 * Backs a color picker dialog by keeping one color in two forms, a media Color and an HSBColor,
 * and exposing each channel as a separate bindable property for the slider, compose and gradient
 * views it creates and shares itself with. An edit can come through Color, HSBColor, a channel
 * property or the slider Value. Each one changes the stored color, then UpdateColor converts it to
 * the other form, refreshes the channel fields and slider properties, and raises change
 * notifications. The _UpdatingColor flag stops the two forms from updating each other in a loop.
 * The swatch list starts with generated read-only colors, and the user's saved colors are appended
 * after them. Commands select a swatch color, remove a saved one, save the current color under a
 * name, or sample a color from the screen with an eyedropper tool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Common;
using Daltemex.Controls.Commands;
using Daltemex.Controls.EyeDropperTool;

namespace Daltemex.Controls.Dialogs
{
    public class SelectColorViewModel : INotifyPropertyChanged, ISelectColorViewModel, IColorComposeViewModel, IColorSliderViewModel, IColorViewModel
    {
        private const int SwatchRowCount = 24;
        private const int DefaultSwatchCount = 480;

        /// <summary>
        /// Re-entrancy guard for the two UpdateColor overloads. While one of them is converting,
        /// the nested call made through the Color or HSBColor setter skips its body and only raises
        /// its notification; without the guard each setter would call back into the other
        /// conversion.
        /// </summary>
        private bool _UpdatingColor;

        private Color _Color;
        private HSBColor _HSBColor;
        /// <summary>
        /// The one converter used for every Color/HSBColor conversion, including building the
        /// default swatches.
        /// </summary>
        private HSBColorConverter _ColorConverter = new HSBColorConverter();

        private HSBState _State;
        private ColorCollection _ColorCollection;

        public ICommand SelectColorCommand { get; private set; }
        public ICommand RemoveColorCommand { get; private set; }
        public ICommand SaveColorCommand { get; private set; }

        public ICommand SelectColorUsingEyeDropperCommand { get; private set; }

        private Color _eyeDropperColor;
        private SolidColorBrush _eyeDropperColorBrush;

        /// <summary>
        /// Property for eyedropper color.
        /// </summary>
        public Color EyeDropperColor
        {
            get { return _eyeDropperColor; }
            set
            {
                if (_eyeDropperColor != value)
                {
                    _eyeDropperColor = value;
                    OnPropertyChanged("EyeDropperColor");
                    // EyeDropperColorBrush builds a new brush from this color on each read, so
                    // bindings to it must also be told to read it again.
                    OnPropertyChanged("EyeDropperColorBrush");
                }
            }
        }

        /// <summary>
        /// Color Brush for Eye dropper color.
        /// </summary>
        public SolidColorBrush EyeDropperColorBrush
        {
            get
            {
                return new SolidColorBrush(_eyeDropperColor);
            }
            set
            {
                if (_eyeDropperColorBrush != value)
                {
                    _eyeDropperColorBrush = value;
                    OnPropertyChanged("EyeDropperColorBrush");
                }
            }
        }

        /// <summary>
        /// Property for eyedropper visibility.
        /// </summary>
        public Visibility EyeDropperSamplerVisibility
        {
            get { return _eyeDropperSamplerVisibility; }
            set
            {
                if (_eyeDropperSamplerVisibility != value)
                {
                    _eyeDropperSamplerVisibility = value;
                    OnPropertyChanged("EyeDropperSamplerVisibility");
                }
            }
        }


        /// <summary>
        /// Starts collapsed; the eyedropper command and its color-change handler set it to Visible.
        /// </summary>
        private Visibility _eyeDropperSamplerVisibility = Visibility.Collapsed;

        public ISelectColorView View { get; private set; }
        public IColorView SliderView { get; private set; }
        public IColorView GradientView { get; private set; }
        public IColorView ComposeView { get; private set; }

        /// <summary>
        /// The user's saved colors. Setting the property replaces the collection and rebuilds the
        /// end of Swatches from it, so it may only be set once the constructor has built Swatches.
        /// </summary>
        public ColorCollection Colors
        {
            get
            {
                // create a color collection when one is
                // requested, if one wasn't already created.
                if (_ColorCollection == null)
                {
                    _ColorCollection = new ColorCollection();
                }
                return _ColorCollection;
            }
            set
            {
                _ColorCollection = value;
                UpdateColorCollection(value);
            }
        }

        /// <summary>
        /// The bound swatch list: the generated read-only colors first, then the tags from Colors
        /// and any saved in this session. It is created as an ObservableCollection, so adds and
        /// removals reach the view directly.
        /// </summary>
        public IList<ColorTag> Swatches { get; private set; }

        /// <summary>
        /// Treats every entry from index DefaultSwatchCount onward as a user color. Those entries
        /// are removed from the end one at a time, and the tags of the new collection are appended
        /// in order; a null collection leaves only the entries before that index.
        /// </summary>
        private void UpdateColorCollection(ColorCollection value)
        {
            // remove any swatches that have been added already
            while (DefaultSwatchCount < Swatches.Count)
            {
                Swatches.RemoveAt(DefaultSwatchCount);
            }
            // then add the ones from the provided color collection
            if (value != null)
            {
                foreach (ColorTag tag in value)
                {
                    Swatches.Add(tag);
                }
            }
        }

        /// <summary>
        /// The steps run in a set order: commands first, then the three color views, then the
        /// default swatches, and View.Model last. This way the dialog view gets a model whose
        /// Swatches list already exists.
        /// </summary>
        public SelectColorViewModel(ISelectColorView view)
        {
            SaveColorCommand = new DelegateCommand<object>(ExecuteSaveColor);
            SelectColorCommand = new DelegateCommand<object>(ExecuteSelectColor, CanExecuteSelectColor);

            RemoveColorCommand = new DelegateCommand<ColorTag>(ExecuteRemoveColor, CanExecuteRemoveColor);

            // these are at the dialog level and not in 
            // individual color picking views
            SelectColorUsingEyeDropperCommand = new DelegateCommand<object>(ExecuteSelectColorUsingEyeDropper, CanExecuteSelectColorUsingEyeDropper);

            // Assigned to the field, not the property, so no conversion runs here. HSBColor, the
            // channel fields and the slider values keep their defaults until the first color
            // change.
            _Color = System.Windows.Media.Colors.Transparent;

            View = view;
            SetupViews();
            LoadDefaultSwatches();
            View.Model = this;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means that a handler removed on another thread
            // between the null test and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private event PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// The public add and remove forward to the private event that OnPropertyChanged raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Generates the read-only swatches in row order. First comes a grey ramp, then 10 rows of
        /// 24 hues (0, 15, ..., 345) with the loop variable brightness going from 10 to 100, then 9
        /// rows of 24 hues with saturation going from 90 down to 10. Each tag is named by the
        /// color's #AARRGGBB string.
        /// </summary>
        private void LoadDefaultSwatches()
        {
            var colors = new List<ColorTag>(DefaultSwatchCount);

            HSBColor hsb;

            // build up a grey scale.
            double delta = 1.0 / 23.0;
            for (double greyScaleValue = 0; greyScaleValue < 1.0; greyScaleValue += delta)
            {
                hsb = new HSBColor(255, 0, 0, greyScaleValue);

                Color converted = _ColorConverter.ConvertTo(hsb);
                var tag = new ColorTag(converted, converted.ToString());
                tag.IsReadOnly = true;
                colors.Add(tag);
            }

            // build up the matrix of hue columns, one row per brightness and saturation step.
            int hueStep = 15;
            for (int brightness = 10; brightness <= 100; brightness += 10)
            {
                for (int hue = 0; hue < 360; hue += hueStep)
                {
                    hsb = new HSBColor(255, hue, brightness / 100.0, 1);
                    Color converted = _ColorConverter.ConvertTo(hsb);
                    var tag = new ColorTag(converted, converted.ToString());
                    tag.IsReadOnly = true;
                    colors.Add(tag);
                }
            }

            // These rows pass 1 as the third argument and saturation / 100 as the last, the
            // reverse of the loop above; for example, saturation 90 is passed as 0.9.
            for (int saturation = 90; saturation >= 10; saturation -= 10)
            {
                for (int hue = 0; hue < 360; hue += hueStep)
                {
                    hsb = new HSBColor(255, hue, 1, saturation / 100.0);
                    Color converted = _ColorConverter.ConvertTo(hsb);
                    var tag = new ColorTag(converted, converted.ToString());
                    tag.IsReadOnly = true;
                    colors.Add(tag);
                }
            }

            Swatches = new ObservableCollection<ColorTag>(colors);
        }

        /// <summary>
        /// Each sub-view gets this same instance as its model, so all three read and write one
        /// shared color state.
        /// </summary>
        private void SetupViews()
        {
            SliderView = new ColorSliderView();
            SliderView.Model = this;

            ComposeView = new ColorComposeView();
            ComposeView.Model = this;

            GradientView = new GradientView();
            GradientView.Model = this;
        }

        #region CAL - Commands (NEW)

        /// <summary>
        /// Only a boxed Color parameter enables the command; null or any other type disables it.
        /// </summary>
        private bool CanExecuteSelectColor(object p)
        {
            return p != null && p is Color;
        }

        private void ExecuteSelectColor(object p)
        {
            if (p != null && p is Color)
                Color = (Color)p;
        }

        /// <summary>
        /// Read-only tags are left in place. The saved-colors collection is changed only when the
        /// tag was actually found and removed from Swatches.
        /// </summary>
        private void ExecuteRemoveColor(ColorTag tag)
        {
            if (!tag.IsReadOnly)
            {
                if (Swatches.Remove(tag))
                {
                    _ColorCollection.Remove(tag);
                }
            }
        }

        private bool CanExecuteRemoveColor(ColorTag tag)
        {
            return tag != null && !tag.IsReadOnly;
        }

        /// <summary>
        /// Shows the save dialog modally, seeded with the current color and owned by View when View
        /// is a Window (otherwise Owner is null). Only a true result saves anything; false or null
        /// does nothing. A blank name falls back to the color string, so opaque red becomes
        /// "#FFFF0000". The new tag is added to both Colors and Swatches, so it appears after the
        /// generated swatches.
        /// </summary>
        private void ExecuteSaveColor(object parameter)
        {
            var saveColorView = new SaveColorDialog();
            saveColorView.Owner = View as Window;
            saveColorView.Color = _Color;
            bool? dialogResult = saveColorView.ShowDialog();
            if (dialogResult ?? false)
            {
                // add the color/text pair to the color and swatch collections
                string text;
                if (String.IsNullOrEmpty(saveColorView.ColorTag))
                {
                    text = _Color.ToString();
                }
                else
                {
                    text = saveColorView.ColorTag;
                }
                var tag = new ColorTag(_Color, text);
                Colors.Add(tag);
                Swatches.Add(tag);
            }
        }

        #endregion

        /// <summary>
        /// Shows the eyedropper modally. While it is open, changes to its Color are copied into
        /// EyeDropperColor through OnEyeDropperColorChanged as a live preview. Only a true dialog
        /// result commits the sampled color to Color, which runs the full update, and the handler
        /// is detached after the dialog closes.
        /// </summary>
        private void ExecuteSelectColorUsingEyeDropper(object o)
        {
            try
            {
                EyeDropperSamplerVisibility = Visibility.Visible;

                EyeDropperSelectorMainView loadingEyeDropper = EyeDropperToolFactory.GetMainWindowTool();
                loadingEyeDropper.PropertyChanged += OnEyeDropperColorChanged;
                if (loadingEyeDropper.ShowDialog() == true)
                {
                    Color = loadingEyeDropper.Color;
                }
                loadingEyeDropper.PropertyChanged -= OnEyeDropperColorChanged;

            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                    throw;

                Trace.TraceError("Ex {0}", ex);
            }
        }

        /// <summary>
        /// Reacts only to "Color" changes from senders that implement IEyeDropperColorSelector, so
        /// the preview follows the sampler's color as it moves.
        /// </summary>
        private void OnEyeDropperColorChanged(object sender, PropertyChangedEventArgs e)
        {
            var colourSelector = sender as IEyeDropperColorSelector;
            if (colourSelector != null && e.PropertyName == "Color")
            {
                EyeDropperColor = colourSelector.Color;
                EyeDropperSamplerVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The eyedropper command is always enabled.
        /// </summary>
        private bool CanExecuteSelectColorUsingEyeDropper(object o)
        {
            return true;
        }

        #region Property Implementation - Color

        /// <summary>
        /// Runs after the Color form changes. The outer call converts to HSB through the HSBColor
        /// setter, whose own UpdateColor call finds the flag set and only notifies. It then copies
        /// both forms into the channel fields and refreshes the slider. The "Color" notification is
        /// raised on every call, nested or not.
        /// </summary>
        private void UpdateColor(Color color)
        {
            if (!_UpdatingColor)
            {
                _UpdatingColor = true;
                HSBColor = _ColorConverter.ConvertFrom(color);
                UpdateComponentsFromColor(color);
                UpdateComponentsFromColor(HSBColor);
                UpdateSliderProperties();
                _UpdatingColor = false;
            }
            OnPropertyChanged("Color");

        }

        /// <summary>
        /// Mirror of the Color overload for an HSB change, where the Color setter's nested
        /// UpdateColor is the one skipped by the flag. The channel fields are filled from the
        /// converted Color and from the HSB value passed in, not from a round trip back through the
        /// converter.
        /// </summary>
        private void UpdateColor(HSBColor hsbColor)
        {
            if (!_UpdatingColor)
            {
                _UpdatingColor = true;
                Color = _ColorConverter.ConvertTo(hsbColor);
                UpdateComponentsFromColor(Color);
                UpdateComponentsFromColor(hsbColor);
                UpdateSliderProperties();
                _UpdatingColor = false;
            }
            OnPropertyChanged("HSBColor");
        }

        public Color Color
        {
            get { return _Color; }
            set
            {
                // Equal colors are ignored, so selecting the current color again raises no
                // notifications.
                if (_Color != value)
                {
                    _Color = value;
                    UpdateColor(value);
                }
            }
        }

        public HSBColor HSBColor
        {
            get { return _HSBColor; }
            set
            {
                if (_HSBColor != value)
                {
                    _HSBColor = value;
                    UpdateColor(value);
                }
            }
        }

        /// <summary>
        /// Selects which channel the slider edits. Changing it recomputes the gradient end colors
        /// and Value; for example, switching to Red while R is 204 sets Value to 204 / 255 = 0.8.
        /// </summary>
        public HSBState State
        {
            get { return _State; }
            set
            {
                if (_State != value)
                {
                    _State = value;
                    UpdateSliderProperties();
                    OnPropertyChanged("State");
                }
            }
        }

        #endregion

        #region Property Implementations - Component

        private double _Hue;
        public double Hue
        {
            get { return _Hue; }
            set
            {
                if (_Hue != value)
                {
                    UpdateFromHue(value);
                }
            }
        }

        /// <summary>
        /// Clamps the value into 0 to 360 degrees before storing it, so 400 becomes 360 and -10
        /// becomes 0. After UpdateColor, the _Hue field holds the clamped value.
        /// </summary>
        private void UpdateFromHue(double value)
        {
            _HSBColor.Hue = Math.Min(Math.Max(value, 0), 360);
            UpdateColor(_HSBColor);
            OnPropertyChanged("Hue");
        }

        private double _Saturation;
        public double Saturation
        {
            get { return _Saturation; }
            set
            {
                if (_Saturation != value)
                {
                    UpdateFromSaturation(value);
                }
            }
        }

        /// <summary>
        /// Saturation is exposed as a percent from 0 to 100 but stored in _HSBColor as a fraction
        /// from 0 to 1. For example, 45 is stored as 0.45, and 150 is clamped to 1, after which
        /// Saturation reads back as 100.
        /// </summary>
        private void UpdateFromSaturation(double value)
        {
            _HSBColor.Saturation = Math.Min(Math.Max(value / 100.0, 0), 1);
            UpdateColor(_HSBColor);
            OnPropertyChanged("Saturation");
        }

        private double _Brightness;
        public double Brightness
        {
            get { return _Brightness; }
            set
            {
                if (_Brightness != value)
                {
                    UpdateFromBrightness(value);
                }
            }
        }

        /// <summary>
        /// Uses the same percent-to-fraction scaling and clamping as saturation.
        /// </summary>
        private void UpdateFromBrightness(double value)
        {
            _HSBColor.Brightness = Math.Min(Math.Max(value / 100.0, 0), 1);
            UpdateColor(_HSBColor);
            OnPropertyChanged("Brightness");
        }

        private byte _Alpha;
        public byte Alpha
        {
            get { return _Alpha; }
            set
            {
                if (_Alpha != value)
                {
                    UpdateFromAlpha(value);
                }
            }
        }

        /// <summary>
        /// Color is a struct, so the channel is written into the field in place. The Color setter
        /// would then see an equal value and skip the update, so UpdateColor is called directly.
        /// Red, Green and Blue below follow the same pattern.
        /// </summary>
        private void UpdateFromAlpha(byte value)
        {
            _Color.A = value;
            UpdateColor(_Color);
            OnPropertyChanged("Alpha");
        }

        private byte _Red;
        public byte Red
        {
            get { return _Red; }
            set
            {
                if (_Red != value)
                {
                    UpdateFromRed(value);
                }
            }
        }

        private void UpdateFromRed(byte value)
        {
            _Color.R = value;
            UpdateColor(_Color);
            OnPropertyChanged("Red");
        }

        private byte _Green;
        public byte Green
        {
            get { return _Green; }
            set
            {
                if (_Green != value)
                {
                    UpdateFromGreen(value);
                }
            }
        }

        private void UpdateFromGreen(byte value)
        {
            _Color.G = value;
            UpdateColor(_Color);
            OnPropertyChanged("Green");
        }

        private byte _Blue;
        public byte Blue
        {
            get { return _Blue; }
            set
            {
                if (_Blue != value)
                {
                    UpdateFromBlue(value);
                }
            }
        }

        private void UpdateFromBlue(byte value)
        {
            _Color.B = value;
            UpdateColor(_Color);
            OnPropertyChanged("Blue");
        }

        /// <summary>
        /// Writes the byte fields directly, bypassing the setters and their UpdateFrom methods,
        /// then notifies all four so bound controls refresh.
        /// </summary>
        private void UpdateComponentsFromColor(Color color)
        {
            _Alpha = color.A;
            _Red = color.R;
            _Green = color.G;
            _Blue = color.B;
            OnPropertyChanged("Alpha");
            OnPropertyChanged("Red");
            OnPropertyChanged("Green");
            OnPropertyChanged("Blue");
        }

        /// <summary>
        /// Scales saturation and brightness back to percent, so 0.25 becomes 25, which matches what
        /// the setters accept.
        /// </summary>
        private void UpdateComponentsFromColor(HSBColor color)
        {
            _Hue = color.Hue;
            _Saturation = color.Saturation * 100;
            _Brightness = color.Brightness * 100;
            OnPropertyChanged("Hue");
            OnPropertyChanged("Saturation");
            OnPropertyChanged("Brightness");
        }

        #endregion


        #region Property Implementations - Slider

        /// <summary>
        /// Slider position as a fraction from 0 to 1 of whichever channel State selects.
        /// </summary>
        private double _SliderValue;

        public double Value
        {
            get { return _SliderValue; }
            set
            {
                if (_SliderValue != value)
                {
                    UpdateFromSliderValue(value);
                }
            }
        }

        /// <summary>
        /// The two ends of the slider's gradient, recomputed by UpdateSliderColors and exposed only
        /// through getters.
        /// </summary>
        private Color _TopColor;
        private Color _BottomColor;

        public Color TopColor
        {
            get { return _TopColor; }
        }

        public Color BottomColor
        {
            get { return _BottomColor; }
        }

        /// <summary>
        /// Called after every completed color update and whenever State changes.
        /// </summary>
        private void UpdateSliderProperties()
        {
            UpdateSliderColors();
            UpdateSliderValue();
        }

        /// <summary>
        /// Maps the slider value from 0 to 1 onto the selected channel: hue is scaled by 360,
        /// saturation and brightness are used as they are, and A, R, G and B are scaled by 255 and
        /// truncated. For example, in Red mode 0.5 gives (byte)127.5 = 127. UpdateColor then
        /// reaches UpdateSliderValue, which resets _SliderValue to 127 / 255, about 0.498, so the
        /// slider settles on a position that matches a whole byte.
        /// </summary>
        private void UpdateFromSliderValue(double value)
        {
            _SliderValue = value;
            switch (_State)
            {
                case HSBState.Hue:
                    _HSBColor.Hue = value * 360;
                    UpdateColor(_HSBColor);
                    break;
                case HSBState.Saturation:
                    _HSBColor.Saturation = value;
                    UpdateColor(_HSBColor);
                    break;
                case HSBState.Brightness:
                    _HSBColor.Brightness = value;
                    UpdateColor(_HSBColor);
                    break;
                case HSBState.Alpha:
                    _Color.A = (byte)(value * 255);
                    UpdateColor(_Color);
                    break;
                case HSBState.Red:
                    _Color.R = (byte)(value * 255);
                    UpdateColor(_Color);
                    break;
                case HSBState.Green:
                    _Color.G = (byte)(value * 255);
                    UpdateColor(_Color);
                    break;
                case HSBState.Blue:
                    _Color.B = (byte)(value * 255);
                    UpdateColor(_Color);
                    break;
            }
            OnPropertyChanged("Value");
        }

        /// <summary>
        /// Inverse of UpdateFromSliderValue for the current State. It notifies only when the
        /// computed fraction differs from the stored one.
        /// </summary>
        private void UpdateSliderValue()
        {
            double sliderValue = 0.0;
            switch (_State)
            {
                case HSBState.Hue:
                    sliderValue = _HSBColor.Hue / 360.0;
                    break;
                case HSBState.Saturation:
                    sliderValue = _HSBColor.Saturation;
                    break;
                case HSBState.Brightness:
                    sliderValue = _HSBColor.Brightness;
                    break;
                case HSBState.Alpha:
                    sliderValue = _Color.A / 255.0;
                    break;
                case HSBState.Red:
                    sliderValue = _Color.R / 255.0;
                    break;
                case HSBState.Green:
                    sliderValue = _Color.G / 255.0;
                    break;
                case HSBState.Blue:
                    sliderValue = _Color.B / 255.0;
                    break;
            }
            if (sliderValue != _SliderValue)
            {
                _SliderValue = sliderValue;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Builds the gradient ends from the current color by setting the selected channel to its
        /// maximum for TopColor and to zero for BottomColor. For example, in Red mode with color
        /// #FF336699 the ends are #FFFF6699 and #FF006699.
        /// </summary>
        private void UpdateSliderColors()
        {
            HSBColor hsbColor = _HSBColor;
            Color color = _Color;

            bool notifyBottom = true;
            bool notifyTop = true;

            switch (_State)
            {
                case HSBState.Hue:
                    {
                        // hue is always a constant, the
                        // full color table.
                        _TopColor = System.Windows.Media.Colors.Red;
                        _BottomColor = System.Windows.Media.Colors.Red;

                    }
                    break;
                case HSBState.Saturation:
                    {
                        // top color uses full saturation
                        hsbColor.Saturation = 1;
                        _TopColor = _ColorConverter.ConvertTo(hsbColor);

                        // bottom color uses zero saturation
                        hsbColor.Saturation = 0;
                        _BottomColor = _ColorConverter.ConvertTo(hsbColor);
                    }
                    break;
                case HSBState.Brightness:
                    {
                        // top color uses full brightness
                        hsbColor.Brightness = 1;
                        _TopColor = _ColorConverter.ConvertTo(hsbColor);

                        // bottom color uses zero brightness
                        hsbColor.Brightness = 0;
                        _BottomColor = _ColorConverter.ConvertTo(hsbColor);
                    }
                    break;
                case HSBState.Alpha:
                    {
                        // top color uses full opacity (alpha)
                        color.A = 0xff;
                        _TopColor = color;

                        // bottom color uses zero opacity
                        color.A = 0;
                        _BottomColor = color;
                    }
                    break;
                case HSBState.Red:
                    {
                        // top color uses full red
                        color.R = 0xff;
                        _TopColor = color;

                        // bottom color uses zero red
                        color.R = 0;
                        _BottomColor = color;
                    }
                    break;
                case HSBState.Green:
                    {
                        // top color uses full green
                        color.G = 0xff;
                        _TopColor = color;

                        // bottom color uses zero green
                        color.G = 0;
                        _BottomColor = color;
                    }
                    break;
                case HSBState.Blue:
                    {
                        // top color uses full blue
                        color.B = 0xff;
                        _TopColor = color;

                        // bottom color uses zero blue
                        color.B = 0;
                        _BottomColor = color;
                    }
                    break;
            }

            // notify each side of the change
            if (notifyTop)
            {
                OnPropertyChanged("TopColor");
            }

            if (notifyBottom)
            {
                OnPropertyChanged("BottomColor");
            }
        }

        #endregion

    }
}
