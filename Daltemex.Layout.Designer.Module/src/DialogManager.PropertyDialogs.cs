/*
 * Builds, shows and handles modal property windows for the current layout, for one or more
 * selected zones and for a single scene element, all through the shared _Manager. The layout and
 * scene element dialogs collect PropertyItem objects and call Commit on each only when ShowDialog
 * returns true. The zone dialog instead gives a filtered, sorted and grouped view of the manager's
 * PropertyWrappers and ignores the dialog result. Its command bindings route buttons in the
 * property rows to the Execute handlers, which open a picker dialog and assign the picked value to
 * the wrapper passed as the command parameter.
 */
namespace Daltemex.Presentation.Design
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    using Daltemex.Controls;
    using Daltemex.Data;
    using Daltemex.Moxie.PropertyEditor;
    using Daltemex.Presentation.Controls;
    using Daltemex.Presentation.Data;
    using Daltemex.Presentation.Design;
    using Daltemex.Presentation.Media3D;
    using Daltemex.Presentation.Zones;
    using Daltemex.Presentation.Zones.Resources.Web.Automation;

    /// <summary>
    /// Implements IDialogManager using dialogs from Daltemex.Controls assembly.
    /// </summary>
    internal sealed partial class DialogManager : Presentation.Controls.DialogManager
    {
        /// <summary>
        /// Presents a dialog to modify a layout.
        /// </summary>
        public void ShowLayoutPropertiesDialog()
        {
            var window = new PropertyWindow();
            if (_Manager != null && _Manager.CurrentDesign != null)
            {
                // The title joins the localized Properties resource and the design name. If the
                // resource reads "Properties" and the design is "Main", the title is "Properties:
                // Main".
                var name = string.Format(
                    System.Globalization.CultureInfo.CurrentUICulture, 
                    "{0}: {1}", 
                    Properties.Resources.Properties, 
                    _Manager.CurrentDesign.DisplayName);
                window.Title = name;
            }

            // Every row is added to this one list, and the same list is walked after the dialog
            // closes to commit the rows. Rows reach the view only through it.
            var properties = new ObservableList<PropertyItem>();

            // Add bindable design properties
            properties.Add(new LayoutPropertyItem(_Manager, _Manager.CurrentDesign.RootContainer, LayoutPropertyItem.LayoutProperty.Width));
            // The width, height and background color rows all wrap the design's root container
            // rather than the design itself.
            properties.Add(new LayoutPropertyItem(_Manager, _Manager.CurrentDesign.RootContainer, LayoutPropertyItem.LayoutProperty.Height));
            properties.Add(new LayoutPropertyItem(_Manager, _Manager.CurrentDesign.RootContainer, LayoutPropertyItem.LayoutProperty.BackgroundColor));

            // The Layout group name is always present, so the three root container rows have a
            // group to fall under even when there is no metadata.
            var groupDescription = new LayoutPropertyGroupDescription();
            groupDescription.GroupNames.Add(Properties.Resources.Layout);

            var layoutDataItem = _Manager.CurrentDesign.DataItem;
            if (layoutDataItem != null)
            {
                // The Metadata group is added only when the design has a data item, which is also
                // the only case where metadata rows are created.
                groupDescription.GroupNames.Add(MetadataHeaderTemplateSelector.GroupName.Metadata);

                // add metadata properties
                var metadataList = new[] {layoutDataItem.UserMetadata};
                // One row is added per existing metadata key. A design with two keys shows five
                // rows: three layout rows and two metadata rows. All rows share the single-element
                // metadataList so that they and the add/remove support below refer to the same
                // metadata dictionary.
                foreach (var propertyName in layoutDataItem.UserMetadata.Keys)
                {
                    // add property wrapper to list of properties
                    properties.Add(new MetadataFieldItem(metadataList, propertyName, _Manager.LocalBackboneServer.MetaDataStorage));
                }

                // enable add/remove
                window.EnableMetadataModifications(metadataList, _Manager.LocalBackboneServer.MetaDataStorage);
            }

            // configure window
            var list = new ListCollectionView(properties);
            // The grouping is applied only when the view exposes a GroupDescriptions collection.
            // Otherwise the rows are shown ungrouped.
            if (list.GroupDescriptions != null)
            {
                list.GroupDescriptions.Add(groupDescription);
            }

            // These bindings use the layout-specific transition and brush handlers, not the
            // ExecuteSelectTransition and ExecuteSelectBrush handlers that the zone dialog binds.
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectTransition, ExecuteLayoutSelectTransition));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectBrush, ExecuteLayoutSelectBrush));
            window.PropertyTemplate = ResourceManager.PropertyItemTemplate;
            window.Properties = list;
            window.HeaderTemplate = null;
            window.HeaderTemplateSelector = new MetadataHeaderTemplateSelector();
            // ShowDialog returns a nullable bool. A null or false result, such as a cancel, skips
            // the loop, so no row is committed and the design keeps its previous values.
            bool? success = ShowDialog(window);
            if (success != null && success.Value)
            {
                // save ui changes
                foreach (var property in properties)
                {
                    // Metadata rows are committed in the same pass as the root container rows, in
                    // the order they were added.
                    property.Commit();
                }
            }
        }

        /// <summary>
        /// Presents a dialog to modify one or more zones.
        /// </summary>
        /// <param name="propertyGroup">
        /// A value that specifies a collection of properties that should
        /// be expanded by default. A value of 'Undefined' specifies that
        /// no sub-collection of properties should be pre-expanded.
        /// </param>
        public void ShowPropertyDialog(IEnumerable<BaseZone> zones, PropertyGroup propertyGroup)
        {
            // The zones are materialized once so that later Count and FirstOrDefault calls do not
            // enumerate the source again. An array argument is reused as is. The result is also
            // stored in SelectedZones for later use by this manager.
            var selectedZones = zones as BaseZone[] ?? zones.ToArray();
            this.SelectedZones = selectedZones;
            if (zones != null)
            {
                var chart = (selectedZones.FirstOrDefault() as ChartZone);
                // A selection of exactly one chart zone goes to the dedicated charting editor and
                // returns without building a property window. Two zones whose first one is a chart
                // still fall through to the generic window.
                if (chart != null && selectedZones.Count() == 1)
                {
                    ShowChartingPropertyEditor(chart, _Manager);
                    return;
                }
            }

            // The window receives the selected zone names and a fixed 360 unit width. Manual
            // sizing keeps it from growing to the width of its content.
            var window = new PropertyWindow(selectedZones.Select(z => z.Name), true);
            window.Width = 360;
            window.SizeToContent = SizeToContent.Manual;
              
            // The list is typed as IList because it holds either a List copy or a MergedList, and
            // every later removal goes through this variable.
            IList properties;
            List<DependencyProperty> ignoredProperties = new List<DependencyProperty>();
            bool removeProperties = false;

            //If mutiple zones or other types of zones than scene
            if (selectedZones.Count() != 1 || !(selectedZones.FirstOrDefault() is SceneZone))
            {
                // ToList makes a copy, so the removals below change only the dialog's list and not
                // _Manager.PropertyWrappers. Pruning of ignored properties is enabled only in this
                // branch.
                properties = _Manager.PropertyWrappers.ToList();
                removeProperties = true;
            }
            else
            {
                SceneZone sceneZone = selectedZones.FirstOrDefault() as SceneZone;
                // With exactly one scene zone, the wrappers are merged with the zone's children
                // and RemoveUnneededProperties is not called, so the ignored properties collected
                // below stay in the list.
                properties = new MergedList(_Manager.PropertyWrappers, sceneZone.Children);
            }

            // The chart type property is always on the ignore list, but the list is used only when
            // removeProperties is true.
            ignoredProperties.Add(ChartZone.ChartTypeProperty);

            // Only the first selected zone is tested. Selecting a QR code zone first and a text
            // zone second still hides the effect and opacity brush properties for both.
            var isQRCodeZone = !(selectedZones.FirstOrDefault() as QRCodeZone == null);
            if (isQRCodeZone)
            {
                ignoredProperties.Add(BaseZone.ZoneEffectProperty);
                ignoredProperties.Add(PanelZone.OpacityBrushProperty);
            }

            // !Pass list as reference so this function will modify the
            // same collection we are going to use below.
            if (removeProperties)
            {
                // The call receives the same IList instance, so its removals show up in the view
                // built below.
                RemoveUnneededProperties(properties, ignoredProperties);
            }

            // Next, get the property handle to the gauge kind property.
            var gaugeKindPropWrapper = _Manager.PropertyWrappers.FirstOrDefault(
                p => p.Property == GaugeZone.GaugeKindProperty);

            // !If we've got it, examine it: only for angular and financial
            // gauges do we want to include the "Chart Settings" section in
            // the property browser.
            if (gaugeKindPropWrapper != null && 
                gaugeKindPropWrapper.Value != null)
            {
                // The gauge kind value is read from the manager's wrappers, not from the dialog
                // list. A null value skips this block and leaves the Chart Settings group in
                // place.
                var spinnerType = ((GaugeType)gaugeKindPropWrapper.Value);
                if (spinnerType != GaugeType.AngularGauge && 
                    spinnerType != GaugeType.FinancialGauge)
                {
                    // ToList takes a snapshot of the Chart Settings wrappers, so the loop below
                    // removes from the dialog list without enumerating the source it came from.
                    var iteratorChartSettings = _Manager.PropertyWrappers.Where(s => s.Group == PropertyGroup.ChartSettings).ToList();
                    foreach (var chartSettings in iteratorChartSettings)
                    {
                        properties.Remove(chartSettings);
                    }
                }
            }

            // (This is used to synchronize the data context of the datagrid)
            var list = new ListCollectionView(properties);
            // The filter keeps only enabled wrappers, and always hides the gauge kind and gauge
            // palette properties. Any item that is not a PropertyWrapper passes unchanged.
            list.Filter = delegate(object pw)
            {
                var prop = pw as PropertyWrapper;
                return prop == null ||
                    (prop.Enabled && 
                    prop.Property != GaugeZone.GaugeKindProperty &&
                    prop.Property != GaugeZone.PaletteProperty); // Gauge Color Scheme, not actually editable and causes trouble
            };
            // The sort order comes from a comparer built over the manager's full wrapper list, not
            // over the pruned dialog list.
            list.CustomSort = new PropertySortComparer(_Manager.PropertyWrappers);

            window.Properties = list;
            window.PropertyTemplateSelector = new PropertyTemplateSelector();

            if (window.Properties.GroupDescriptions != null)
            {
                // Rows are grouped by PropertyGroupDescription, and the template built below
                // supplies each group header.
                window.Properties.GroupDescriptions.Add(new Presentation.Controls.PropertyGroupDescription());
            }

            // The group header template is built in code as a TextBlock whose text is the group's
            // Name, passed through PropertyGroupToStringConverter to turn the PropertyGroup value
            // into display text.
            var groupTemplate = new DataTemplate(typeof(PropertyGroup));
            var tbFactory = new FrameworkElementFactory(typeof(TextBlock));
            tbFactory.SetBinding(TextBlock.TextProperty, new Binding
            {
                Path = new PropertyPath("Name"),
                Converter = new PropertyGroupToStringConverter()
            });
            groupTemplate.VisualTree = tbFactory;
            window.GroupTemplate = groupTemplate;

            window.GroupDescriptionTemplate = Presentation.Controls.ResourceHelper.DefaultGroupDescriptionTemplate;
            window.HeaderTemplateSelector = new HeaderTemplateSelector();
            window.SelectedGroupName = propertyGroup;
            // Transactions are off, and after the dialog closes there is no commit loop like the
            // one in the layout dialog. Values assigned by the handlers below are therefore not
            // gated on the dialog result by this method.
            window.SupportsTransactions = false;
            window.CopyPasteVisible = false;

            // Each binding maps a routed command raised from the property templates to a handler
            // that receives the row as e.Parameter. Only the static selector and stream selector
            // bindings have a CanExecute check. The mask selector reuses ExecuteSelectStatic
            // without one.
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectJsVariables, ExecuteEditJsVariables));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectJsVariables, ExecuteEditJsVariables));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectWebAutomationVariables, ExecuteEditWebAutomationTasks));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectPlaylist, ExecuteEditPlaylist));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectGallerySelector, ExecuteSelectGallery));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectStaticSelector, ExecuteSelectStatic, CanExecuteStaticSelector));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectMaskSelector, ExecuteSelectStatic));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectTransition, ExecuteSelectTransition));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectEffect, ExecuteSelectEffect));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectBrush, ExecuteSelectBrush));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectColorUsingEyeDropper, ExecuteSelectColorUsingEyeDropper));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectBrushCollection, ExecuteSelectBrushColection));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectData, ExecuteSelectData));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectDataSingleOrRange, ExecuteSelectDataSingleOrRange));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.EditSceneElement, ExecuteEditSceneElement));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.ShowWebSelector, ExecuteShowWebSelector));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.ShowStreamSelector, ExecuteShowStreamSelector, CanExecuteShowStreamSelector));
            // Both property type commands share one handler, which tells them apart by e.Command.
            window.CommandBindings.Add(new CommandBinding(DesignCommands.ChangePropertyTypeStatic, ExecuteChangePropertyType));
            window.CommandBindings.Add(new CommandBinding(DesignCommands.ChangePropertyTypeDataBound, ExecuteChangePropertyType));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectRangeSelector, ExecuteSelectRange));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectStaticSheetSelector, ExecuteSelectStaticSheet));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectMapSource, ExecuteEditRoutingSource));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.ShowWayfindingFilterEditor, ExecuteShowWayfindingFilterEditor));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.EditChartElements, ExecuteEditChartElement));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectAnchorCell, ExecuteSelectAnchorCell));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectLayout, ExecuteSelectLayout));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectDataFormat, ExecuteDataFormatSelection));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.ShowQRCodeSelector, ExecuteShowQRCodeSelector));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectStaticText, ExecuteSelectStaticText));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.AddNewDataConverter, ExecuteAddNewDataConverter));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.EditDataConverter, ExecuteEditDataConverter));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectFolder, ExecuteSelectFolder));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectProcess, ExecuteSelectProcess));

            // The nullable result is discarded. Closing the window ends the method whatever the
            // user chose.
            ShowDialog(window);
        }

        private void ExecuteAddNewDataConverter(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a PropertyWrapper. Any other parameter makes this a
            // no-op.
            var property = e.Parameter as PropertyWrapper;

            if (property != null)
            {
                // A null or empty string from NewDataConverter means nothing was chosen, and the
                // current value is left untouched.
                string driverAndFilename = NewDataConverter();
                if (!String.IsNullOrEmpty(driverAndFilename))
                {
                    // The returned string is resolved against CurrentConnection. If it resolves to
                    // no pointer, the property value is set to null rather than kept.
                    IDataPointer pointer = CurrentConnection.ResolvePointer(driverAndFilename);
                    IDataReference reference = (pointer == null) ? null : new ValueReference(CurrentConnection, pointer);
                    property.Value = reference;
                }
            }
        }

        private void ExecuteChangePropertyType(object sender, ExecutedRoutedEventArgs e)
        {
            PropertyType propertyType;
            // The command selects the target type. A command other than the two change-type
            // commands yields Undefined, which is still passed to TryChangePropertyType.
            if (e.Command == DesignCommands.ChangePropertyTypeStatic)
            {
                propertyType = PropertyType.Static;
            }
            else if (e.Command == DesignCommands.ChangePropertyTypeDataBound)
            {
                propertyType = PropertyType.DataBound;
            }
            else
            {
                propertyType = PropertyType.Undefined;
            }

            // Look for regular property
            if (e.Parameter is PropertyWrapper)
            {
                var property = (PropertyWrapper)e.Parameter;
                // The change is applied across all of the manager's selected zones. The wrapper's
                // PropertyType is updated only when the manager reports success, so the row never
                // shows a type the zones did not accept.
                if (_Manager.TryChangePropertyType(_Manager.SelectedZones.Cast<DependencyObject>(), property.Property, propertyType))
                {
                    property.PropertyType = propertyType;
                }
            }

            // Look for scene element property
            else if (e.Parameter is SceneElementProperty)
            {
                var property = (SceneElementProperty)e.Parameter;
                // Scene element properties target their own Target collection instead of the
                // selected zones. The result is otherwise handled the same way.
                if (_Manager.TryChangePropertyType(property.Target.Cast<DependencyObject>(), property.Property, propertyType))
                {
                    property.PropertyType = propertyType;
                }
            }
        }

        private void ExecuteDataFormatSelection(object sender, ExecutedRoutedEventArgs e)
        {
            var wrapper = e.Parameter as PropertyWrapper;
            if (wrapper == null)
            {
                return;
            }

            var value = wrapper.Value;
            object newValue;
            // SelectDataFormatDescriptor returns false when the user does not confirm a format,
            // and the wrapper keeps its old value.
            if (SelectDataFormatDescriptor(value, out newValue))
            {
                wrapper.Value = newValue;
            }
        }

        private void ExecuteEditChartElement(object sender, ExecutedRoutedEventArgs e)
        {
            // The chart dialog gets the raw parameter. Afterwards, if that parameter is a wrapper,
            // it is invalidated so the row reflects whatever the chart dialog changed.
            ShowChartEditDialog(e.Parameter);

            var prop = e.Parameter as PropertyWrapper;
            if (prop != null)
            {
                prop.InvalidatePropertyWrapper();
            }
        }

        private void ExecuteEditDataConverter(object sender, ExecutedRoutedEventArgs e)
        {
            var property = e.Parameter as PropertyWrapper;
            if (property != null)
            {
                // The resolution mirrors ExecuteAddNewDataConverter: an empty result changes
                // nothing, and an unresolvable pointer sets the value to null.
                string driverAndFilename = EditDataConverter(true);
                if (!String.IsNullOrEmpty(driverAndFilename))
                {
                    IDataPointer pointer = CurrentConnection.ResolvePointer(driverAndFilename);
                    IDataReference reference = (pointer == null) ? null : new ValueReference(CurrentConnection, pointer);
                    property.Value = reference;
                }
            }
        }

        private void ExecuteEditWebAutomationTasks(object sender, ExecutedRoutedEventArgs e)
        {
            var prop = e.Parameter as PropertyWrapper;
            // currentValue is null when there is no wrapper or its value is not a task collection.
            // The picker then starts from null.
            var currentValue = prop != null ? prop.Value as WebAutomationTaskCollection : null;
            WebAutomationTaskCollection selectedTasks;

            if (prop != null && SelectWebAutomationTasks("Automation Tasks", currentValue, out selectedTasks))
            {
                prop.Value = selectedTasks;
            }
        }

        private void ExecuteEditJsVariables(object sender, ExecutedRoutedEventArgs e)
        {
            var prop = e.Parameter as PropertyWrapper;
            DataPipeAccessVariableTable selectedVariables;

            // The wrapper's current value is passed to the picker only when it is already a
            // DataPipeAccessVariableTable. Otherwise the picker receives null.
            if (prop != null && SelectJsDataPipeAccessVariablesTable(Presentation.Controls.Properties.Resources.JsVariables, prop.Value as DataPipeAccessVariableTable, out selectedVariables))
            {
                prop.Value = selectedVariables;
            }
        }

        private void ExecuteEditPlaylist(object sender, ExecutedRoutedEventArgs e)
        {
            var prop = e.Parameter as PropertyWrapper;
            IMediaSelector newSelector = null;
            // The value is replaced only when SelectPlaylist returns true. A false result leaves
            // the wrapper as it was.
            if (prop != null && SelectPlaylist(prop.Value as IMediaSelector, out newSelector))
            {
                prop.Value = newSelector;
            }
        }

        private void ExecuteEditRoutingSource(object sender, ExecutedRoutedEventArgs e)
        {
            var prop = e.Parameter as PropertyWrapper;
            IMediaSelector newSelector;
            // This follows the same pattern as the playlist handler, using the wayfinding map
            // picker to produce a new media selector.
            if (prop != null && SelectWayfindingMap(prop.Value as IMediaSelector, out newSelector))
            {
                prop.Value = newSelector;
            }
        }

        private void ExecuteEditSceneElement(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.Parameter as SceneElement;
            ShowSceneElementDialog(element);
        }

        /// <summary>
        /// Presents a dialog that allows a user to modify a scene element.
        /// </summary>
        public void ShowSceneElementDialog(SceneElement element)
        {
            // The scene element dialog uses its own window with the same fixed 360 unit width and
            // manual sizing as the zone dialog.
            var window = new PropertyWindow();
            window.Width = 360;
            window.SizeToContent = SizeToContent.Manual;

            // Only color selection and the two change-type commands are bound here, so other
            // selector buttons in these rows have no handler in this window.
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DialogCommands.SelectColor, ExecuteSelectColor));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DesignCommands.ChangePropertyTypeStatic, ExecuteChangePropertyType));
            window.CommandBindings.Add(new CommandBinding(Presentation.Controls.DesignCommands.ChangePropertyTypeDataBound, ExecuteChangePropertyType));

            List<PropertyItem> properties = new List<PropertyItem>();
            // The rows come from the properties registered for the element's runtime type. The
            // transforms property and the zone property are skipped.
            foreach (DependencyProperty property in Daltemex.Presentation.PropertyManager.GetPropertiesForOwner(element.GetType()))
            {
                // exclude some properties
                if (property == SceneElement.TransformsProperty || property == ZoneSceneElement.ZoneProperty)
                    continue;

                var item = new SceneElementProperty(element, property);
                // Each row wraps the element and one property, and gets the manager so that
                // ExecuteChangePropertyType can act on its Target.
                item.Manager = _Manager;
                properties.Add(item);
            }

            // (This is used to synchronize the data context of the datagrid)
            var list = new ListCollectionView(properties);
            window.Properties = list;
            window.CopyPasteVisible = false;
            window.SupportsTransactions = false;
            // The row template is looked up by resource key. The as cast gives null if that
            // resource is missing or is not a DataTemplate.
            window.PropertyTemplate = ResourceHelper.Resources["PropertyWrapperTemplate"] as DataTemplate;
            // As in the layout dialog, rows are committed only when ShowDialog returns true. A
            // cancel discards every pending row value.
            bool? success = ShowDialog(window);
            if (success != null && success.Value)
            {
                foreach (var property in properties)
                {
                    property.Commit();
                }
            }
        }
    }
}
