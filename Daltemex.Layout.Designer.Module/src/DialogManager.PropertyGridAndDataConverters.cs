/*
 * Runs the layout designer's property grid commands and its data converter workflow. Grid edits
 * are passed by category to the base zone or chart enable/disable handlers, which re-evaluate
 * dependent properties. The selection commands open a transition, data range, image, effect or
 * palette dialog. The transition, range and image commands write the chosen value to every
 * selected zone inside one BeginUpdate/EndUpdate batch. Converter editing starts from
 * EditDataConverter or NewDataConverter, both of which call ManageConverterDialog. That method
 * alternates EditConverterFile and SaveAsDataConverter until the user cancels, finishes or saves.
 * SaveDataConverter then writes the serialized XML either to a backbone folder or to a local file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ComponentArt.Win.DataVisualization;
using DevComponents.WPF.Controls;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;
using Daltemex.Presentation.Design.Dialogs;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;
using Converter = Daltemex.Presentation.Data.Converters.LookUpConverter;
using Window = System.Windows.Window;

namespace Daltemex.Presentation.Design
{
    internal sealed partial class DialogManager : Presentation.Controls.DialogManager, ILayoutDialogManager
    {
        /// <summary>
        /// Creates the command once and keeps it in the field, so later calls reuse the same
        /// instance. Its execute action passes the grid's parameter straight to
        /// EnsureEnableDiasable, and it can always execute.
        /// </summary>
        private void EnsurePropertyGridItemsQueryConfigCommand()
        {
            if (_PropertyGridItemsQueryConfigCommand == null)
            {
                _PropertyGridItemsQueryConfigCommand = new DelegateCommand<object>(
                    s =>
                    {
                        EnsureEnableDiasable(s);
                    },
                    s =>
                    {
                        return true;
                    }
                    );
            }
        }

        /// <summary>
        /// Finds the descriptor whose name matches exactly under the invariant culture. It then
        /// builds the same four-item tuple the grid command receives, with a null sender, so both
        /// paths share one evaluation routine. If no descriptor has that name, nothing is
        /// evaluated.
        /// </summary>
        private void EnsureEnableDisableDataBoundProp(string propertyName, object value)
        {
            var propertyEditDescriptor = _PropertyGridViewModel.PropertyEditorDescriptors.FirstOrDefault(s => string.Compare(propertyName, s.Name, StringComparison.InvariantCulture) == 0);
            if (propertyEditDescriptor != null)
            {
                EnsureEnableDiasable(new Tuple<IPropertyEditDescriptor, object, IPropertyEditDescriptor[], object>(propertyEditDescriptor, value, _PropertyGridViewModel.PropertyEditorDescriptors, null));
            }
        }

        /// <summary>
        /// The context must be the four-item tuple of changed descriptor, new value, all
        /// descriptors and sender. Any other object, a null descriptor or a null value is ignored,
        /// so clearing a property to null triggers no re-evaluation.
        /// </summary>
        private void EnsureEnableDiasable(object context)
        {
            var args = context as Tuple<IPropertyEditDescriptor, object, IPropertyEditDescriptor[], object>;
            if (args != null
                && args.Item1 != null && args.Item2 != null)
            {
                var changedProperty = args.Item1;
                var value = args.Item2;
                var allPropDescriptors = args.Item3;
                var sender = args.Item4;

                // The category decides which handler re-evaluates the other descriptors. The two
                // category sets do not overlap, so at most one handler runs for a given change.
                if (changedProperty.CategoryName == "Reflection")
                {
                    BaseZonePropertiesEnableDisableHandler.EvaluatePropertyChanged(changedProperty, value, allPropDescriptors, sender);
                }

                if (changedProperty.CategoryName == "ChartAppearance" || changedProperty.CategoryName == "ChartAxis" ||
                            changedProperty.CategoryName == "ChartAxisXPrimary" || changedProperty.CategoryName == "ChartAxisYPrimary" ||
                            changedProperty.CategoryName == "ChartConstantLine" || changedProperty.CategoryName == "ChartDataPoints")
                {
                    ChartPropertiesEnableDisableHandler.EvaluatePropertyChanged(changedProperty, value, allPropDescriptors, sender);
                }
            }
        }

        /// <summary>
        /// Opens the transition picker for the grid row and applies the result to all selected
        /// zones.
        /// </summary>
        private void ExecuteSelectTransitionNew(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = _Manager;

            var property = e.Parameter as PropertyGridProperty;
            if (property == null)
            {
                return;
            }

            DependencyProperty transitionProperty = null;
            if (property != null)
            {
                // Row names are matched without regard to case. A row named neither TransitionIn
                // nor TransitionOut leaves transitionProperty null, and that null is still passed
                // to SetProperty.
                if (String.Compare(property.Name, "TransitionIn", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    transitionProperty = BaseZone.TransitionInProperty;
                }
                else if (String.Compare(property.Name, "TransitionOut", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    transitionProperty = BaseZone.TransitionOutProperty;
                }
            }
            Transitions.Transition currentValue = null;
            if (property != null)
            {
                currentValue = property.Value as Transitions.Transition;
            }
            Transitions.Transition transition;
            Transitions.Transition clone = null;
            // The current transition is round-tripped through the zone serializer so the dialog
            // edits a detached copy. If the user cancels, the live transition on the zones is
            // untouched. If deserialization does not yield a Transition, the dialog opens with
            // null.
            if (currentValue != null && manager != null)
            {
                var xml = ZoneSerializer.Serialize(currentValue);
                clone = ZoneSerializer.Deserialize(xml, manager) as Transitions.Transition;
                currentValue = clone;
            }

            if (SelectTransition(currentValue, out transition))
            {
                // multiple selection is in effect
                var updateStarted = (manager.IsUpdating == false);
                // A batch is opened only when none is already running, so this method never ends
                // an outer batch that its caller started.
                if (updateStarted)
                {
                    manager.BeginUpdate();
                }

                foreach (var item in manager.SelectedZones)
                {
                    // Each zone receives its own Clone of the chosen transition rather than one
                    // shared instance. A null choice clears the property on every zone.
                    _Manager.SetProperty(item, transitionProperty, transition == null ? null : transition.Clone());
                }

                if (updateStarted)
                {
                    manager.EndUpdate();
                }

            }
        }

        /// <summary>
        /// Opens the data selector for a chart's data range and assigns the chosen reference to all
        /// selected zones.
        /// </summary>
        private void ExecuteSelectRangeNew(object sender, ExecutedRoutedEventArgs e)
        {
            var property = e.Parameter as PropertyGridProperty;
            if (property == null)
            {
                return;
            }
            var currentRange = property.Value as IDataReference;
            IDataReference selectedReference = null;
            var manager = _Manager;

            // The predicate is true only for a reference that has a data source, points at a data
            // sheet range and resolves to a BackboneDataSheetRange with more than one column. For
            // example, a three-column range passes and a single-column range does not.
            Predicate<IDataReference> isMultiColumnRange = reference => reference != null
                                                                        && reference.DataSource != null
                                                                        && reference.Pointer.Type == PointerType.DataSheetRange
                                                                        && reference.GetDataItem() is BackboneDataSheetRange
                                                                        && (reference.GetDataItem() as BackboneDataSheetRange).Columns > 1;

            if (SelectData(currentRange, isMultiColumnRange, out selectedReference, true))
            {
                // multiple selection is in effect
                var updateStarted = (manager.IsUpdating == false);
                if (updateStarted)
                {
                    manager.BeginUpdate();
                }

                foreach (var item in manager.SelectedZones)
                {
                    // Unlike the transition command, the same selected reference instance is
                    // assigned to every zone, without cloning.
                    _Manager.SetProperty(item, ChartZone.DataRangeProperty, selectedReference);
                }

                if (updateStarted)
                {
                    manager.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Opens the image selector starting from the row's current media and writes the chosen
        /// selector to each selected zone's OpacityBrush property.
        /// </summary>
        private void ExecuteSelectStaticNew(object sender, ExecutedRoutedEventArgs e)
        {
            var property = e.Parameter as PropertyGridProperty;
            if (property == null)
            {
                return;
            }
            IMediaSelector media;
            var currentStatic = property.Value as IMediaSelector;
            var manager = _Manager;

            // The batch pattern matches the other selection commands: an update is begun only if
            // the manager was idle, and it is ended after the loop.
            if (SelectImage(currentStatic, out media))
            {
                // multiple selection is in effect
                var updateStarted = (manager.IsUpdating == false);
                if (updateStarted)
                {
                    manager.BeginUpdate();
                }

                foreach (var item in manager.SelectedZones)
                {
                    _Manager.SetProperty(item, PanelZone.OpacityBrushProperty, media);
                }

                if (updateStarted)
                {
                    manager.EndUpdate();
                }

            }
        }

        /// <summary>
        /// The effect dialog receives all selected zones and the manager and applies the changes
        /// itself. This method therefore never calls SetProperty and ignores the dialog result.
        /// </summary>
        private void ExecuteSelectEffectNew(object sender, ExecutedRoutedEventArgs e)
        {
            var property = e.Parameter as PropertyGridProperty;
            if (property == null)
            {
                return;
            }
            var currentEffect = property.Value as ZoneEffect;

            var dlg = new EffectListDialog();
            var model = new EffectListModel(currentEffect, WindowStack);
            model.Items = SelectedZones; //effects are (multi select) aware, could be more than one item
            model.Manager = _Manager;
            dlg.Model = model;
            ShowDialog(dlg);
        }

        /// <summary>
        /// Accepts either a PaletteItem or a grid row whose string value CustomPaletteBuilder
        /// parses into a palette. Each palette color is wrapped in a SolidColorBrush for the
        /// editor.
        /// </summary>
        private void ExecuteSelectBrushColectionForPalette(object sender, ExecutedRoutedEventArgs e)
        {
            IList<SolidColorBrush> colorList;
            var paletteItem = e.Parameter as PaletteItem;
            PropertyGridProperty property = null;
            if (paletteItem == null)
            {
                property = e.Parameter as PropertyGridProperty;
                if (property != null)
                {
                    var builder = new CustomPaletteBuilder(property.Value as string);
                    var palette = builder.GetComponentArtPalette();
                    paletteItem = new PaletteItem(palette);
                }
            }
            if (paletteItem != null)
            {
                var collection = new List<SolidColorBrush>();
                foreach (var item in paletteItem.ChartingPalette)
                {
                    collection.Add(new SolidColorBrush(item));
                }
                // The boolean result is not checked. On cancel, colorList comes back null and the
                // palette's colors stay as they were.
                SelectBrushColectionForPalette(collection, out colorList);
                if (colorList != null)
                {
                    paletteItem.ReplaceColors(colorList);
                }
                // For a grid row, the palette name is written back whether or not the dialog was
                // accepted.
                if (property != null)
                {
                    property.Value = paletteItem.Name;
                }
            }
        }

        /// <summary>
        /// Binds a palette editor to a view model that converts between color lists and palette
        /// strings through CustomPaletteBuilder, seeded with the saved custom colors and the
        /// current brushes.
        /// </summary>
        private bool SelectBrushColectionForPalette(IList<SolidColorBrush> currentBrushCollection, out IList<SolidColorBrush> newBrushCollection)
        {
            var dlg = new PaletteEditorDialog();
            dlg.Title = Properties.Resources.PaletteEditorDialogCaption;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool dialogResult = false;

            Func<IList<Color>, string> buildStringFromColorList = clist => CustomPaletteBuilder.BuildStringFromColorList(clist);
            Func<string, IList<Color>> buildColorListFromString = s => CustomPaletteBuilder.BuildColorListFromString(s);

            var m = new PaletteEditorDialogViewModel(dlg, buildStringFromColorList, buildColorListFromString);
            m.SavedColors = Colors;
            m.ColorList = currentBrushCollection;

            dlg.AttachToModel(m);

            var result = ShowDialog(dlg);

            // Only an explicit true result counts as acceptance; a false or null result is treated
            // as a cancel.
            if (result.HasValue && result.Value)
            {
                // m.ColorList returns ReadOnlyCollection.
                // Breaking coupling between Model and View by mutating the Model data (calling .ToArray())
                newBrushCollection = m.ColorList.ToArray();
                dialogResult = true;
            }
            else
            {
                newBrushCollection = null;
                dialogResult = false;
            }

            // The view is detached only after the edited list has been copied out, and the model
            // is closed last.
            dlg.DetachFromModel();

            m.Close(); // to save custom colors
            return dialogResult;
        }

        /// <summary>
        /// newPalette starts equal to the existing value, so on a false return the caller keeps the
        /// original. A null or empty existing palette opens no dialog and returns false.
        /// </summary>
        private bool SelectPaletteEditorForChartLegendZone(string existingPalette, out string newPalette)
        {
            var existingPaletteXmlString = existingPalette;

            newPalette = existingPalette;

            PaletteItem originalPalette = null;
            if (!string.IsNullOrEmpty(existingPaletteXmlString))
            {
                var builder = new CustomPaletteBuilder(existingPaletteXmlString);
                var originalComponentArtPalette = builder.GetComponentArtPalette();
                originalPalette = new PaletteItem(originalComponentArtPalette);
            }
            IList<SolidColorBrush> colorList = null;
            if (originalPalette != null)
            {
                var collection = new List<SolidColorBrush>();
                foreach (var item in originalPalette.ChartingPalette)
                {
                    collection.Add(new SolidColorBrush(item));
                }

                if (SelectBrushColectionForPalette(collection, out colorList))
                {
                    // Because Palette.DataPoint.ChangeAlphaChannel complains on immutable brushes(the getcoloris property returns new brush)
                    // we replace colors of existing pallete, rather than create a new one
                    if (colorList != null)
                    {
                        originalPalette.ReplaceColors(colorList);
                    }

                    // The palette name is returned, not its color string; ReplaceColors above has
                    // already updated the existing palette in place.
                    newPalette = originalPalette.Name;

                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Acts only when the control's previous color was exactly transparent white and the new
        /// color is also fully transparent. In that case it keeps the RGB values and forces alpha
        /// to 255. For example, an old value of #00FFFFFF and a new value of #00FF0000 become
        /// #FFFF0000. A color that already has non-zero alpha is left alone.
        /// </summary>
        private void EnsureInitialAlphaChannelCorrection(Object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // default alpha of each ColorControl instance is 0, hence brush do not appear until we adjust the alpha
            // if all colors passed from the string value have the alpha too,we do not have this convern
            if (e.OldValue == Color.FromArgb(0, 255, 255, 255))
            {
                var newValue = e.NewValue;
                if (newValue.A == 0)
                {
                    var color = Color.FromArgb(255, newValue.R, newValue.G, newValue.B);
                    var colorControl = e.OriginalSource as ColorControl;
                    if (colorControl != null)
                    {
                        colorControl.Color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a converter from the backbone server or the file system, then runs
        /// the edit loop on it. The loop starts when the dialog reports a found item or returns
        /// true. Otherwise string.Empty is returned.
        /// </summary>
        public String EditDataConverter(bool isReadOnly)
        {
            var fileOpenDialog = new FileOpenSaveDialog("ResourcesPath",
                                      Properties.Resources.LoadDataConverter,
                                      Localized.GetCommonString(Localized.MoxieCommon.Open),
                                      true,
                                      true,
                                      _Manager.LocalBackboneServer,
                                      FileOpenSaveDialog.FileViews.BackboneAndFileSystem);
            fileOpenDialog.ModuleReference = LayoutDesignerModule.RunningModuleReference;

            fileOpenDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ConversionDataObject);
            fileOpenDialog.DefaultExtension = _DataConverterExtension;
            fileOpenDialog.AddFileFilter(_DataConverterFilter);
            fileOpenDialog.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + "  (*.*)|*.*");
            var result = fileOpenDialog.ShowDialog();
            if (fileOpenDialog.UserFoundItem || (result.HasValue && result.Value))
            {
                return ManageConverterDialog(fileOpenDialog.SelectedItemFullName, isReadOnly);
            }
            return string.Empty;
        }

        /// <summary>
        /// Passing an empty filename makes the edit loop start from a freshly created Converter
        /// rather than loading a file.
        /// </summary>
        public String NewDataConverter()
        {
            return ManageConverterDialog(string.Empty, false);

        }

        /// <summary>
        /// A folder qualifies only if it allows new items and the connection can append-publish to
        /// it. Its access attributes must then contain every ReadWrite bit. When the attributes
        /// metadata is missing or of another data type, full access is assumed.
        /// </summary>
        private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
        {
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) && backboneConnection.CanAppendPublish(selectedFolder))
            {
                AccessAttributes accessAttributes;
                MetaDataField systemMetaAttribute;
                if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out systemMetaAttribute) &&
                    systemMetaAttribute.DataType == BackboneDataType.AccessAttributesDataType)
                {
                    // access attributes were found in the collections
                    accessAttributes = (AccessAttributes)systemMetaAttribute.Value;
                }
                else
                {
                    // application trying to get access attributes or we doing a new data item, use FULL ACCESS
                    accessAttributes = AccessAttributes.AllAccess;
                }

                // The whole ReadWrite mask must be present; having only part of it returns false.
                var hasReadWriteAccess = (accessAttributes & AccessAttributes.ReadWrite) == AccessAttributes.ReadWrite;
                return hasReadWriteAccess;
            }

            return false;
        }

        /// <summary>
        /// Opens the editor for one of three sources: an empty filename means an in-memory
        /// converter, a backbone locator means a server item, and anything else means a local file.
        /// When initializeConverter is true, the converter is rebuilt from that source; otherwise
        /// the instance passed in is edited again.
        /// </summary>
        private DialogModalResult EditConverterFile(string filename, ref IValueConverter converter, bool initializeConverter, bool isReadOlnly)
        {
            // Read-only mode is ignored here; an in-memory converter always opens in the editable
            // dialog.
            if (string.IsNullOrEmpty(filename))
            {
                if (initializeConverter)
                {
                    // no file selected, start a new converter Dialog
                    converter = new Converter();
                }
                var dataBrowserDialog = new Presentation.Controls.DialogManager(_Manager.LocalBackboneServer, MainWindow, LayoutDesignerModule.RunningModuleReference);

                if (converter != null)
                {
                    //not read only
                    return ShowConverterDialog(ref converter, filename);
                }
            }
            else if (LocatorTokenizer.IsLocator(filename))
            {
                // create dialog based on Backbone file selected
                var pointer = CurrentConnection.ResolvePointer(filename);
                // A locator that does not resolve to a pointer returns Cancel, which ends the
                // caller's loop.
                if (pointer != null)
                {
                    if (initializeConverter)
                    {
                        // Server files are wrapped as an ExternalFileConverter that references the
                        // item, and the isReadOlnly flag chooses which dialog opens.
                        IDataReference reference = new ValueReference(CurrentConnection, pointer);
                        converter = new ExternalFileConverter();
                        ((ExternalFileConverter)converter).ExternalFile = (ValueReference)reference;
                    }

                    var dataBrowserDialog = new Presentation.Controls.DialogManager(_Manager.LocalBackboneServer, MainWindow, LayoutDesignerModule.RunningModuleReference);

                    if (converter != null)
                    {
                        if (!isReadOlnly)
                        {
                            return ShowConverterDialog(ref converter, filename);
                        }
                        return ShowReadOnlyConverterDialog(ref converter, filename);
                    }
                }
            }
            else
            {
                // create Dialog based on FileSystem file selected
                if (initializeConverter)
                {
                    // Local files are also wrapped as an ExternalFileConverter, pointing at the
                    // file's pointer in the local file system source. Read-only mode does not
                    // apply in this branch either.
                    var fileData = FileSystemDataSource.Local.GetFile(filename);
                    ValueReference fileReference = new ValueReference(FileSystemDataSource.Local, fileData.Pointer);

                    converter = new ExternalFileConverter();
                    ((ExternalFileConverter)converter).ExternalFile = fileReference;
                }
                var dataBrowserDialog = new Presentation.Controls.DialogManager(_Manager.LocalBackboneServer, MainWindow, LayoutDesignerModule.RunningModuleReference);

                if (converter != null)
                {
                    return ShowConverterDialog(ref converter, filename);
                }
            }
            // Cancel is also returned whenever no converter instance is available.
            return DialogModalResult.Cancel;
        }

        /// <summary>
        /// Repeats edit and save until a result sets dialogResult to Cancel. It returns the last
        /// saved location, or the server path of an external converter on Done.
        /// </summary>
        private String ManageConverterDialog(string converterFilename, bool isReadOnly)
        {
            DialogModalResult dialogResult = DialogModalResult.Save;

            Converter converterDialogResultFile = new Converter();
            IValueConverter converter = converterDialogResultFile;
            // emptyFilename decides whether the next pass reloads: the converter is rebuilt unless
            // converterFilename equals it. The "Initialize" sentinel makes the first pass always
            // load. For a new converter, the first pass compares "" with "Initialize", they differ
            // and a Converter is created. On the second pass "" equals "" and the edited instance
            // is kept.
            var emptyFilename = "Initialize";
            var savedLocation = string.Empty;
            try
            {
                while (dialogResult != DialogModalResult.Cancel)
                {
                    dialogResult = EditConverterFile(converterFilename, ref converter, !(string.Compare(converterFilename, emptyFilename, StringComparison.OrdinalIgnoreCase) == 0), isReadOnly);

                    emptyFilename = string.Empty;

                    switch (dialogResult)
                    {
                        // MessageBox Save
                        case DialogModalResult.Save:
                            // A successful save ends the loop. If the save dialog is cancelled,
                            // the out value equals the current filename, so the next pass keeps
                            // the edited converter instead of reloading it.
                            if (SaveAsDataConverter(converter, converterFilename, out emptyFilename, false))
                            {
                                dialogResult = DialogModalResult.Cancel;
                            }
                            savedLocation = emptyFilename;
                            break;
                        // MessageBox SaveAs:
                        case DialogModalResult.SaveAs:
                            // After a successful Save As, the working filename moves to the new
                            // location. emptyFilename is then cleared, so the next pass reloads
                            // the converter from the file just written.
                            if (SaveAsDataConverter(converter, converterFilename, out emptyFilename, true))
                            {
                                converterFilename = emptyFilename;
                                savedLocation = emptyFilename;
                                emptyFilename = string.Empty;
                            }
                            break;
                        case DialogModalResult.Done:
                            dialogResult = DialogModalResult.Cancel;
                            // For an in-memory converter, Done returns whatever savedLocation
                            // holds, which is empty if it was never saved.
                            var DCR = converter as ExternalFileConverter;
                            if (DCR != null)
                            {
                                return savedLocation = DCR.ExternalFile.Pointer.FullPath;
                            }
                            break;
                    }
                }
            }

            catch (System.Exception)
            {
                // Any exception during editing or saving ends the loop with this message.
                // Execution then continues to return the last location recorded.
                ShowMessageBox(
                    Presentation.Controls.Properties.Resources.UnableToReadConverterFile,
                    Presentation.Controls.Properties.Resources.InvalidConverter,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation,
                    MessageBoxResult.OK);
            }


            return savedLocation;
        }

        /// <summary>
        /// The data server counts as connected only when it is connected and its SQL flag is true;
        /// a null flag counts as false. Without a connection the user is told, the destination
        /// dialog is always shown, and it gets no server to browse.
        /// </summary>
        private bool SaveAsDataConverter(IValueConverter converter, string converterLocation, out string newLocation, bool saveAs)
        {
            bool isDataServerSqlConnected = _Manager.LocalBackboneServer.IsDataServerSqlConnected != null
                                         && _Manager.LocalBackboneServer.IsDataServerSqlConnected.Value;
            bool isDataServerConnected = !_Manager.LocalBackboneServer.IsDataServerConnected
                ? false
                : isDataServerSqlConnected;
            if (!isDataServerConnected)
            {
                FileOpenSaveDialog.CanNotSaveToDataServer(isDataServerSqlConnected);
            }

            // if .Saveas is called or LocationSource is empty, ask for a destination
            if (saveAs || string.IsNullOrEmpty(converterLocation) || !isDataServerConnected)
            {
                var saveAsDialog = new FileOpenSaveDialog("ResourcesPath",
                                                          Presentation.Controls.Properties.Resources.SaveConverter,
                                                          Localized.GetCommonString(Localized.MoxieCommon.Save),
                                                          true,
                                                          false,
                                                          isDataServerConnected ? _Manager.LocalBackboneServer : null,
                                                          FileOpenSaveDialog.FileViews.BackboneAndFileSystem);
                saveAsDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ConversionDataObject);
                saveAsDialog.DefaultExtension = _DataConverterExtension;
                saveAsDialog.AddFileFilter(_DataConverterFilter);
                saveAsDialog.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + "  (*.*)|*.*");
                // Suggests a name from the current location: the text after the last "|" when the
                // location contains "||", otherwise the text after the last directory separator.
                // The converter extension is then removed. For example, a local path ending in
                // \Rates.<extension> suggests Rates.
                if (!string.IsNullOrEmpty(converterLocation))
                {
                    var filename = converterLocation;

                    if (filename.Contains("||"))
                    {
                        filename = converterLocation.Substring(converterLocation.LastIndexOf("|") + 1);
                    }
                    else
                    {
                        filename = converterLocation.Substring(converterLocation.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    }

                    if (filename.EndsWith(_DataConverterExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        filename = filename.Substring(0, filename.IndexOf('.' + _DataConverterExtension, StringComparison.OrdinalIgnoreCase));
                    }

                    saveAsDialog.InitialDirectorySelectedItemName = filename;
                }
                else
                {
                    saveAsDialog.InitialDirectorySelectedItemName = "Converter 1";
                }
                // Cancelling returns false and leaves newLocation as the location that was passed
                // in.
                var result = saveAsDialog.ShowDialog();
                // if the dialog was accepted use the selected location
                if (result.HasValue && result.Value)
                {
                    converterLocation = saveAsDialog.SelectedItemFullName;
                }
                else
                {
                    newLocation = converterLocation;
                    return false;
                }
            }
            // True is returned whenever no dialog was needed or it was accepted. Writing happens
            // only when a non-empty location exists.
            if (!string.IsNullOrEmpty(converterLocation))
            {
                SaveDataConverter(converter, converterLocation);
            }
            // set the new location as the DataSource pointer

            newLocation = converterLocation;

            return true;
        }

        /// <summary>
        /// Writes the serialized converter to a server folder or a local file; nothing happens
        /// unless the converter, the location, the manager and its server are all present.
        /// </summary>
        void SaveDataConverter(IValueConverter converter, string location)
        {
            if (converter != null && location != null && _Manager != null && _Manager.LocalBackboneServer != null)
            {
                // serialize the converter
                string XmlData = ZoneSerializer.SerializeDataConverter(converter as Converter, _Manager.LocalBackboneServer);
                if (string.IsNullOrEmpty(location))
                {
                    return;
                }
                var filename = location;
                // save the converter to the backbone server
                if (LocatorTokenizer.IsLocator(location))
                {
                    var connection = CurrentConnection;
                    var tokens = LocatorTokenizer.Parse(location);
                    var pointer = connection.ResolveTokens(
                                                        tokens,
                                                        tokens.Count - 1
                                                        );

                    var objectFolder = connection.GetFolder(pointer);
                    var stringPointer = objectFolder + "|";
                    filename = location.Substring(location.LastIndexOf("|") + 1);

                    location = stringPointer + filename;
                    var resolvedPointer = connection.ResolvePointer(location);

                    if (connection == null && objectFolder == null)
                    {
                        return;
                    }

                    // Saving into the connection root, or into a folder without write access,
                    // shows an access-denied message and writes nothing.
                    if ((objectFolder == connection.Root) || !CheckFolderAccess(connection, objectFolder))
                    {
                        ShowMessageBox(
                            Presentation.Controls.Properties.Resources.UnableToSaveFileToFolder,
                            Presentation.Controls.Properties.Resources.AccessDenied,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation,
                            MessageBoxResult.OK);
                        return;
                    }

                    // When the target does not resolve to a valid pointer, a new data item is
                    // created with the converter data type and extension metadata. It is
                    // append-published, the folder is published, and the new path is resolved.
                    if (resolvedPointer == null ||
                        !resolvedPointer.IsValid)
                    {
                        // create a data item
                        var backboneDataItem = new BackboneDataItem(filename, XmlData, BackboneDataType.DataConverterDataType);
                        backboneDataItem.DataType = BackboneDataType.DataConverterDataType;
                        backboneDataItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", _DataConverterExtension));
                        connection.AppendPublishItem(objectFolder, backboneDataItem);
                        connection.PublishFolder(objectFolder);
                        // needed to resolve new item
                        connection.ResolvePointer(stringPointer + filename);

                        return;
                    }
                    // For an existing item, the data type and extension metadata are reset before
                    // the XML value is replaced.
                    var existingItem = connection[resolvedPointer] as BackboneDataItem;
                    // backbone server stamps dataType different than converter instance, and always save it
                    existingItem.DataType = BackboneDataType.DataConverterDataType;
                    if (existingItem.SystemMetadata.ContainsKey("Extension"))
                    {
                        existingItem.SystemMetadata["Extension"].Value = _DataConverterExtension;
                    }
                    else
                    {
                        existingItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", _DataConverterExtension));
                    }
                    connection[resolvedPointer].Value = XmlData;
                }
                else
                {
                    // Paths that are not locators are saved as local files; a failed write shows
                    // the same access-denied message used for server folders.
                    var success = SaveDataConverterToLocalFileSystem(filename, XmlData);
                    if (!success)
                    {
                        ShowMessageBox(
                            Presentation.Controls.Properties.Resources.UnableToSaveFileToFolder,
                            Presentation.Controls.Properties.Resources.AccessDenied,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation,
                            MessageBoxResult.OK);
                    }
                }
            }
        }

        /// <summary>
        /// The ".convert" extension is appended unless the name already ends with it in any case.
        /// Any existing file is deleted and then rewritten. Any exception, such as a missing folder
        /// or denied access, returns false instead of being thrown.
        /// </summary>
        private bool SaveDataConverterToLocalFileSystem(string filename, string XmlData)
        {
            try
            {
                if (!filename.EndsWith(".Convert", StringComparison.OrdinalIgnoreCase))
                {
                    filename = filename + ".convert";
                }

                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                using (StreamWriter outfile = File.CreateText(filename))
                {
                    outfile.Write(XmlData);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
