using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Controls
{
    /// <summary>
    /// Edits the colour stops of a gradient (its DataContext is a ColorStopsEditorViewModel): the stops as thumbs on a
    /// bar, the one clicked last selected, a click on the bar adds a stop there. Modified tells whether the user changed
    /// anything.
    /// </summary>
    public class ColorStopsSlider : Control
    {
        private readonly ColorStopItemsControl _Stops = new ColorStopItemsControl();

        public ColorStopsSlider()
        {
            MinHeight = 32;
            _Stops.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("Model"));
            _Stops.SetBinding(ColorStopItemsControl.SelectedItemProperty, new System.Windows.Data.Binding("SelectedStop") { Mode = System.Windows.Data.BindingMode.TwoWay });
            AddVisualChild(_Stops);
            AddLogicalChild(_Stops);
        }

        public bool Modified { get; set; }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _Stops;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _Stops.Measure(constraint);
            return _Stops.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _Stops.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var model = DataContext as ColorStopsEditorViewModel;
            if (model == null || ActualWidth <= 0 || e.OriginalSource != this)
                return;
            model.AddStop(e.GetPosition(this).X / ActualWidth);
            Modified = true;
        }
    }

    /// <summary>
    /// The colour-stop editor's view model: the stops (a ColorStopsModel), the palette their colours come from, the
    /// stop selected, and the commands that pick a stop's own colour. Each finished user operation is announced as a
    /// change of "UserOpCompleted".
    /// </summary>
    public class ColorStopsEditorViewModel : INotifyPropertyChanged
    {
        private ColorStopsModel _Model;
        private readonly ColorStopsSlider _Slider;
        private ColorStopItemModel _SelectedStop;

        public ColorStopsEditorViewModel(ColorStopsModel model, IEnumerable<string> paletteNames, ColorStopsSlider slider)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            _Model = model;
            _Slider = slider;
            PaletteNames = (paletteNames ?? Enumerable.Empty<string>()).ToArray();
            _SelectedStop = model.FirstOrDefault();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ColorStopsModel Model
        {
            get { return _Model; }
        }

        public string[] PaletteNames { get; private set; }

        public string PaletteName
        {
            get { return _Model == null ? null : _Model.CurrentPaleteName; }
            set
            {
                if (_Model == null || string.Equals(_Model.CurrentPaleteName, value, StringComparison.Ordinal))
                    return;
                _Model.CurrentPaleteName = value;
                OnPropertyChanged("PaletteName");
                UserOperationCompleted();
            }
        }

        public ColorStopItemModel SelectedStop
        {
            get { return _SelectedStop; }
            set
            {
                _SelectedStop = value;
                OnPropertyChanged("SelectedStop");
            }
        }

        public ICommand SelectColorCommand { get; set; }

        public ICommand SelectColorUsingEyeDropperCommand { get; set; }

        /// <summary>Gives the selected stop its own colour.</summary>
        public void SetUserColor(Color color)
        {
            if (_SelectedStop == null)
                return;
            _SelectedStop.UserColor = color;
            UserOperationCompleted();
        }

        /// <summary>Adds a stop at the offset (0 to 1) and selects it.</summary>
        public ColorStopItemModel AddStop(double offset)
        {
            if (_Model == null)
                return null;
            var stop = new ColorStopItemModel { Offset = Math.Max(0d, Math.Min(1d, offset)) };
            _Model.Add(stop);
            SelectedStop = stop;
            UserOperationCompleted();
            return stop;
        }

        /// <summary>Removes the selected stop (one stop always stays).</summary>
        public bool RemoveSelectedStop()
        {
            if (_Model == null || _SelectedStop == null || _Model.Count < 2)
                return false;
            _Model.Remove(_SelectedStop);
            SelectedStop = _Model.FirstOrDefault();
            UserOperationCompleted();
            return true;
        }

        /// <summary>Lets go of the model (the editor is closed).</summary>
        public void UnWireModel()
        {
            _Model = null;
            _SelectedStop = null;
        }

        private void UserOperationCompleted()
        {
            if (_Slider != null)
                _Slider.Modified = true;
            OnPropertyChanged("UserOpCompleted");
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
