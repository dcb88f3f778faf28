/*
 * Handles the routed commands that open value pickers for the layout designer's property editor.
 * Each Execute handler reads the edited property from e.Parameter, checks which dependency
 * property it targets, and opens a picker through a Select… helper, using the current value as the
 * starting choice. The new value is written back only when the helper reports success, so a
 * cancelled dialog leaves the property as it was. The CanExecute handlers enable the stream and
 * static selectors based on the media types of the selected MediaZones. The private helpers build
 * static text data from the first selected TextZone, drop property wrappers from a list, and ask
 * the user to confirm a layout template that is flagged as questionable. Handlers read the shared
 * designer state through SelectedZones, _Manager, CurrentConnection and selector.Manager.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Dialogs;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using System.Windows.Input;
using System.Linq;
using Daltemex.Presentation.Design.Properties;
using System.Globalization;
using System.Diagnostics;
using Daltemex.Presentation.Markup;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Documents;
using System.Xml.Linq;

using Debug = System.Diagnostics.Debug;
using Daltemex.Moxie.PropertyEditor;

namespace Daltemex.Presentation.Design
{
	using IEnumerable = System.Collections.IEnumerable;

	sealed partial class DialogManager : Presentation.Controls.DialogManager, ILayoutDialogManager
	{
		#region Command Handlers

		/// <summary>
		/// Brush picker for the layout variant of the editor, where the parameter is a
		/// LayoutPropertyItem rather than a PropertyWrapper; any other parameter type is ignored.
		/// The current value is used as the starting choice only if it is a Brush; otherwise null
		/// is passed.
		/// </summary>
		private void ExecuteLayoutSelectBrush(object sender, ExecutedRoutedEventArgs e)
		{
			LayoutPropertyItem selector = e.Parameter as LayoutPropertyItem;
			Brush brush;


			// Because of short-circuit evaluation, SelectBrush runs only for a valid parameter,
			// and the value is assigned only when it returns true.
			if((selector != null) &&
				SelectBrush(selector.Value as Brush, out brush))
			{
				selector.Value = brush;
			}
		}



		/// <summary>
		/// Same pattern as the layout brush handler, but for a Transition value.
		/// </summary>
		private void ExecuteLayoutSelectTransition(object sender, ExecutedRoutedEventArgs e)
		{
			LayoutPropertyItem selector = e.Parameter as LayoutPropertyItem;
			Transition transition;

			if((selector != null) &&
				SelectTransition(selector.Value as Transition, out transition))
			{
				selector.Value = transition;
			}
		}


		/// <summary>
		/// Lets the user pick a single cell as a layout zone's anchor cell.
		/// </summary>
		private void ExecuteSelectAnchorCell(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			IDataReference reference;


			if((selector != null) && (selector.Property == LayoutZone.AnchorCellProperty))
			{
				// The first selected item is cast to LayoutZone, so zone is null if that item is
				// some other zone type.
				LayoutZone zone = SelectedZones.FirstOrDefault() as LayoutZone;
				// The template warning applies only when exactly one LayoutZone is selected and it
				// has a data source selection; with several zones selected, the cell picker opens
				// without the check.
				if((zone != null) && SelectedZones.Count() == 1 && zone.DataSource != null && zone.DataSource.Selection != null)
				{
					// The selection's Value is read as the template XML. If the user answers No,
					// the command ends without opening the picker.
					if(!UserAcceptsLayoutTemplateResourceConditions( zone.DataSource.Selection.Value as string, zone.DataSource.Selection.Name))
					{
						return;
					}
				}

				// Only non-null references whose pointer type is Cell are accepted, so
				// spreadsheet-level references cannot be chosen as an anchor.
				Predicate<IDataReference> predicate = delegate(IDataReference p) { return ((p != null) && (p.Pointer.Type == PointerType.Cell)); };

				if(SelectData(selector.Value as IDataReference, predicate, out reference, false))
				{
					selector.Value = reference;
				}
			}
		}

		/// <summary>
		/// The eyedropper returns a Color, so it is wrapped in a new SolidColorBrush because the
		/// target property holds a Brush.
		/// </summary>
		private void ExecuteSelectColorUsingEyeDropper(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			if(selector == null)
			{
				return;
			}

			Color color;
			if(SelectColorUsingEyeDropper(out color))
			{
				selector.Value = new SolidColorBrush(color);
			}
		}

		/// <summary>
		/// A color is returned only when ShowDialog yields true. A false or null result
		/// (GetValueOrDefault maps null to false) falls through and returns Transparent with false.
		/// </summary>
		private bool SelectColorUsingEyeDropper(out Color newColor)
		{
			try
			{
				Daltemex.Controls.EyeDropperTool.EyeDropperSelectorMainView dlg = EyeDropperToolFactory.GetMainWindowTool();

				if(dlg.ShowDialog().GetValueOrDefault())
				{
					newColor = dlg.Color;
					return true;
				}
			}
			catch( Exception ex )
			{
				// OutOfMemoryException is rethrown. Every other exception is traced and treated
				// like a cancel, so the caller leaves the property unchanged.
				if( ex is OutOfMemoryException )
					throw;

				Trace.TraceError( "Ex {0}", ex );
			}

			newColor = System.Windows.Media.Colors.Transparent;
			return false;
		}

		/// <summary>
		/// Accepts either a PropertyWrapper or an EditPropertyItem, and PropertyWrapper is checked
		/// first. For any other parameter, the dialog still opens with a null starting brush.
		/// </summary>
		private void ExecuteSelectBrush(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			Brush brush;

			Brush selectorValue = null;
			if( selector != null )
			{
				selectorValue = selector.Value as Brush;
			}
			else if( e.Parameter is EditPropertyItem )
			{
				EditPropertyItem className = e.Parameter as EditPropertyItem;
				if (className != null)
				{
					selectorValue = className.Value as Brush;
				}
			}


			// The parameter type is checked again after the dialog to decide which object receives
			// the brush; for an unrecognised parameter the chosen brush is discarded.
			if( SelectBrush( selectorValue, out brush ) )
			{
				if( selector != null )
				{
					selector.Value = brush;
				}
				else if( e.Parameter is EditPropertyItem )
				{
					EditPropertyItem className = e.Parameter as EditPropertyItem;
					if (className != null)
					{
						className.Value = brush;
					}
				}
			}
		}

		
		/// <summary>
		/// Chooses the dialog by target property: the chart legend palette is stored by name as a
		/// string, and every other property is stored as a BrushCollection built from the chosen
		/// SolidColorBrush list.
		/// </summary>
		private void ExecuteSelectBrushColection(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			if(selector == null)
			{
				Trace.TraceError("execute select brush collection has been called with invalid parameter value: {0}", e.Parameter);
				return;
			}

			if(selector.Property == ChartLegendZone.PaletteProperty)
			{
				string name;
				if(SelectPaletteEditorForChartLegendZone(selector.Value as string, out name))
				{
					// A successful dialog that returns a null or empty palette name leaves the
					// existing palette in place.
					if(false == string.IsNullOrEmpty(name))
					{
						selector.Value = name;
					}
				}
			}
			else
			{
				IList<SolidColorBrush> colours;
				if(SelectBrushCollection(selector.Value as IList<SolidColorBrush>, out colours))
				{
					selector.Value = new BrushCollection(colours);
				}
			}
		}

		/// <summary>
		/// The unboxing cast requires the current value to be a boxed Color; a null or non-Color
		/// value makes the cast throw before any dialog opens.
		/// </summary>
		private void ExecuteSelectColor(object sender, ExecutedRoutedEventArgs e)
		{
			SceneElementProperty selector = e.Parameter as SceneElementProperty;
			Color color;

			if((selector != null) &&
				SelectColor((Color)selector.Value, out color))
			{
				selector.Value = color;
			}
		}

		/// <summary>
		/// Acts only on TableZone.SourceProperty and stores the RangeSelector returned by the range
		/// dialog.
		/// </summary>
		private void ExecuteSelectData(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			RangeSelector data;

			if((selector != null) &&
				(selector.Property == TableZone.SourceProperty) &&
				SelectRangeSelector(selector.Value as RangeSelector, out data))
			{
				selector.Value = data;
			}
		}

		/// <summary>
		/// Lets an image zone take its source from spreadsheet data rather than from files.
		/// </summary>
		private void ExecuteSelectDataSingleOrRange(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;


			if(selector.Property == ImageZone.SourceProperty)
			{
				IDataReference value;
				// Accepts references that have a data source and point at either a whole
				// spreadsheet or a single cell.
				Predicate<IDataReference> predicate = delegate(IDataReference reference)
					{
						return ((reference != null) && (reference.DataSource != null) &&
							((reference.Pointer.Type == PointerType.Spreadsheet) ||
							(reference.Pointer.Type == PointerType.Cell)));
					};

				// make sure that data source is selected by user before update the selector 
				if (selector.Value != null && selector.Value.GetType() == typeof(ImageCellSelector))
				{
					// The exact-type test (GetType equality) ignores subclasses. Only an existing
					// ImageCellSelector seeds the picker with its reference; in every other case
					// the picker opens empty. A cancel returns before anything changes.
					if (!SelectData(((ImageCellSelector)selector.Value).DataReference, predicate, out value, true))
						return;
				}
				else
				{
					if (!SelectData((IDataReference)null, predicate, out value, false))
						return;
				}

				// The replacement selector copies sorting, content duration, repeat behaviour and
				// blank hiding from the old one, so picking new data changes only the reference.
				ImageCellSelector selectorValue = selector.Value as ImageCellSelector;
				ImageCellSelector newSelectorValue = null;

				if (selectorValue != null)
				{
					newSelectorValue = new ImageCellSelector(value)
					{
						SortingMethod = selectorValue.SortingMethod,
						ContentDuration = selectorValue.ContentDuration,
						RepeatBehavior = selectorValue.RepeatBehavior,
						HideBlanks = selectorValue.HideBlanks
					};
				}
				else
				{
					// Defaults
					newSelectorValue = new ImageCellSelector(value)
					{
						SortingMethod = ImageSortingMethod.Random,
						RepeatBehavior = Repeat.UntilDurationLimit,
						HideBlanks = HideRowsStates.Default
					};
				}

				// When the old value was exactly an ImageCellSelector, the rebuilt selector is
				// stored; otherwise a new ImageCellSelector built from the reference alone is
				// stored.
				if (selector.Value != null && selector.Value.GetType() == typeof(ImageCellSelector))
				{
					selector.Value = newSelectorValue;
				}
				else
				{
					selector.Value = new ImageCellSelector(value);
				}	
			}
		}

		/// <summary>
		/// Builds an EffectListModel from the current effect, the window stack, the selected zones
		/// and the manager cast to IEffectManager, which is null if the manager does not implement
		/// it. Nothing is written back here after ShowDialog.
		/// </summary>
		private void ExecuteSelectEffect(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			if(selector != null)
			{
				ZoneEffect currentEffect = selector.Value as ZoneEffect;

				EffectListDialog dialog = new EffectListDialog();
				EffectListModel model = new EffectListModel(currentEffect, this.WindowStack);

				model.Items = SelectedZones;
				model.Manager = selector.Manager as IEffectManager;

				dialog.Model = model;

				ShowDialog(dialog);
			}
		}

		private void ExecuteSelectFolder(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			BackboneDataPointer pointer;


			if((selector != null) && (selector.Property == ImageZone.SourceProperty))
			{
				// A null value is first replaced by an empty GalleryMediaSelector, so the non-null
				// check that follows passes.
				if(selector.Value == null)
				{
					selector.Value = new GalleryMediaSelector();
				}

				if(selector.Value != null)
				{
					string path = selector.Value as string;
					if(SelectFolder(path, out pointer))
					{
						// The chosen folder pointer is bound to the current connection as a
						// ValueReference, which becomes the gallery's source.
						IDataReference reference = new ValueReference(CurrentConnection, pointer);
						GalleryMediaSelector newSelector;

						GalleryMediaSelector selectorValue = selector.Value as GalleryMediaSelector;
						// The new gallery copies filter, sub-item inclusion, sorting, content
						// duration and repeat settings from the previous gallery, so only the
						// folder changes.
						if(selectorValue != null)
						{
							newSelector = new GalleryMediaSelector(reference)
							{
								Filter = selectorValue.Filter,
								IncludeSubItems = selectorValue.IncludeSubItems,
								SortingMethod = selectorValue.SortingMethod,
								ContentDuration = selectorValue.ContentDuration,
								RepeatBehavior = selectorValue.RepeatBehavior
							};
						}
						else
						{
							// Defaults
							newSelector = new GalleryMediaSelector(reference)
							{
								Filter = ImageFilters[0],
								IncludeSubItems = true,
								SortingMethod = GallerySortingMethod.Random,
								RepeatBehavior = Repeat.UntilDurationLimit
							};
						}

						selector.Value = newSelector;
					}
				}
			}
		}

		/// <summary>
		/// Image and media sources use separate gallery dialogs but share the gallery output. A
		/// text zone source instead gets a cell selector. The two checks are independent, but their
		/// properties differ, so at most one dialog opens.
		/// </summary>
		private void ExecuteSelectGallery(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			GalleryMediaSelector gallery;
			CellSelector cell;


			if(selector != null)
			{
				if(((selector.Property == ImageZone.SourceProperty) &&
					(SelectImageGallerySelector(selector.Value as GalleryMediaSelector, out gallery))) ||
					((selector.Property == MediaZone.SourceProperty) &&
					(SelectMediaGallerySelector(selector.Value as GalleryMediaSelector, out gallery))))
				{
					selector.Value = gallery;
				}

				if((selector.Property == TextZone.SourceProperty) &&
					(SelectCellSelector(selector.Value as CellSelector, out cell)))
				{
					selector.Value = cell;
				}
			}
		}

		/// <summary>
		/// Acts only on LayoutZone.DataSourceProperty; the chosen IMediaSelector replaces the value
		/// only on success.
		/// </summary>
		private void ExecuteSelectLayout(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			IMediaSelector data;


			if((selector != null) &&
				(selector.Property == LayoutZone.DataSourceProperty) &&
				SelectLayout(selector.Value as IMediaSelector, false, out data))
			{
				selector.Value = data;
			}
		}

		/// <summary>
		/// Stores the process picked in SelectProcessDlg as the shape zone's background application
		/// name; a cancel leaves it unchanged.
		/// </summary>
		private void ExecuteSelectProcess(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			

			if((selector != null) &&
				(selector.Property == ShapeZone.BackgroundApplicationNameProperty))
			{
				SelectProcessDlg dialog = new SelectProcessDlg();
				if(dialog.ShowDialog().GetValueOrDefault())
				{
					selector.Value = dialog.SelectedProcess;
				}
			}
		}

		/// <summary>
		/// Table sources get a RangeSelector dialog, while chart and chart legend ranges use the
		/// data picker with different acceptance rules.
		/// </summary>
		private void ExecuteSelectRange(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			RangeSelector range;


			if(selector != null)
			{
				if((selector.Property == TableZone.SourceProperty) &&
					SelectRangeSelector(selector.Value as RangeSelector, out range))
				{
					selector.Value = range;
				}

				if((selector.Property == ChartZone.DataRangeProperty) || (selector.Property == ChartLegendZone.DataRangeProperty))
				{
					Predicate<IDataReference> predicate = null;

					if(selector.Property == ChartZone.DataRangeProperty)
					{
						// Chart data may come from a whole spreadsheet or a single cell, provided
						// the reference has a data source.
						predicate = delegate(IDataReference reference) { return ((reference != null) && (reference.DataSource != null) && ((reference.Pointer.Type == PointerType.Spreadsheet) || (reference.Pointer.Type == PointerType.Cell))); };
					}

					if(selector.Property == ChartLegendZone.DataRangeProperty)
					{
						// Legend data must be a spreadsheet range that is a single row or a single
						// column. For example, a 1x5 or 5x1 range is accepted and a 2x3 range is
						// rejected.
						predicate = p => (p != null) && p.Pointer.Type == PointerType.Spreadsheet && p.GetDataItem() is BackboneDataSheetRange && ((p.GetDataItem() as BackboneDataSheetRange).Rows == 1 || (p.GetDataItem() as BackboneDataSheetRange).Columns == 1);
					}

					IDataReference dataReference;

					if(SelectData(selector.Value as IDataReference, predicate, out dataReference, true))
					{
						selector.Value = dataReference;
					}
				}
			}
		}

		/// <summary>
		/// The || chain picks the dialog by property: images for the image source, panel opacity
		/// brush, the three map route images and the clock images; media for media sources; PDF for
		/// PDF sources. Short-circuiting means only the first matching property opens a dialog.
		/// </summary>
		private void ExecuteSelectStatic(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			IMediaSelector selection;

			if(selector != null)
			{
				if((((selector.Property == ImageZone.SourceProperty) || (selector.Property == PanelZone.OpacityBrushProperty)) && SelectImage(selector.Value as IMediaSelector, out selection)) ||
					((selector.Property == MediaZone.SourceProperty) && SelectMedia(selector.Value as IMediaSelector, out selection)) ||
					((selector.Property == PdfZone.SourceProperty) && SelectPdf(selector.Value as IMediaSelector, out selection)) ||
					(((selector.Property == MapZone.RouteStopImageSourceProperty) ||
					(selector.Property == MapZone.RouteStartImageSourceProperty) ||
					(selector.Property == MapZone.MapFilterResultImageSourceProperty)) &&
					SelectImage(selector.Value as IMediaSelector, out selection)) || IsClockZoneMediaFile(selector.Property) && SelectImage(selector.Value as IMediaSelector, out selection))
				{
					selector.Value = selection;
				}

				// DirectoryZone properties are matched by owner type and the Inner group rather
				// than one by one, and they also use the image dialog.
				if (selector.Property.OwnerType == typeof(DirectoryZone) && selector.Group == PropertyGroup.Inner)
				{
					if (SelectImage(selector.Value as IMediaSelector, out selection))
					{ 
						selector.Value = selection;
					}
				}

				// A text zone source is replaced directly with static text taken from the selected
				// text zone; no dialog is shown.
				if(selector.Property == TextZone.SourceProperty)
				{
					selector.Value = GetStaticTextData();
				}
			}
		}

		/// <summary>
		/// True for exactly the five clock zone image properties: face, center, and the minute,
		/// hour and second hands.
		/// </summary>
		private bool IsClockZoneMediaFile(DependencyProperty property)
		{
			return (property == ClockZone.CustomClockFaceImageProperty || property == ClockZone.CustomClockCenterImageProperty ||
					property == ClockZone.HandMinuteImageProperty || property == ClockZone.HandHourImageProperty ||
					property == ClockZone.HandSecondImageProperty);
		}

		/// <summary>
		/// Acts only on TableZone.SourceProperty and stores the static sheet selector chosen in the
		/// dialog.
		/// </summary>
		private void ExecuteSelectStaticSheet(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			StaticMediaSelector sheet;

			if((selector != null) &&
				(selector.Property == TableZone.SourceProperty) &&
				SelectTableStaticSelector(selector.Value as StaticMediaSelector, out sheet))
			{
				selector.Value = sheet;
			}
		}

		/// <summary>
		/// QR code source text is edited as a plain string through the text dialog.
		/// </summary>
		private void ExecuteSelectStaticText(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			string text;

			if((selector != null) &&
				(selector.Property == QRCodeZone.SourceProperty) &&
				SelectTextDialog(selector.Value as string, out text))
			{
				selector.Value = text;
			}
		}

		private void ExecuteSelectTransition(object sender, ExecutedRoutedEventArgs e)
		{
			PropertyWrapper selector = e.Parameter as PropertyWrapper;
			if(selector != null)
			{
				Transition currentTransition = selector.Value as Transition;

				var designer = selector.Manager as LayoutDesigner;

				if(currentTransition != null && designer != null)
				{
					// A serialize/deserialize round trip through the designer gives the dialog its
					// own copy, so edits in the dialog do not change the live transition before it
					// is confirmed.
					string xaml = ZoneSerializer.Serialize(currentTransition);
					Transition clonedTransition = ZoneSerializer.Deserialize(xaml, designer) as Transition;
					currentTransition = clonedTransition;
				}


				// If the manager is not a LayoutDesigner, the original transition is passed
				// uncloned and nothing is written afterwards.
				Transition transition;
				if(SelectTransition(currentTransition, out transition))
				{
					if(designer != null)
					{
						// The writes are wrapped in BeginUpdate/EndUpdate so all selected zones
						// are updated as one batch. Each zone gets its own Clone, and a null
						// result clears the property on every zone.
						designer.BeginUpdate();

						foreach(var zone in designer.SelectedZones)
						{
							selector.Manager.SetProperty(zone, selector.Property, transition == null ? null : transition.Clone());
						}

						designer.EndUpdate();
					}
				}
			}
		}

		private void ExecuteShowQRCodeSelector(object sender, ExecutedRoutedEventArgs e)
		{
			var selector = e.Parameter as PropertyWrapper;
			if(selector != null)
			{
				// Passes only the selected QRCodeZones to the QR code dialog.
				ShowQRCodeDialog(selector.Manager.SelectedItems.OfType<QRCodeZone>());
			}
		}

		/// <summary>
		/// Enabled when there is no PropertyWrapper parameter, when no MediaZone is selected, or
		/// when all selected MediaZones share the Static type (Unknown counts as Static) or the
		/// Flash type. Otherwise CanExecute keeps its default of false.
		/// </summary>
		private void CanExecuteStaticSelector(object sender, CanExecuteRoutedEventArgs e)
		{
			var selector = e.Parameter as PropertyWrapper;
			if(selector == null)
			{
				e.CanExecute = true;
				return;
			}

			var count = selector.Manager.SelectedItems.OfType<MediaZone>().Count();
			if(count == 0)
			{
				e.CanExecute = true;
			}
			else if(CanExecuteBasedOnMediaType(selector.Manager, MediaZone.MediaType.Static))
			{
				e.CanExecute = true;
			}
			else if(CanExecuteBasedOnMediaType(selector.Manager, MediaZone.MediaType.Flash))
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Unlike the static check, this has no branch for zero MediaZones: with none selected, the
		/// distinct-type count is 0 and the stream selector stays disabled.
		/// </summary>
		private void CanExecuteShowStreamSelector(object sender, CanExecuteRoutedEventArgs e)
		{
			var selector = e.Parameter as PropertyWrapper;
			if(selector == null)
			{
				e.CanExecute = true;
				return;
			}

			if(CanExecuteBasedOnMediaType(selector.Manager, MediaZone.MediaType.Static))
			{
				e.CanExecute = true;
			}
			else if(CanExecuteBasedOnMediaType(selector.Manager, MediaZone.MediaType.Flash))
			{
				e.CanExecute = true;
			}
		}

		private bool CanExecuteBasedOnMediaType(Daltemex.Presentation.Controls.IPropertyManager manager, MediaZone.MediaType desiredType)
		{
			try
			{
				// Exactly one distinct media type must remain. For example, one Static zone and
				// one Flash zone give two types, so the result is false for either desired type.
				var mediaTypes = manager.SelectedItems.OfType<MediaZone>().Select(z => z.SelectedMediaType).Distinct().ToArray();
				if(mediaTypes.Count() != 1)
				{
					return false;
				}
				else
				{
					var mediaType = mediaTypes[0];
					// Unknown is accepted only when Static is requested; asking for Flash with an
					// Unknown zone returns false.
					if(desiredType == MediaZone.MediaType.Static && mediaType == MediaZone.MediaType.Unknown)	//some static zones have no media source so its type is Unknown
					{
						return true;
					}
					else if(mediaType == desiredType)
					{
						return true;
					}
				}
			}
			catch( Exception sx ) { if( sx is OutOfMemoryException ) throw; }
			return false;
		}

		private void ExecuteShowStreamSelector(object sender, ExecutedRoutedEventArgs e)
		{
			var selector = e.Parameter as PropertyWrapper;
			if(selector != null)
			{
				// Passes only the selected MediaZones to the stream dialog.
				ShowStreamDialog(selector.Manager.SelectedItems.OfType<MediaZone>());
			}
		}

		private void ExecuteShowWayfindingFilterEditor(object sender, ExecutedRoutedEventArgs e)
		{
			var selector = e.Parameter as PropertyWrapper;
			string filterValue;
			// The wayfinding filter is edited as a string and stored only when the dialog
			// succeeds.
			if(SelectWayfindingFilter(selector.Value as string, out filterValue))
			{
				selector.Value = filterValue;
			}
		}

		private void ExecuteShowWebSelector(object sender, ExecutedRoutedEventArgs e)
		{
			var wSelector = e.Parameter as PropertyWrapper;

			// Classic and modern web zones have separate source properties, and each dialog call
			// gets only the selected zones of the matching type.
			if(wSelector != null && wSelector.Property == WebZone.SourceProperty)
			{
				ShowWebDialog(wSelector.Manager.SelectedItems.OfType<WebZone>());
			}

			if(wSelector != null && wSelector.Property == WebZoneModern.SourceProperty)
			{
				ShowWebDialog(wSelector.Manager.SelectedItems.OfType<WebZoneModern>());
			}
		}

		#endregion

		#region Private Members

		StaticData GetStaticTextData()
		{
			// Uses the Blocks of the first selected TextZone only. Those blocks are added to a
			// recycled FlowDocument, which becomes the static data.
			var blocks = _Manager.SelectedZones.OfType<TextZone>().Select(t => t.Blocks).FirstOrDefault();
			if( blocks != null )
			{
				FlowDocument document = FlowDocumentRecycler.GetFlowDocument();
				document.Blocks.AddRange(blocks);
				return new StaticData( document );
			}

			// With no TextZone selected, the result is static data holding an empty string.
			return new StaticData( string.Empty );
		}

		void RemoveUnneededProperties(IList propertyList, List<DependencyProperty> propertiesToRemove)
		{
			for(int index = 0; index < propertiesToRemove.Count; index++)
			{
				// For each property, looks up the first wrapper in _Manager.PropertyWrappers that
				// targets it and removes that wrapper from the given list.
				PropertyWrapper wrapper = _Manager.PropertyWrappers.FirstOrDefault(w => w.Property == propertiesToRemove[index]);
				propertyList.Remove(wrapper);
			}
		}

		/// <summary>
		/// Returns false only when the XML is non-empty, the helper flags questionable zones, and
		/// the user answers No. The message inserts the layout name, a line break and the continue
		/// prompt, and Yes is the default button.
		/// </summary>
		private bool UserAcceptsLayoutTemplateResourceConditions(string sourceXML, string layoutName)
		{
			if(!String.IsNullOrEmpty(sourceXML) && LayoutZoneHelper.LayoutTemplateHasQuestionableZones(sourceXML))
			{
				string message = String.Format(CultureInfo.InvariantCulture, Properties.Resources.LayoutTemplateQuestionable, layoutName, Environment.NewLine, Properties.Resources.LayoutTemplateContinue);
				MessageBoxResult result = ShowMessageBox(message, Properties.Resources.LayoutTemplateQuestionableCaption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Yes);
				if(result == MessageBoxResult.No)
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
