/*
 * Shows the layout designer's modal dialogs for choosing chart and gauge types and for editing
 * chart and gauge properties. ShowChartingPropertyEditor builds a category tree and property-grid
 * view model for a chart zone, attaches the shared command fields and event handlers, and opens
 * the editor window modally. After the window closes, it detaches everything and records one
 * combined undo entry for the changes. The commands from EnsureDataBindingMenuCommands call back
 * into SetStaticOnPropertyCharting, SetDataBindingOnPropertyCharting and
 * SelectColorUsingEyeDropperInCharting. These act on _PropertyGridViewModel, which is non-null
 * only while that editor is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using ComponentArt.Win.DataVisualization.Gauges;
using DevComponents.WPF.Controls;
using Infralution.Localization.Wpf;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs;
using Daltemex.Data.Model;
using Daltemex.Moxie.BachelorMode;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Controls.ChartControls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Dialogs;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using ColorControl = DevComponents.WPF.Controls.ColorControl;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using RadioButton = System.Windows.Controls.RadioButton;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using TextAlignment = System.Windows.TextAlignment;
using Daltemex.Undo;
using System.ComponentModel;
using System.Reactive.Linq;


namespace Daltemex.Presentation.Design
{
    internal sealed partial class DialogManager : Daltemex.Presentation.Controls.DialogManager, ILayoutDialogManager
    {
        #region Fields

        private const string _DataConverterExtension = "convert";
        private const string _DataConverterFilter = "Converter files |*.convert";
        private const string SampleValueForDataFormat = "1234";

        private Dictionary<DataFormatDescriptorKind, IList<string>> CustomFormatsUsed;
        /// <summary>
        /// Designer this manager serves; supplies the current design, the selected zones, the
        /// property wrappers and the property-type switching used below.
        /// </summary>
        private LayoutDesigner _Manager;
        private string[] _ImageFilters;
        private string[] _MediaFilters;
        private string[] _TransparentFilters;
        private string[] _PlaylistFilters;
        private string[] _WebFilters;
        private string[] _LayoutFilters;
        private string[] _PdfFilters;

        #endregion

        #region IDialogManager

        /// <summary>
        /// Returns true only when the dialog closes with true, and then newSelection is the
        /// selector's chart type, which may be null; otherwise newSelection keeps currentSelection.
        /// The selector is pre-seeded only when useContext is set and context is a PropertyWrapper
        /// for a property named "ChartType".
        /// </summary>
        public bool SelectChartType(object currentSelection, out object newSelection, object context, bool useContext)
        {

            ChartTypeSelector selector = new ChartTypeSelector();
            PropertyWrapper wrp;

            if (useContext)
            {
                wrp = context as PropertyWrapper;

                if (wrp != null
                    && wrp.Property.Name == "ChartType")
                {
                    selector.SourceProperty = wrp;
                    // The wrapper value is unboxed to a nullable ChartType, so a null value leaves
                    // the selector with no preselection.
                    selector.SelectedChartType = (ChartElements.ChartType?) wrp.Value;
                }
            }

            bool? result = ShowDialog(selector);

            newSelection = currentSelection;

            if (result.HasValue && result.Value && result.HasValue)
            {
                newSelection = selector.SelectedChartType;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like SelectChartType for a "GaugeKind" wrapper, but it also needs a gauge type to
        /// be picked. If the user confirms with nothing selected, it returns false and newSelection
        /// stays currentSelection.
        /// </summary>
        public bool SelectGaugeType(object currentSelection, out object newSelection, object context, bool useContext)
        {
            GaugeTypeSelector selector = new GaugeTypeSelector();
            PropertyWrapper wrp;

            if (useContext)
            {
                wrp = context as PropertyWrapper;

                if (wrp != null
                    && wrp.Property.Name == "GaugeKind")
                {
                    selector.SourceProperty = wrp;
                    selector.SelectedGaugeType = (GaugeType?) wrp.Value;
                }
            }

            bool? result = ShowDialog(selector);

            newSelection = currentSelection;

            if (result.HasValue && result.Value && result.HasValue && selector.SelectedGaugeType != null)
            {
                // Returns the unwrapped enum value, not the nullable, so callers never receive a
                // null gauge type on success.
                newSelection = selector.SelectedGaugeType.Value;
                return true;
            }

            return false;
        }

        #region ChartingDialogs
        /// <summary>
        /// View model of the open chart property editor. ShowChartingPropertyEditor sets it before
        /// showing the window and clears it afterwards, and the command callbacks check it for
        /// null.
        /// </summary>
        PropertyGridViewModel _PropertyGridViewModel;
        /// <summary>
        /// Command instances are created once by EnsureDataBindingMenuCommands and reused by every
        /// later editor session.
        /// </summary>
        Daltemex.Controls.Commands.DelegateCommand<object> _SetStaticCommand;
        Daltemex.Controls.Commands.DelegateCommand<object> _SetDataBindingCommand;
        Daltemex.Controls.Commands.DelegateCommand<object> _PropertyGridItemsQueryConfigCommand;
        Daltemex.Controls.Commands.DelegateCommand<object> _selectColorUsingEyeDropperCommand;


        public IEnumerable<BaseZone> SelectedZones;


        public void ShowChartingPropertyEditor(ChartZone zone, LayoutDesigner layoutDesigner)
        {
            // Paired with EndUpdate at the end of the method, so the whole modal edit session
            // forms one designer update.
            layoutDesigner.BeginUpdate();

            // Snapshot of the chart element properties taken before editing; it is diffed against
            // a second snapshot after the dialog closes to build chart-specific undo actions.
            ChartZoneChartElementPropertySerialization[] initialSerializations = ChartZoneChartElementPropertySerialization.GetPropertySerializations(zone, layoutDesigner.CurrentDesign);
            ICategory rootCategory;
            CategoryTargetPropertyMapping[] categoryTargetMapping;

            var helper = new ChartZonePropertyHelper();
            helper.BuildDataForPresentation(zone, out rootCategory, out categoryTargetMapping);

            var viewModel = new PropertyGridViewModel();

            // The command fields must exist before they are copied onto the view model just below.
            EnsureDataBindingMenuCommands();
            EnsurePropertyGridItemsQueryConfigCommand();
            viewModel.SetStaticCommand = _SetStaticCommand;
            viewModel.SetDataBindingCommand = _SetDataBindingCommand;
            viewModel.PropertyGridItemsQueryConfigCommand = _PropertyGridItemsQueryConfigCommand;
            viewModel.SelectColorUsingEyeDropper = _selectColorUsingEyeDropperCommand;
            _PropertyGridViewModel = viewModel;
            var categoryListViewModel = new CategoryListViewModel(rootCategory);
            // Preselects the first child category, so the built tree must have at least one child
            // under its root.
            categoryListViewModel.SelectedItem = rootCategory.Children[0];

            var bachelorService = new LocalBackboneBachelorModeService(_Manager.LocalBackboneServer);
            var dialogViewModel = new PropertyDialogViewModel(categoryTargetMapping, categoryListViewModel, viewModel, bachelorService, "Chart Properties editor");
            dialogViewModel.WindowDisplayName = string.Format(PropertyDialogGroupNameResource.PropertyWindowTitleFormat, zone.Name);

            // Captured by the selection-changed lambda to remember which Shim currently has
            // lastTarget_PropertyChanged attached.
            Shim lastTarget = null;
            var multipleUndoAction = new MultipleUndoAction();

            // For each change reported by any mapping target, marks the design modified. When the
            // changed target is the ChartZone itself, it maps the property name to its dependency
            // property and records a per-property undo action straight away.
            EventHandler<TargetPropertyChangedEventArgs> targetPropertyChanged = (sender, e) =>
            {
                foreach (var targetPropertyChangeInfo in e.Info)
                {

                    ChartZone zn = targetPropertyChangeInfo.Target as ChartZone;

                    if (_Manager.CurrentDesign != null)
                    {
                        _Manager.CurrentDesign.IsModified = true;
                    }

                    if (zn != null)
                    {
                        var property = TypeDescriptor.GetProperties(zn).Find(targetPropertyChangeInfo.PropertyName, false);
                        var dprop = DependencyPropertyDescriptor.FromProperty(property);
                        var depProp = dprop.DependencyProperty;
                        var action = layoutDesigner.GetPropertyChangedUndoAction(zn, depProp, targetPropertyChangeInfo.OldValue, targetPropertyChangeInfo.NewValue);
                        layoutDesigner.AddUndo(action);

                        // Case-insensitive match, so renaming the zone from "Chart1" to "Sales"
                        // retitles the window using the same format string with "Sales".
                        if (string.Compare(targetPropertyChangeInfo.PropertyName, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dialogViewModel.WindowDisplayName = string.Format(PropertyDialogGroupNameResource.PropertyWindowTitleFormat, zn.Name);
                        }
                    }
                }
            };

            foreach (var mapping in categoryTargetMapping)
            {
                mapping.Target.TargetPropertyChanged += targetPropertyChanged;
            }

            // Moves the PropertyChanged subscription from the previously selected target to the
            // newly selected one. This way only one Shim at a time drives
            // EnsureEnableDisableDataBoundProp, and selecting nothing leaves the old target
            // unsubscribed.
            EventHandler selectedCateoryTargetPropterMappingChanged = (sender, e) =>
            {
                if (layoutDesigner != null)
                {

                    if (lastTarget != null)
                    {
                        lastTarget.PropertyChanged -= lastTarget_PropertyChanged;
                    }

                    if (dialogViewModel.SelectedCategoryTargetPropertyMapping != null && dialogViewModel.SelectedCategoryTargetPropertyMapping.Target != null)
                    {
                        lastTarget = dialogViewModel.SelectedCategoryTargetPropertyMapping.Target;
                        lastTarget.PropertyChanged += lastTarget_PropertyChanged;
                    }
                }
            };

            dialogViewModel.SelectedCategoryTargetPropertyMappingChanged += selectedCateoryTargetPropterMappingChanged;

            // create dialog
            var propertyEditorWindow = new PropertyEditorWindowView();
            
            #region Layout Properties resource commands
            // Bindings sit on the window so commands raised from editors inside the property grid
            // bubble up to handlers in this manager.
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectJsVariables, ExecuteEditJsVariables));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectWebAutomationVariables, ExecuteEditWebAutomationTasks));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectPlaylist, ExecuteEditPlaylist));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectGallerySelector, ExecuteSelectGallery));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectStaticSelector, ExecuteSelectStaticNew));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectTransition, ExecuteSelectTransitionNew));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectEffect, ExecuteSelectEffectNew));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectBrush, ExecuteSelectBrush));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectBrushCollection, ExecuteSelectBrushColectionForPalette));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectData, ExecuteSelectData));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.EditSceneElement, ExecuteEditSceneElement));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.ShowWebSelector, ExecuteShowWebSelector));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DesignCommands.ChangePropertyTypeStatic, ExecuteChangePropertyType));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DesignCommands.ChangePropertyTypeDataBound, ExecuteChangePropertyType));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectRangeSelector, ExecuteSelectRangeNew));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectStaticSheetSelector, ExecuteSelectStaticSheet));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectMapSource, ExecuteEditRoutingSource));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.ShowWayfindingFilterEditor, ExecuteShowWayfindingFilterEditor));
            propertyEditorWindow.CommandBindings.Add(new CommandBinding(DialogCommands.ShowQRCodeSelector, ExecuteShowQRCodeSelector));
            #endregion
            var view = propertyEditorWindow;

            // Loads the grid editor resources and hands the media selector converter this
            // designer's data provider, so media selections are resolved against the current
            // design's data.
            ResourceDictionary resourceDictionary = Application.LoadComponent(new Uri("/Daltemex.Presentation.Controls;Component/EditorResourcesForDevComPropGrid.xaml", UriKind.Relative)) as ResourceDictionary;
            if (resourceDictionary != null)
            {
                var selectorConverter = resourceDictionary["MediaSelectorStringConverter"] as MediaSelectorStringConverter;
                if (selectorConverter != null)
                {
                    selectorConverter.DataProvider = layoutDesigner.DataProvider;
                }
            }

            // The dictionary is merged only for the lifetime of the dialog and removed again right
            // after ShowDialog returns.
            view.Resources.MergedDictionaries.Add(resourceDictionary);

            view.Owner = Application.Current.MainWindow;
            view.ShowInTaskbar = false;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            view.DataContext = dialogViewModel;
            // Registered with handledEventsToo set to true, so colour changes are seen even when
            // the colour control has already marked the event handled.
            view.AddHandler(ColorControl.ColorChangedEvent, new RoutedPropertyChangedEventHandler<Color>(EnsureInitialAlphaChannelCorrection), true);
            // Blocks until the editor closes; everything after it is teardown and undo
            // bookkeeping.
            ShowDialog(view);
            view.Resources.MergedDictionaries.Remove(resourceDictionary);

            // Detaches the session's lambdas from the view model and from each mapping target, so
            // those objects stop calling into this session's closures.
            dialogViewModel.SelectedCategoryTargetPropertyMappingChanged -= selectedCateoryTargetPropterMappingChanged;
            foreach (var mapping in categoryTargetMapping)
            {
                mapping.Target.TargetPropertyChanged -= targetPropertyChanged;
            }
            view.RemoveHandler(ColorControl.ColorChangedEvent, new RoutedPropertyChangedEventHandler<Color>(EnsureInitialAlphaChannelCorrection));
            dialogViewModel.Cleanup();
            view.DataContext = null;

            // Clears the commands from the view model and then the field itself, so any command
            // invoked later finds _PropertyGridViewModel null and does nothing.
            _PropertyGridViewModel.SetDataBindingCommand = null;
            _PropertyGridViewModel.SetStaticCommand = null;
            _PropertyGridViewModel.PropertyGridItemsQueryConfigCommand = null;
            viewModel.SelectColorUsingEyeDropper = null;
            _PropertyGridViewModel = null;
            // Cleans up every target and removes lastTarget_PropertyChanged from all of them,
            // which covers whichever target was selected last.
            foreach (var mapping in categoryTargetMapping)
            {
                if (mapping.Target != null)
                {
                    mapping.Target.CleanUp();
                    mapping.Target.PropertyChanged -= lastTarget_PropertyChanged;
                }
            }

            // include chart specific editor changes
            ChartZoneChartElementPropertySerialization[] postSerializations = ChartZoneChartElementPropertySerialization.GetPropertySerializations(zone, layoutDesigner.CurrentDesign);
            // Undo actions come from comparing the before and after snapshots. They are flattened
            // and added as a single undo entry only when at least one exists.
            ChartElementPropertyUndoAction[] undoItems = ChartElementPropertyUndoAction.GetUndoActions(initialSerializations, postSerializations, layoutDesigner);
            multipleUndoAction.AddRange(undoItems);
            if (multipleUndoAction.Count > 0)
            {
                multipleUndoAction.Flatten();
                layoutDesigner.AddUndo(multipleUndoAction);
            }
            layoutDesigner.EndUpdate();
        }

        /// <summary>
        /// Looks up the changed property on the sender's own descriptor collection and, when it is
        /// a ShimPropertyDescriptor, passes its current value to EnsureEnableDisableDataBoundProp.
        /// </summary>
        private void lastTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var sdr = sender as ICustomTypeDescriptor;

            if (sdr != null)
            {
                var collection = sdr.GetProperties();
                if (collection != null)
                {
                    var property = collection[e.PropertyName] as ShimPropertyDescriptor;
                    if (property != null)
                    {
                        EnsureEnableDisableDataBoundProp(e.PropertyName, property.GetValue(sdr));
                    }
                }
            }
        }


        /// <summary>
        /// Resolves the grid item's name to a dependency property on the grid target and tries to
        /// switch all target objects to Static. Only on success are IsBound cleared and the
        /// matching designer PropertyWrapper updated; on failure both stay as they were.
        /// </summary>
        void SetStaticOnPropertyCharting(object d)
        {
            IPropertyEditDescriptor item = d as IPropertyEditDescriptor;

            if (_PropertyGridViewModel != null && item != null)
            {
                string name = item.Name;

                DependencyProperty dp = _PropertyGridViewModel.Target.GetDependencyProperty(name);

                if (_Manager != null && dp != null)
                {
                    DependencyObject[] targets = _PropertyGridViewModel.Target.GetTargetDependencyObjects();

                    bool bound = item.IsBound;

                    if (_Manager.TryChangePropertyType(targets, dp, PropertyType.Static))
                    {
                        bound = false;

                        item.IsBound = bound;

                        PropertyWrapper pw = GetPropertyWrapper(dp);

                        if (pw != null)
                        {
                            pw.PropertyType = PropertyType.Static;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first designer wrapper whose Property is the given dependency property, or
        /// null when none matches.
        /// </summary>
        PropertyWrapper GetPropertyWrapper(DependencyProperty property)
        {
            return _Manager.PropertyWrappers.FirstOrDefault(pw => pw.Property == property);
        }

        /// <summary>
        /// Mirrors SetStaticOnPropertyCharting for PropertyType.Data. Here IsBound is written
        /// whether or not the switch succeeded: on success it becomes true, and on failure it
        /// receives its own previous value.
        /// </summary>
        void SetDataBindingOnPropertyCharting(object d)
        {
            IPropertyEditDescriptor item = d as IPropertyEditDescriptor;

            if (_PropertyGridViewModel != null && item != null)
            {
                string name = item.Name;

                DependencyProperty dp = _PropertyGridViewModel.Target.GetDependencyProperty(name);

                if (_Manager != null && dp != null && item != null)
                {
                    DependencyObject[] targets = _PropertyGridViewModel.Target.GetTargetDependencyObjects();

                    bool bound = item.IsBound;

                    if (_Manager.TryChangePropertyType(targets, dp, PropertyType.Data))
                    {
                        bound = true;



                        PropertyWrapper pw = GetPropertyWrapper(dp);

                        if (pw != null)
                        {
                            pw.PropertyType = PropertyType.Data;
                        }
                    }
                    item.IsBound = bound;
                }
            }
        }



        /// <summary>
        /// Acts only when the eye dropper returns a colour. The brush goes through the matching
        /// designer PropertyWrapper when one exists; otherwise it is written directly to the grid
        /// property.
        /// </summary>
        void SelectColorUsingEyeDropperInCharting(object source)
        {
            Color col;
            if (SelectColorUsingEyeDropper(out col))
            {
                PropertyGridProperty data = source as PropertyGridProperty;
                if (_PropertyGridViewModel != null && data != null && data.Property != null)
                {

                    string name = data.Property.Name;
                    DependencyProperty dp = _PropertyGridViewModel.Target.GetDependencyProperty(name);
                    var pw = GetPropertyWrapper(dp);
                    if (pw != null)
                    {
                        pw.Value = new SolidColorBrush(col);
                    }
                    else
                    {
                        data.Value = new SolidColorBrush(col);
                    }
                }
            }
        }

        /// <summary>
        /// Checks three context cases in order. A "GaugeKind" wrapper opens the gauge selector and
        /// ignores its result. The scale colour stops wrapper, when exactly one zone is selected,
        /// opens the colour stop editor and returns early. A chart-type ChartElement opens the
        /// chart type selector.
        /// </summary>
        public void ShowChartEditDialog(object context)
        {
            PropertyWrapper wrapper = context as PropertyWrapper;

            if (wrapper != null
                && wrapper.Property.Name == "GaugeKind")
            {
                GaugeTypeSelector gaugeTypeSelector = new GaugeTypeSelector();
                gaugeTypeSelector.SourceProperty = wrapper;
                gaugeTypeSelector.SelectedGaugeType = (GaugeType?)wrapper.Value;

                ShowDialog(gaugeTypeSelector);
            }

            if (wrapper != null
            && wrapper.Property == GaugeZone.ScaleColorStopsProperty)
            {
                // With exactly one zone selected, the loop below stores at most one entry.
                if (_Manager.SelectedZones.Count == 1)
                {
                    ColorStopEditorWindow win = new ColorStopEditorWindow();
                    GaugeZone gaugeZone = _Manager.SelectedZones[0] as GaugeZone;

                    // Clones each gauge's stops before editing, so a cancel can put them back.
                    Dictionary<GaugeZone, ColorStopCollection> initialCollections = new Dictionary<GaugeZone, ColorStopCollection>();
                    foreach (BaseZone zone in _Manager.SelectedZones)
                    {
                        GaugeZone gazone = zone as GaugeZone;
                        if (gazone != null)
                        {
                            ColorStopCollection stops = gazone.ScaleColorStops.Clone();
                            initialCollections.Add(gazone, stops);
                        }
                    }

                    win.MinValue = gaugeZone.MinValue;
                    win.MaxValue = gaugeZone.MaxValue;
                    win.DataContext = _Manager.PropertyWrappers.FirstOrDefault(pw1 => pw1.Property == GaugeZone.PaletteProperty);
                    win.WorkingColorStopCollection = gaugeZone.ScaleColorStops;

                    // Remembers the modified flag so a cancel can undo the dirty state caused by
                    // restoring the stops.
                    bool modified = _Manager.CurrentDesign.IsModified;

                    var result = ShowDialog(win);
                    // Only an explicit false result counts as cancel; a true result and a null
                    // result both take the else branch.
                    if (result.HasValue && !result.Value)
                    {
                        // Restore the color Stops

                        foreach (var initial in initialCollections)
                        {
                            // Restores both the stops, with their palette, and the zone's palette
                            // name from the clone.
                            initial.Key.ScaleColorStops.RestoreColorStopCollection(initial.Value, initial.Value.Palette);
                            initial.Key.Palette = initial.Value.Palette.PaletteName;
                        }
                        // Makes the wrapper refresh so the grid shows the restored value.
                        wrapper.InvalidatePropertyWrapper();

                        // Clears the flag only when the design was clean before the dialog and the
                        // restore marked it dirty.
                        if (modified == false && _Manager.CurrentDesign.IsModified == true)
                            _Manager.CurrentDesign.IsModified = false;
                    }
                    else
                    {
                        // On accept, the design is marked modified only when the window reports a
                        // change.
                        if (win.Modified)
                            _Manager.CurrentDesign.IsModified = true;
                    }

                    initialCollections.Clear();
                    return;
                }
            }

            ChartElements.ChartElement elm = context as ChartElements.ChartElement;

            if (elm != null
                && elm.ElementType == ChartElements.ChartElementType.Chart)
            {
                ChartTypeSelector chartTypeSelector = new ChartTypeSelector();
                ShowDialog(chartTypeSelector);
            }
        }

        #endregion

        #endregion

        #region Private

        #region Menu commands
        /// <summary>
        /// Creates each command once. The static and data-binding commands always report that they
        /// can execute, while the eye-dropper command is created without a can-execute predicate.
        /// </summary>
        void EnsureDataBindingMenuCommands()
        {
            if (_SetStaticCommand == null)
            {
                _SetStaticCommand = new Daltemex.Controls.Commands.DelegateCommand<object>(
                    s => SetStaticOnPropertyCharting(s), s => true);
            }

            if (_SetDataBindingCommand == null)
            {
                _SetDataBindingCommand = new Daltemex.Controls.Commands.DelegateCommand<object>(
                    s => SetDataBindingOnPropertyCharting(s), s => true);
            }

            if (_selectColorUsingEyeDropperCommand == null)
            {
                _selectColorUsingEyeDropperCommand = new Daltemex.Controls.Commands.DelegateCommand<object>(s => SelectColorUsingEyeDropperInCharting(s));
            }
        }

        #endregion

     #endregion

    }
}
