/*
 * Hosts a modal editor for gauge color stops. Setting WorkingColorStopCollection builds a
 * ColorStopsModel from the stops and the current Min and Max. It then wraps the model in a view
 * model that backs the colorStopEditor control and a two-way palette selector. The view model's
 * color commands open either a color dialog or an eye-dropper tool and write the chosen color to
 * the selected stop. Whenever the view model reports "UserOpCompleted", the palette name and a
 * regenerated stop collection are pushed through the PropertyWrapper DataContext to every selected
 * item. OnClose unhooks the view model and empties the model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs;
using Daltemex.Controls.EyeDropperTool;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// Interaction logic for ColorStopEditorWindow.xaml
    /// </summary>
    public partial class ColorStopEditorWindow : Window
    {
        public static readonly DependencyProperty ColorStopsProperty;



        ColorStopsModel _Model;
        ColorStopsEditorViewModel _ViewModel;
        DelegateCommand<object> _SelectColorCommand;
        DelegateCommand<object> _selectColorUsingEyeDropperCommand;
        /// <summary>
        /// Min and Max are copied into the model only when WorkingColorStopCollection is set, so
        /// they must be assigned before it; later changes don't reach the current model.
        /// </summary>
        double _MinValue;
        double _MaxValue = 100d;
        GColorStopCollection _WorkingColorStopCollection;



        public double MinValue
        {
            get { return _MinValue; }
            set { _MinValue = value; }
        }
        public double MaxValue
        {
            get { return _MaxValue; }
            set { _MaxValue = value; }
        }
        /// <summary>
        /// Becomes true on OK when the editor control reports changes, and stays true once set.
        /// </summary>
        public bool Modified { get; set; }


        public GColorStopCollection WorkingColorStopCollection
        {
            get { return _WorkingColorStopCollection; }
            // Each assignment builds a new model and view model from the collection. The
            // DataContext should already be the PropertyWrapper so the palette name can be seeded.
            set { _WorkingColorStopCollection = value;
            BuildAModel(_WorkingColorStopCollection);
            }
        }





        public ColorStopEditorWindow()
        {
            InitializeComponent();
            // Both commands are created once and reused by every view model that BuildAModel
            // builds.
            _SelectColorCommand = new DelegateCommand<object>((s) =>
            {
                UpdateUserColorOnModel();
            });

            _selectColorUsingEyeDropperCommand = new DelegateCommand<object>((s) =>
            {
                UpdateUserColorUsingEeyDropperSelectionOnModel();
            });
            this.Loaded += new RoutedEventHandler(ColorStopEditorWindow_Loaded);

        }

        void ColorStopEditorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }



        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            // Keeps an existing true value; otherwise takes the editor control's flag.
            if (!Modified)
                Modified = colorStopEditor.Modified;

            DialogResult = true;
        }



        /// <summary>
        /// Shows a color dialog owned by and centered on the application's main window. On OK it
        /// returns true with the picked color; otherwise it returns false and echoes currentColor
        /// back.
        /// </summary>
        private bool SelectColor(System.Windows.Media.Color currentColor, out System.Windows.Media.Color newColor)
        {
            ColorSelectDialog ofd = new ColorSelectDialog();
            ofd.Color = currentColor;

            ofd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ofd.Owner = Application.Current.MainWindow;

            bool? result = ofd.ShowDialog();

            // Get the Result 
            if (result.HasValue && result.Value == true)
            {
                newColor = ofd.Color;
                return true;
            }
            newColor = currentColor;
            return false;
        }

        /// <summary>
        /// Copies each stop's offset. A color is copied only when the stop has one, so stops
        /// without a color keep no user color and show their palette color instead.
        /// </summary>
        void BuildAModel(GColorStopCollection originalList)
        {
            _Model = new ColorStopsModel();
            ComponentArtPaletteColorProvider colorProvider = new ComponentArtPaletteColorProvider();
            _Model.ColorProvider = colorProvider;
            _Model.Min = _MinValue;
            _Model.Max = _MaxValue;

            foreach (GColorStop stop in originalList)
            {
                ColorStopItemModel colorStopItemModel = new ColorStopItemModel() { Offset = stop.Offset };
                if (stop.Color != null)
                {
                    colorStopItemModel.UserColor = stop.Color.Value;
                }

                _Model.Add(colorStopItemModel);
            }


            _ViewModel = new ColorStopsEditorViewModel(_Model, colorProvider.GetPaletteNames(), colorStopEditor);
            _ViewModel.PropertyChanged += new PropertyChangedEventHandler(viewModel_PropertyChanged);
            _ViewModel.SelectColorCommand = _SelectColorCommand;
            _ViewModel.SelectColorUsingEyeDropperCommand = _selectColorUsingEyeDropperCommand;


            // The palette selector is bound two-way to PaletteName before the name is seeded, so
            // the selector shows the seeded name and the user's palette choices flow back.
            Binding bindingBounds = new Binding();
            bindingBounds.Source = _ViewModel;
            bindingBounds.Path = new PropertyPath("PaletteName");
            bindingBounds.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(palleteSelector,
                GaugePaletteSelector.SelectedPaletteItemNameProperty, bindingBounds);

            PropertyWrapper pw = this.DataContext as PropertyWrapper;
            if (pw != null)
            {
                // A Value that isn't a string sets PaletteName to null.
                _ViewModel.PaletteName = pw.Value as string;
            }

            colorStopEditor.DataContext = _ViewModel;
        }

        /// <summary>
        /// Reacts only to "UserOpCompleted", compared without regard to case; other property
        /// changes are ignored.
        /// </summary>
        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "UserOpCompleted", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (_Model != null && _Model.ColorProvider != null)
                {
                            PropertyWrapper pw = this.DataContext as PropertyWrapper;
                            if (pw != null)
                            {
                                // The palette name goes back into the wrapper first. The native
                                // stop collection is built once and the same object is applied to
                                // every selected item that has a ScaleColorStops collection; items
                                // without one are skipped.
                                pw.Value = _ViewModel.PaletteName;
                                object gStopCollection = _Model.ColorProvider.GetColorStopNativeCollection(_Model);
                                foreach (DependencyObject dependObject in pw.Manager.SelectedItems)
                                {
                                    if (dependObject != null)
                                    {
                                        GColorStopCollection colorStopCollection = dependObject.GetValue(GaugeZone.ScaleColorStopsProperty) as GColorStopCollection;
                                        if (colorStopCollection != null)
                                            colorStopCollection.UpdateCollection(gStopCollection);
                                    }
                                }
                            }
                }
            }
        }


        /// <summary>
        /// The color dialog opens on the stop's user color when it has one and on its palette color
        /// otherwise. The new color is stored only if the user confirms.
        /// </summary>
        private void UpdateUserColorOnModel()
        {
            ColorStopItemModel selectedStopItem = _ViewModel.SelectedStop;
            if (_ViewModel != null && selectedStopItem != null)
            {
                Color currentColor = System.Windows.Media.Colors.Transparent;
                if (selectedStopItem.UserColor != null)
                {
                    currentColor = selectedStopItem.UserColor.Value;
                }
                else
                    currentColor = selectedStopItem.PaletteColor;

                Color newColor;
                if (SelectColor(currentColor, out newColor))
                {
                    _ViewModel.SetUserColor(newColor);
                }
            }

        }

        /// <summary>
        /// Like UpdateUserColorOnModel, but the color comes from the eye-dropper tool, and nothing
        /// changes when no stop is selected.
        /// </summary>
        private void UpdateUserColorUsingEeyDropperSelectionOnModel()
        {
            if (_ViewModel == null)
                return;
            ColorStopItemModel selectedStopItem = _ViewModel.SelectedStop;
            if (_ViewModel != null && selectedStopItem != null)
            {
                Color newColor;
                if (SelectColorUsingEyeDropper(out newColor))
                {
                    _ViewModel.SetUserColor(newColor);
                }
            }

        }


        /// <summary>
        /// Any failure in the eye-dropper tool other than OutOfMemoryException is traced and
        /// treated as a cancel: the result is Transparent and false.
        /// </summary>
        private bool SelectColorUsingEyeDropper(out System.Windows.Media.Color newColor)
        {
            try
            {
                EyeDropperSelectorMainView ofd = EyeDropperToolFactory.GetMainWindowTool();
                bool? result = ofd.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    newColor = ofd.Color;
                    return true;
                }
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                Trace.TraceError("Ex {0}", e);
            }
            newColor = System.Windows.Media.Colors.Transparent;
            return false;
        }


        /// <summary>
        /// A freshly built handler can unsubscribe the earlier one because delegates with the same
        /// target and method are equal. The commands are cleared from the view model and the model
        /// is emptied.
        /// </summary>
        void OnClose()
        {
            if (_ViewModel != null)
            {
                _ViewModel.PropertyChanged -= new PropertyChangedEventHandler(viewModel_PropertyChanged);
                _ViewModel.UnWireModel();
                _ViewModel.SelectColorCommand = null;
                _ViewModel.SelectColorUsingEyeDropperCommand = null;
            }

            if (_Model != null)
            {
                _Model.Clear();
            }
        }

    }
}
