/*
 * Reacts to newly created zones by opening the dialog that fits each zone kind and storing the
 * chosen value through SetProperty. It also builds and caches the service container handed to
 * zones, and moves zones through the clipboard as an XML document whose Zone elements carry the
 * position and the serialized zone. It dims zones for a thumbnail snapshot and later restores
 * them, and sets or clears zone properties after checking bindings, lock state and name conflicts.
 * The selection in _selectedZones, CurrentDesign and _designerSettings are shared by these paths.
 */
namespace Daltemex.Presentation.Design
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Xml.Linq;
	using Daltemex.Controls.Dialogs;
	using Daltemex.Data;
	using Daltemex.Presentation.Controls;
	using Daltemex.Presentation.Data;
	using Daltemex.Presentation.Markup;
	using Daltemex.Presentation.Streaming;
	using Daltemex.Presentation.Transitions;
	using Daltemex.Presentation.Wayfinding.Data;
	using Daltemex.Presentation.Zones;
	using Daltemex.StaticWebServer;

	/// <summary>
	/// Manages an instance of <see cref="Designer"/>.
	/// </summary>
	internal sealed partial class LayoutDesigner : IEffectManager,
												   IRibbonZoneManager,
												   IDesignSurfaceZoneManager,
												   IServiceProvider,
												   IDesignerManager,
												   ITableEditorManager,
												   ITimelineManager,
												   ILayoutDesigner,
												   IZoneActionManager,
												   IActionManager,
												   IZoneArrangeManager,
												   IZoneEditorManager,
												   IZoneManager,
												   IZonePropertyManager,
												   IPropertyManager
	{
		/// <summary>
		/// Asks for the legend's data range. The predicate accepts only backbone data sheet ranges
		/// that are a single row or a single column, so a 1×5 or a 5×1 range passes and a 2×3 range
		/// is rejected. A null reference never passes.
		/// </summary>
		private void NewChartLegendZoneCreated(ChartLegendZone legendZone)
		{
			IDataReference dataRef;
			Predicate<IDataReference> predicate = p => (p != null &&
														p.Pointer.Type == PointerType.BackboneDataSheetRange &&
														p.GetDataItem() is BackboneDataSheetRange &&
														((p.GetDataItem() as BackboneDataSheetRange).Rows == 1 ||
														 (p.GetDataItem() as BackboneDataSheetRange).Columns == 1));

            // Nothing changes when the dialog is cancelled; on confirm the value goes through
            // SetProperty, so the change gets an undo action.
            if (((IDialogManager)Dialogs).SelectData(legendZone.DataRange,
														predicate,
														out dataRef,
														true))
            {
				SetProperty(legendZone, ChartLegendZone.DataRangeProperty, dataRef);
			}
		}

		private void NewPlaylistZoneCreated(PlaylistZone playlistZone)
		{
			IMediaSelector mediaSelector;
			// The dialog opens with no current playlist, and the zone is updated only when the
			// user confirms.
			if (Dialogs.SelectPlaylist(null, out mediaSelector))
			{
				SetProperty(playlistZone, PlaylistZone.PlaylistProperty, mediaSelector);
			}
		}

		/// <summary>
		/// Handles three cases. A RangeSelector or StaticMediaSelector source opens its own dialog,
		/// and on confirm the new source is stored and the method returns without building any
		/// grid. Cancelling either dialog sets hasCellRange, which gives a 1×1 grid and no inline
		/// editing. Any other source gets a grid sized by TableColumns and TableRows.
		/// </summary>
		private void NewTableZoneCreated(TableZone tableZone)
		{
			var source = tableZone.Source;

			// Create a default table zone.
			bool hasCellRange = false;
			int columns;
			int rows;

			var dataRangeSelector = source as RangeSelector;
			var dataRangeStaticSelector = source as StaticMediaSelector;
			if (dataRangeSelector != null)
			{
				RangeSelector newDataRangeSelector;
				if (Dialogs.SelectRangeSelector(dataRangeSelector, out newDataRangeSelector))
				{
					SetProperty(tableZone, TableZone.SourceProperty, newDataRangeSelector);
					ReselectZone(tableZone);
					return;
				}
				else
				{
					hasCellRange = true;
				}
			}
			else if (dataRangeStaticSelector != null)
			{
				StaticMediaSelector newDataRangeStaticSelector;
				if (Dialogs.SelectTableStaticSelector(dataRangeStaticSelector, out newDataRangeStaticSelector))
				{
					SetProperty(tableZone, TableZone.SourceProperty, newDataRangeStaticSelector);
					ReselectZone(tableZone);
					return;
				}
				else
				{
					hasCellRange = true;
				}
			}

			// For example, with TableColumns 3 and TableRows 2 this builds three columns and two
			// rows, then six cells filled row by row. After a cancelled source dialog both counts
			// are 1. An unset count gives zero, so its loop adds nothing.
			columns = hasCellRange ? 1 : TableColumns.GetValueOrDefault();
			rows = hasCellRange ? 1 : TableRows.GetValueOrDefault();

			for (var i = 0; i < columns; i++)
			{
				// Star sizes are relative, so 1/columns for every column gives equal widths: each
				// of three columns gets 0.333 of the space.
				tableZone.ColumnCollection.Add(new ColumnDefinition() { Width = new GridLength(1d / columns, GridUnitType.Star) });
			}

			for (var i = 0; i < rows; i++)
			{
				tableZone.RowCollection.Add(new RowDefinition() { Height = new GridLength(1d / rows, GridUnitType.Star) });
				for (var j = 0; j < columns; j++)
				{
					// Each cell gets its row and column index, the table's default font family and
					// a 32 point size.
					tableZone.Cells.Add(new TableCell
					{
						Row = i,
						Column = j,
						FontFamily = TableZone.DefaultFontFamily,
						FontSize = 32d
					});
				}
			}

			// Do not start editing zone in case of bind to media selector
			if (!hasCellRange)
			{
				BeginEditingZone(tableZone);
			}

			// Runs on every path that builds the grid, after the optional start of inline editing.
			ReselectZone(tableZone);
		}

		/// <summary>
		/// Acts only when the selection is exactly this one zone. It clears the selection and adds
		/// the zone again, so the selection is set once more after the zone's source or grid has
		/// changed. Any other selection is left as it is.
		/// </summary>
		private void ReselectZone(BaseZone zone)
		{
			// Copied to an array before Clear so that the check does not read a collection being
			// emptied.
			var selectedZones = _selectedZones.ToArray<BaseZone>();

			// Check if only the zone is selected.
			if (selectedZones.Length == 1 && selectedZones[0] == zone)
			{
				_selectedZones.Clear();
				_selectedZones.Add(zone);
			}
		}

		/// <summary>
		/// Selects only the direct children of the root container, not zones nested inside
		/// containers. Does nothing when the design, its root or the root's children are missing.
		/// </summary>
		private void SelectAllZones()
		{
			if (CurrentDesign != null && CurrentDesign.RootContainer != null && CurrentDesign.RootContainer.Children != null)
			{
				var zoneList = CurrentDesign.RootContainer.Children.ToArray();

				_selectedZones.Clear();
				_selectedZones.AddRange(zoneList);
			}
		}

		/// <summary>
		/// If Source already carries a binding extension, the user picks a new binding; confirming
		/// stores it, and cancelling clears the extension entirely. Otherwise a CellSelector source
		/// is edited in its dialog, and any other text zone goes straight into inline editing.
		/// </summary>
		private void NewTextZoneCreated(TextZone textZone)
		{
			var binding = PropertyExtensionManager.GetBinding(textZone, TextZone.SourceProperty);

			if (binding != null)
			{
				if (((IDialogManager)Dialogs).SelectDataBinding(null, TextZone.SourceProperty, out binding, true))
				{
					SetBinding(textZone, TextZone.SourceProperty, binding);
				}
				else
				{
					PropertyExtensionManager.ClearExtension(textZone, TextZone.SourceProperty);
				}
			}
			else
			{
				var source = textZone.Source as CellSelector;

				if (source != null)
				{
					// The same variable is passed in and out, but the zone's Source is assigned
					// only on confirm. This direct assignment bypasses SetProperty, so no undo
					// action is recorded here.
					if (Dialogs.SelectCellSelector(source, out source))
					{
						textZone.Source = source;
					}
				}
				else
				{
					BeginEditingZone(textZone);
				}
			}
		}

		private void NewWebZoneCreated(WebZone webZone)
		{
			// The web dialog takes a list of zones; only the new zone is passed.
			Dialogs.ShowWebDialog(new[] { webZone });
		}

		private void NewWebZoneModernCreated(WebZoneModern webZone)
		{
			Dialogs.ShowWebDialog(new[] { webZone });
		}

		private void NewVideoCapture64ZoneCreated(VideoCapture64Zone vid64Zone)
		{
			// Opens the property dialog on the video capture group for the new zone.
			Dialogs.ShowPropertyDialog(new[] { vid64Zone }, PropertyGroup.VideoCapture);
		}

		/// <summary>
		/// Because of the early return, SelectPdf below always starts with a null current source.
		/// </summary>
		private void NewPdfZoneCreated(PdfZone pdfZone)
		{
			// If we already have a source specified, don't allow the user to select another one.
			if (pdfZone.Source != null)
			{
				return;
			}

			IMediaSelector pdfMediaSelector;
			var result = Dialogs.SelectPdf(pdfZone.Source, out pdfMediaSelector);
			if (result)
			{
				SetProperty(pdfZone, PdfZone.SourceProperty, pdfMediaSelector);
				// The PDF property dialog opens only after a file was chosen; a cancelled pick
				// leaves the zone without a source and skips it.
				Dialogs.ShowPropertyDialog(new[] { pdfZone }, PropertyGroup.PDF);
			}
		}

		private void NewShapeZoneCreated(ShapeZone shapeZone)
		{
			Dialogs.ShowPropertyDialog(new[] { shapeZone }, PropertyGroup.Shape);
		}

		/// <summary>
		/// File zones get a media picker. Any other media type opens the stream dialog for every
		/// MediaZone in the current selection, not just the new one. The MediaOpened handler is
		/// attached in both cases.
		/// </summary>
		private void NewMediaZoneCreated(MediaZone mediaZone)
		{
			if (mediaZone.SelectedMediaType == MediaZone.MediaType.File)
			{
				IMediaSelector mediaSelector;
				var selected = Dialogs.SelectMedia(mediaZone.Source, out mediaSelector);
				if (selected)
				{
					SetProperty(mediaZone, MediaZone.SourceProperty, mediaSelector);
				}
			}
			else
			{
				Dialogs.ShowStreamDialog(_selectedZones.OfType<MediaZone>());
			}

			// Attached each time this method runs for a zone.
			mediaZone.MediaOpened += this.mediaZone_MediaOpened;
		}

		/// <summary>
		/// Acts only on the first open that reports a duration while a design is loaded. The flag
		/// is set before the update, so the user is not prompted again on later opens, even after
		/// answering No.
		/// </summary>
		private void mediaZone_MediaOpened(object sender, EventArgs e)
		{
			var mz = sender as MediaZone;
			var dur = mz.GetMediaDuration();

			if (dur != null && !mz.WasPreviouslyOpened && CurrentDesign != null)
			{
				mz.WasPreviouslyOpened = true;
				UpdateMediaZoneDuration(mz, dur.Value);
			}
		}

		/// <summary>
		/// Any failure to set the duration, except OutOfMemoryException, is written to the trace
		/// and swallowed, so the zone keeps its old duration.
		/// </summary>
		private void UpdateMediaZoneDuration(MediaZone zone, TimeSpan duration)
		{
			if (ShouldUpdateMediaZoneDuration())
			{
				try
				{
					zone.Duration = duration;
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException)
					{
						throw;
					}
					Trace.TraceError("Error on setting media zone duration {0}", ex);
				}
			}
		}

		/// <summary>
		/// In Prompt mode the user is asked. If the dialog's checkbox is ticked, the answer is
		/// saved as Always or Never, and later calls skip the prompt. Without Prompt, only Always
		/// returns true.
		/// </summary>
		private bool ShouldUpdateMediaZoneDuration()
		{
			if (_designerSettings.MediaSetDuration == MediaSetDuration.Prompt)
			{
				bool showCheckbox;
				var result = Dialogs.ShowMessageBox(Daltemex.Presentation.Design.Properties.Resources.MediaZoneDurationDialogText,
													Daltemex.Presentation.Design.Properties.Resources.MediaZoneDurationDialogTitle,
													MessageBoxButton.YesNo,
													MessageBoxResult.Yes,
													out showCheckbox);

				bool doSave = showCheckbox;

				if (doSave)
				{
					if (result == MessageBoxResult.Yes)
					{
						_designerSettings.MediaSetDuration = MediaSetDuration.Always;
					}
					else
					{
						_designerSettings.MediaSetDuration = MediaSetDuration.Never;
					}

					_designerSettings.Save();
				}

				return result == MessageBoxResult.Yes;
			}
			else
			{
				return (_designerSettings.MediaSetDuration == MediaSetDuration.Always);
			}
		}

		/// <summary>
		/// Built once and cached in _ZoneServices, so later calls reuse the same services even if
		/// _currentConnection has changed since. The map container service receives the container
		/// itself, so it can resolve the other services in it.
		/// </summary>
		private IServiceProvider GetServices()
		{
			if (_ZoneServices == null)
			{
				var sc = new System.ComponentModel.Design.ServiceContainer();
				sc.AddService(typeof(IValueConverter), new DataConverter());
				sc.AddService(typeof(IDataSourceProvider), DataProvider);
				sc.AddService(typeof(IMapContainerService), new MapContainerService(sc));
				sc.AddService(typeof(IEnvironmentService), new EnvironmentService(true) { DataServer = _currentConnection });
				sc.AddService(typeof(IDataFormatterService), new DataFormaterService());

				var streamingPackageLocatorService = BuildStreamingPackageLocatorService();
				sc.AddService(typeof(IStreamingPackageLocatorService), streamingPackageLocatorService);

				sc.AddService(typeof(IScriptingServiceProvider), ScriptingServiceProvider.GetLayoutDesignerModuleScriptingService(_currentConnection));

				_ZoneServices = sc;
			}
			return _ZoneServices;
		}

		/// <summary>
		/// Builds the locator from the current connection and the web server configurator, connects
		/// the factory, then returns the locator built before the connect.
		/// </summary>
		private IStreamingPackageLocatorService BuildStreamingPackageLocatorService()
		{
			IStreamingPackageLocatorService streamingPackageLocatorService = StreamingServicesFactory.BuildStreamingPackageLocatorService(_currentConnection,
																																		 StudioWebServerConfigurator.Instance);
			StreamingServicesFactory.ConnectStreamingPackageLocatorService();
			return streamingPackageLocatorService;
		}

		/// <summary>
		/// Gets a value indicating whether a zone can be pasted from the clipboard.
		/// </summary>
		/// <value><c>true</c> if zone can be pasted from clipboard, <c>false</c> otherwise.</value>
		public bool CanPasteZone
		{
			// Any exception from the clipboard, for example while another process holds it, is
			// reported as nothing to paste.
			get
			{
				try
				{
					return Clipboard.ContainsData(ZonePasteFormat);
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Pastes the current zone from the clipboard.
		/// </summary>
		public void PasteZone()
		{
			// Editing ends first, so an open inline edit is committed before the tree changes.
			// Clipboard errors, a missing format or non-string data end the paste without a
			// message.
			EndEditingZone();

			string serializationString;
			try
			{
				if (Clipboard.ContainsData(ZonePasteFormat))
				{
					serializationString = Clipboard.GetData(ZonePasteFormat) as String;
				}
				else
				{
					return;
				}
			}
			catch
			{
				return;
			}

			if (serializationString != null)
			{
				// Malformed XML makes Parse throw, and nothing in this method catches it.
				XDocument doc = XDocument.Parse(serializationString);

				// Reads only the Zone elements directly under the root, the shape
				// AddZonesToClipboard writes.
				var items = doc.Root.Elements("Zone").Select(item => item).ToArray();
				if (items.Length > 0)
				{
					// BeginUpdate and EndUpdate bracket all pasted zones; the changes notified
					// inside the loop happen between them.
					BeginUpdate();

					var pastedBaseZones = new List<BaseZone>();
                    foreach (var item in items)
                    {
                        string zonedata = item.Value;
                        double top = 0;
                        // Parsed with the invariant culture, because XAttribute writes a double in
                        // invariant form. A value that fails to parse leaves 0.
                        double.TryParse(item.Attribute("Top").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out top);

                        double left = 0;
                        double.TryParse(item.Attribute("Left").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out left);

                        var zone = ZoneSerializer.DeserializeZone(zonedata, this);

                        // Seeded with every zone under the root. This includes zones pasted by
                        // earlier items, since each item is added to the root before the next is
                        // read. Each pasted zone and its nested zones are checked against the list
                        // and then added to it. This keeps names unique, ignoring case, across the
                        // design and the paste itself.
                        var zonesToRenameSource = new List<BaseZone>(EnumerateAllZones(RootContainer));
                        foreach (BaseZone newZone in EnumerateAllZones(zone))
                        {
                            //If the pasted zone's name already exists in this design
                            if (zonesToRenameSource.Any(z2 => string.Compare(newZone.Name, z2.Name, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                newZone.Name = CreateZoneNameForPaste(zonesToRenameSource, newZone.Name);
                            }

                            // Regenerate RecursionID of layout zone's in the same design
                            foreach (var zoneToRename in zonesToRenameSource)
                            {
                                // On each pasted zone checked, every layout or playlist zone in
                                // the list so far gets a fresh RecursionID, existing design zones
                                // included.
                                if (zoneToRename is LayoutZone)
                                {
                                    (zoneToRename as LayoutZone).RecursionID = Guid.NewGuid();
                                }
                                else if ((zoneToRename is PlaylistZone))
                                {
                                    (zoneToRename as PlaylistZone).RecursionID = Guid.NewGuid();
                                }
                            }

                            // Add the new zone to our list of all zones
                            zonesToRenameSource.Add(newZone);
                        }

                        // Update zones Top and Left and Height and Width
                        CurrentDesign.UpdateZonesPositionOnPaste(zone);

						// Clear the selected zones to avoid a race condition when we actually perform the paste.
						_selectedZones.Clear();

                        // Add the zone to the tree
                        RootContainer.Children.Add(zone);
						// Set the top and left of the zone.
						zone.Top = top;
						// Top and Left from the clipboard are applied last, after the position
						// update and the insert, so they win over any position set earlier for
						// this zone.
						zone.Left = left;

						// Add the undo action
						IServiceProvider serviceProvider = this;
						// The undo action records an add under the root container's path, resolved
						// through the design.
						IZoneNameResolver nameResolver = CurrentDesign;
						string path = nameResolver.GetPath(RootContainer);
						var undoAction = new AddRemoveZoneUndoAction(AddRemoveUndoState.Add, zone, path, serviceProvider);
						this.AddUndo(undoAction);

						// Notified once per pasted zone.
						OnVisualTreeModified(true);
						OnDesignerModified();

						pastedBaseZones.Add(zone);
					}

					// The selection was cleared before each insert, so after EndUpdate it holds
					// exactly the pasted zones.
					EndUpdate();

					// Select the zones
					_selectedZones.AddRange(pastedBaseZones);
				}
			}
		}

        /// <summary>
        /// Rejects null, then copies through the multi-zone path.
        /// </summary>
        private void AddZoneToClipboard(BaseZone zone)
		{
			if (zone == null)
			{
				throw new ArgumentNullException("zone");
			}

            AddZonesToClipboard(new[] { zone });
        }

		/// <summary>
		/// A null or empty array leaves the clipboard untouched. The document has one Zone element
		/// per zone, with Top and Left attributes and the serialized zone as CDATA. The text is
		/// stored both as Unicode text and under ZonePasteFormat.
		/// </summary>
		private void AddZonesToClipboard(params BaseZone[] zones)
		{
			if (zones == null || zones.Length == 0)
			{
				return;
			}

            XElement root = new XElement("DaltemexMoxieZoneCollection");
            XDocument doc = new XDocument(root);

            foreach (var zone in zones)
            {
                // Save the zone into the serialization string because the format must be in a very specific order.
                string zoneString = ZoneSerializer.SerializeZone(zone);

                // Since the schema must be of a very specific order, we must wrap the string in a CDATA group to insert it as raw data.
                XElement zoneElement = new XElement("Zone", new XAttribute("Top", zone.Top), new XAttribute("Left", zone.Left), new XCData(zoneString));

                // Add the "Zone" element as a child of the root element.
                root.Add(zoneElement);
            }

			// Convert the whole string into a raw string.
			string serialString = doc.ToString();

			IDataObject clipObj = new DataObject();
            // The plain text copy lets other programs paste the XML as text; PasteZone reads only
            // the custom format.
            clipObj.SetData(DataFormats.UnicodeText, serialString);
            clipObj.SetData(ZonePasteFormat, serialString, false);
            // Passing true keeps the data on the clipboard after the application exits. An
            // ExternalException, such as a busy clipboard, loses the copy without a message.
            try { Clipboard.SetDataObject(clipObj, true); }
			catch (System.Runtime.InteropServices.ExternalException) { /* do nothing */ }
		}

		/// <summary>
		/// Cuts the current zone to the clipboard.
		/// </summary>
		public void CutZone()
		{
			// Every selected zone is checked before anything changes: an empty selection, a locked
			// zone or a zone without a parent throws, and the clipboard and design stay untouched.
			// Only then is editing ended, the zones copied and the selection removed.
			if (SelectedZones == null || SelectedZones.Count == 0)
			{
				throw new InvalidOperationException("No zone(s) selected.");
			}

			// Throw the exception if ANY issues with attempting to copy...
			foreach (var zone in SelectedZones)
			{
				if (!CanModifyZone(zone))
				{
					throw new InvalidOperationException("Zone is locked.");
				}

				var containerZone = zone.Parent;

				if (containerZone == null)
				{
					throw new ArgumentException("Zone does not have a parent container.");
				}
			}

			EndEditingZone();

			AddZonesToClipboard(SelectedZones.ToArray());

			RemoveSelectedZones();
		}

		/// <summary>
		/// Copies the current zone to the clipboard.
		/// </summary>
		public void CopyZone()
		{
			// Unlike CutZone this skips the lock and parent checks, because copying leaves the
			// design unchanged.
			if (SelectedZones == null || SelectedZones.Count == 0)
			{
				throw new InvalidOperationException("No zone(s) selected.");
			}

			EndEditingZone();

			AddZonesToClipboard(SelectedZones.ToArray());

			Commands.Invalidate();
		}

		/// <summary>
		/// Records the original transparency of every top-level zone and of the direct children of
		/// top-level containers. Non-container zones and container children are set to 60, while
		/// containers keep their own value. Finally the selected zone is set to 0. The map returned
		/// here must be passed to EndThumbnailSnapshot. Without a design the map is empty, but the
		/// selected zone is still set to 0.
		/// </summary>
		private Dictionary<BaseZone, double> BeginThumbnailSnapshot(BaseZone selectedZone)
		{
			var zoneStates = new Dictionary<BaseZone, double>();
			if (CurrentDesign != null && CurrentDesign.RootContainer != null && CurrentDesign.RootContainer.Children != null)
			{
				var baseZoneList = CurrentDesign.RootContainer.Children.ToArray();
				foreach (var child in baseZoneList)
				{
					if (child is ContainerZone)
					{
						// This is here to make a snapshap of the children of the container zone, then
						// save the transparency of each before setting to semi transparent
						// then the transparency of the container zone is saved
						foreach (var fromZone in (child as ContainerZone).Children)
						{
							zoneStates.Add(fromZone, fromZone.Transparency);
							fromZone.Transparency = 60;
						}
						zoneStates.Add(child, child.Transparency);
					}
					else
					{
						zoneStates.Add(child, child.Transparency);
						child.Transparency = 60;
					}
				}
			}

			// Set selected zone to full transparency
			selectedZone.Transparency = 0;
			return zoneStates;
		}

		/// <summary>
		/// Clears the selection and restores transparency from the snapshot map. A top-level zone
		/// missing from the map gets the default pair, so its transparency becomes 0. A missing
		/// child is skipped because its key is null. Only one level of container nesting is
		/// restored, matching what BeginThumbnailSnapshot recorded.
		/// </summary>
		private void EndThumbnailSnapshot(Dictionary<BaseZone, double> zoneStates)
		{
			if (CurrentDesign != null && CurrentDesign.RootContainer != null && CurrentDesign.RootContainer.Children != null)
			{
				_selectedZones.Clear();

				var rootChildrenArray = CurrentDesign.RootContainer.Children.ToArray();

				foreach (var zone in rootChildrenArray)
				{
					var value = zoneStates.FirstOrDefault(z => z.Key.Equals(zone));

					zone.Transparency = value.Value;

					if (zone is ContainerZone)
					{
						foreach (var childZone in (zone as ContainerZone).Children)
						{
							var childValue = zoneStates.FirstOrDefault(z => z.Key.Equals(childZone));

							if (childValue.Key != null)
							{
								childZone.Transparency = childValue.Value;
							}
						}
					}
				}
			}
		}

		#region IPropertyManager Members

		/// <summary>
		/// Null arguments throw, and a property that is already static is left alone. The current
		/// value is read before the extension is cleared, because clearing drops the bound value. A
		/// binding selector is then replaced with a static equivalent: StaticData of the current
		/// selection for a text zone's Source, otherwise a StaticMediaSelector on the same data
		/// reference. No undo action is recorded here.
		/// </summary>
		public void ClearPropertyExtension(DependencyObject target, DependencyProperty property)
		{
			try
			{
				if (target == null)
				{
					throw new ArgumentNullException("target");
				}
				if (property == null)
				{
					throw new ArgumentNullException("property");
				}

				if (PropertyExtensionManager.GetPropertyType(target, property) != PropertyType.Static)
				{
					var oldProp = target.GetValue(property);
					PropertyExtensionManager.ClearExtension(target, property);

					// Restore static value after data binding or animation
					var bindingSelector = oldProp as BindingValueMediaSelector;
					if (bindingSelector != null)
					{
						// Restore the static value
						if (property == TextZone.SourceProperty)
						{
							target.SetValue(property, new StaticData(bindingSelector.Selection.Value));
						}
						else
						{
							target.SetValue(property, new StaticMediaSelector(bindingSelector.DataReference));
						}
					}

					// Notify UI the dependency property type is changed
					OnPropertyTypeChanged(target);

					OnDesignerModified();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Occurs when the data item property type is changed.
		/// </summary>
		public event EventHandler<PropertyTypeChangedEventArgs> ItemPropertyTypeChanged
		{
			add { _itemPropertyTypeChanged += value; }
			remove { _itemPropertyTypeChanged -= value; }
		}

		private void OnPropertyTypeChanged(DependencyObject target)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call does not cause a null call.
			var handler = _itemPropertyTypeChanged;
			if (handler != null)
			{
				handler(this, new PropertyTypeChangedEventArgs(target));
			}
		}

		/// <summary>
		/// The checks run in order. Null arguments throw, and a bound or animated property throws
		/// InvalidOperationException. A locked zone shows a message and returns unchanged. A name
		/// conflict throws through CheckProperty. The old value is read before the set so that the
		/// undo action can restore it. Only BaseZone targets get an undo action, but any target
		/// marks the designer as modified.
		/// </summary>
		public void SetProperty(DependencyObject target, DependencyProperty property, object value)
		{
			try
			{
				if (target == null)
				{
					throw new ArgumentNullException("target");
				}
				if (property == null)
				{
					throw new ArgumentNullException("property");
				}

				var type = PropertyExtensionManager.GetPropertyType(target, property);
				if (type == PropertyType.Animator || type == PropertyType.Binding)
				{
					throw new InvalidOperationException("Unable to modify the property when the zone is data bound or animated.");
				}

				var zone = target as BaseZone;
				if (zone != null && !CanModifyZone(zone))
				{
					ShowUnableToModify();
					return;
				}

				CheckProperty(target, property, value);
				var old = target.GetValue(property);
				target.SetValue(property, value);

				if (zone != null) { this.AddPropertyChangedUndoAction(zone, property, old, value); }

				OnDesignerModified();
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Only a change to a BaseZone's Name is validated; every other property passes.
		/// </summary>
		private void CheckProperty(DependencyObject target, DependencyProperty property, object value)
		{
			var zone = target as BaseZone;
			if (zone != null)
			{
				if (property == BaseZone.NameProperty)
				{
					if (!IsNewNameValid(zone, value as string))
					{
						throw new ZoneNameConflictException();
					}
				}
			}
		}

		/// <summary>
		/// Returns false when the zone has no parent or the name is null or whitespace. Otherwise
		/// the name is rejected if another sibling already has it, ignoring case. With siblings
		/// Logo and Clock, renaming Clock to "logo" fails, while renaming it to "CLOCK" passes
		/// because the zone itself is skipped. Only siblings are checked, not the whole design.
		/// </summary>
		private static bool IsNewNameValid(BaseZone zone, string name)
		{
			if (zone.Parent == null | String.IsNullOrWhiteSpace(name))
			{
				return false;
			}
			return !zone.Parent.Children.Any(sibling => !ReferenceEquals(sibling, zone) && String.Compare(sibling.Name, name, true) == 0);
		}

		/// <summary>
		/// Follows SetProperty but returns false, with no message, for a bound or animated property
		/// or a locked zone. Null arguments and name conflicts still throw. Returns true once the
		/// value is set.
		/// </summary>
		public bool TrySetProperty(DependencyObject target, DependencyProperty property, object value)
		{
			try
			{
				if (target == null)
				{
					throw new ArgumentNullException("target");
				}
				if (property == null)
				{
					throw new ArgumentNullException("property");
				}

				var type = PropertyExtensionManager.GetPropertyType(target, property);
				if (type == PropertyType.Animator || type == PropertyType.Binding)
				{
					return false;
				}

				var zone = target as BaseZone;
				if (zone != null)
				{
					if (!CanModifyZone(zone))
					{
						return false;
					}
				}

				CheckProperty(target, property, value);
				var old = target.GetValue(property);
				target.SetValue(property, value);
				if (zone != null) { this.AddPropertyChangedUndoAction(zone, property, old, value); }

				OnDesignerModified();
				return true;
			}
			catch (Exception)
			{
				throw;
			}
		}

		#endregion
	}
}
