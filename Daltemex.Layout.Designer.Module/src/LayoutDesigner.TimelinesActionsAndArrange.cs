/*
 * Implements the designer's table row and column distribution and insertion, zone timeline timing
 * edits, per-event action list changes, z-order arrangement, and entering and leaving inline zone
 * editing. Action and arrange changes follow one pattern: validate arguments, check CanModifyZone
 * or a Can* predicate, change the zone, then record an undo entry and call OnDesignerModified.
 * Undo entries refer to zones by the path that CurrentDesign resolves, not by the zone object.
 * Changes that touch several zones are wrapped in BeginUpdate and EndUpdate. Editing state lives
 * in IsEditing and DesignState, and BeginEditingZone ends any current edit before it checks
 * whether the new zone can be edited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Microsoft.Win32;

using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;

using Table = Daltemex.Presentation.Zones.Resources.Table;

namespace Daltemex.Presentation.Design {
	internal sealed partial class LayoutDesigner : IEffectManager, IRibbonZoneManager, IDesignSurfaceZoneManager,
		IServiceProvider, IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner,
		IZoneActionManager, IActionManager, IZoneArrangeManager, IZoneEditorManager, IZoneManager,
		IZonePropertyManager, IPropertyManager{

		/// <summary>
		/// Works on the open table editor's rows while a table is being edited; otherwise it works
		/// on every selected TableZone, skipping other zone types. In both branches the undo action
		/// is created before the helper changes the rows.
		/// </summary>
		public void DistributeRows(){
			if(IsTableEditing){
				AddDistributeTableZoneColumnRowUndoAction(ColumnRowType.Row, _TableZoneEditor.CurrentZone);
				RowCollectionHelper.DistributeRows(_TableZoneEditor.Rows);
				_TableZoneEditor.NotifyDistributeRows();
			}
			else{
				// Bracketing the loop lets several table zones change as one batch.
				BeginUpdate();
				foreach(var tZone in _selectedZones.OfType<TableZone>()){
					AddDistributeTableZoneColumnRowUndoAction(ColumnRowType.Row, tZone);
					RowCollectionHelper.DistributeRows(tZone.RowCollection);
					tZone.DistributeRowsEven();
				}
				EndUpdate();
			}
		}

		/// <summary>
		/// Adds a row at index row in the table editor, moves existing cells down, and fills the
		/// new row with empty cells. row is the index the new row will have after insertion.
		/// </summary>
		private void InsertNewRow(int row){
			double totalSize = _TableZoneEditor.CurrentZone.RenderSize.Height;
			// The share is taken before insertion. For example, a height of 300 with 2 rows gives
			// 300 / 3 = 100 for the new row.
			double newRowHeight = totalSize / (_TableZoneEditor.Rows.Count + 1);
			// Inserts the placeholder at the target row with height 0, so the resize helper sees
			// the new slot at that index. The placeholder keeps the existing heights aligned with
			// their rows, and the shown code never reorders the row definitions.
			_TableZoneEditor.Rows.Insert( row, new RowDefinition{ Height = new GridLength( 0 ) } );
			// The helper receives the target index, the new size, the total and the current
			// heights, including the zero placeholder. It returns one size per row, and these
			// become star heights below.
			double[] list = Table.CalculateColumnRowResize(row, newRowHeight, totalSize,
														  _TableZoneEditor.Rows.Select(r => r.Height.Value).ToArray());
			// lgl keeps the new heights so they can be passed to NotifyRowAdded at the end.
			var lgl = new GridLength[_TableZoneEditor.Rows.Count];
			for(int index = 0; index < _TableZoneEditor.Rows.Count; index++){
				lgl[index] = new GridLength(list[index], GridUnitType.Star);
				_TableZoneEditor.Rows[index].Height = lgl[index];
			}

			
			// shift cells down by one.
			foreach(var cell in _TableZoneEditor.Cells){
				// Cells at or below the insertion point move down first, so the new cells created
				// next do not collide with existing ones at index row.
				if(cell.Row >= row)
					cell.Row += 1;
			}
			// One empty cell per column fills the new row.
			for(int index = 0; index < _TableZoneEditor.Columns.Count; index++){
				_TableZoneEditor.Cells.Add(_TableZoneEditor.CurrentZone.CreateCell(row, index, string.Empty));
			}

			// Selected cell groups recompute their row and column information after the indices
			// shift.
			foreach(CellGrouping group in _TableZoneEditor.SelectedItems)
				group.UpdateInformation();

			_TableZoneEditor.NotifyRowAdded(row, lgl);
		}
		/// <summary>
		/// Mirrors InsertNewRow for columns, using render width instead of height. The new width is
		/// the total divided by the column count plus one, and the recomputed widths are applied as
		/// star values.
		/// </summary>
		private void InsertNewColumn(int column){
			double totalSize = _TableZoneEditor.CurrentZone.RenderSize.Width;
			double newColSize = totalSize / (_TableZoneEditor.Columns.Count + 1);
			_TableZoneEditor.Columns.Insert( column, new ColumnDefinition{ Width = new GridLength( 0 ) } );
			double[] list = Table.CalculateColumnRowResize(column, newColSize, totalSize,
														  _TableZoneEditor.Columns.Select(r => r.Width.Value).ToArray());
			for(int index = 0; index < _TableZoneEditor.Columns.Count; index++)
				_TableZoneEditor.Columns[index].Width = new GridLength(list[index], GridUnitType.Star);


			// Cells at or right of the insertion point shift one column right before the new
			// column's cells are added.
			foreach(var cell in _TableZoneEditor.Cells){
				if(cell.Column >= column)
					cell.Column += 1;
			}
			for(int index = 0; index < _TableZoneEditor.Rows.Count; index++)
				_TableZoneEditor.Cells.Add(_TableZoneEditor.CurrentZone.CreateCell(index, column, string.Empty));

			// update columns and rows for all selected table cells.
			foreach(CellGrouping group in _TableZoneEditor.SelectedItems)
				group.UpdateInformation();
		}

		/// <summary>
		/// Rejects null and negative begin times before any change. Only a ZoneTimeline is
		/// accepted, and the value is written to the owning zone's BeginTimeProperty through
		/// SetProperty.
		/// </summary>
		public void SetTimelineBeginTime(Timeline timeline, TimeSpan beginTime){
			if(timeline == null)
				throw new ArgumentNullException(nameof(timeline));
			if(beginTime < TimeSpan.Zero)
				throw new ArgumentException("Begin time must be greater than or equal to 0.");

			var zt = timeline as ZoneTimeline;
			if(zt != null)
				SetProperty(zt.Zone, BaseZone.BeginTimeProperty, beginTime);
			else
				throw new ArgumentException("Cannot set begin time on a timeline that is not a zone timeline.");
		}
		/// <summary>
		/// A Duration without a time span, such as Automatic or Forever, is rejected. As with begin
		/// time, the value goes to the owning zone through SetProperty.
		/// </summary>
		public void SetTimelineDuration(Timeline timeline, Duration duration){
			if(timeline == null)
				throw new ArgumentNullException(nameof(timeline));
			if(!duration.HasTimeSpan)
				throw new ArgumentException("Duration must have a timespan.");

			var zt = timeline as ZoneTimeline;
			if(zt != null)
				SetProperty(zt.Zone, BaseZone.DurationProperty, duration);
			else
				throw new ArgumentException("Cannot set duration on a timeline that is not a zone timeline.");
		}

		/// <summary>
		/// Returns false for null or any timeline that is not a ZoneTimeline, so callers can check
		/// first instead of catching the setter's exceptions.
		/// </summary>
		public bool CanSetTimelineDuration(Timeline timeline){
			ZoneTimeline zt = timeline as ZoneTimeline;
			return zt != null && CanModifyZone(zt.Zone);
		}
		public bool CanSetTimelineBeginTime(Timeline timeline){
			ZoneTimeline zt = timeline as ZoneTimeline;
			return zt != null && CanModifyZone(zt.Zone);
		}

		/// <summary>
		/// Batch overload: zones that CanModifyZone rejects are skipped silently rather than
		/// causing an exception. An undo entry is still recorded for each zone that does change.
		/// </summary>
		public void AddAction(IEnumerable<BaseZone> zones, PresentationEvent zoneEvent, Action action){
			if(zones == null)
				throw new ArgumentNullException(nameof(zones));
			if(zoneEvent == null)
				throw new ArgumentNullException(nameof(zoneEvent));
			if(action == null)
				throw new ArgumentNullException(nameof(action));

			BeginUpdate();
			foreach(var zone in zones){
				if(CanModifyZone(zone)){
					ActionCollection col = zone.Events.GetActions(zoneEvent);
					// Count before Add is the index the new action will occupy, and this index is
					// stored in the undo entry.
					int index = col.Count;
					col.Add(action);

					OnActionAdded(zone, zoneEvent, action, index);
				}
			}
			EndUpdate();
		}
		/// <summary>
		/// Shared by both AddAction overloads. It records an Add undo entry keyed by the zone's
		/// path, the event and the index, then marks the designer modified.
		/// </summary>
		private void OnActionAdded(BaseZone zone, PresentationEvent zoneEvent, Action action, int index){
			IServiceProvider services = this;
			IZoneNameResolver resolver = CurrentDesign;
			string path = resolver.GetPath(zone);
			var action2 = new AddRemoveActionUndoAction(AddRemoveUndoState.Add, path,
														zoneEvent, index, action, services);
			AddUndo(action2);
			OnDesignerModified();
		}

		/// <summary>
		/// Single-zone overload: unlike the batch form, a zone that cannot be modified throws
		/// InvalidOperationException.
		/// </summary>
		public void AddAction(BaseZone zone, PresentationEvent zoneEvent, Action action){
			if(zone == null)
				throw new ArgumentNullException(nameof(zone));
			if(zoneEvent == null)
				throw new ArgumentNullException(nameof(zoneEvent));
			if(action == null)
				throw new ArgumentNullException(nameof(action));
			if(!CanModifyZone(zone))
				throw new InvalidOperationException("Unable to modify zone.");

			ActionCollection col = zone.Events.GetActions(zoneEvent);
			int index = col.Count;
			col.Add(action);

			OnActionAdded(zone, zoneEvent, action, index);
		}

		public void RemoveAction(BaseZone zone, PresentationEvent zoneEvent, Action action){
			if(zone == null)
				throw new ArgumentNullException(nameof(zone));
			if(zoneEvent == null)
				throw new ArgumentNullException(nameof(zoneEvent));
			if(action == null)
				throw new ArgumentNullException(nameof(action));
			if(!CanModifyZone(zone))
				throw new InvalidOperationException("Unable to modify zone.");

			ActionCollection col = zone.Events.GetActions(zoneEvent);
			// The position is found before removal so the undo entry can record where the action
			// stood. A missing action throws before anything changes.
			int index = col.IndexOf(action);
			if(index == -1)
				throw new ArgumentException("Action not found in zone action collection.");

			col.RemoveAt(index);

			OnActionRemoved(zone, zoneEvent, action, index);
		}

		private void OnActionRemoved(BaseZone zone, PresentationEvent zoneEvent, Action action, int index){
			IServiceProvider services = this;
			IZoneNameResolver resolver = CurrentDesign;
			string path = resolver.GetPath(zone);
			var action2 = new AddRemoveActionUndoAction(AddRemoveUndoState.Remove, path, zoneEvent, index, action, services);
			AddUndo(action2);
			OnDesignerModified();
		}

		/// <summary>
		/// The index is passed straight to the collection without a range check here. The undo
		/// entry is recorded as an Add at that index, the same kind AddAction records.
		/// </summary>
		public void InsertAction(BaseZone zone, PresentationEvent zoneEvent, Action action, int index){
			if(zone == null)
				throw new ArgumentNullException(nameof(zone));
			if(zoneEvent == null)
				throw new ArgumentNullException(nameof(zoneEvent));
			if(action == null)
				throw new ArgumentNullException(nameof(action));
			if(!CanModifyZone(zone))
				throw new InvalidOperationException("Unable to modify zone.");

			ActionCollection col = zone.Events.GetActions(zoneEvent);
			col.Insert(index, action);

			OnActionInserted(zone, zoneEvent, action, index);
		}

		private void OnActionInserted(BaseZone zone, PresentationEvent zoneEvent, Action action, int index){
			IServiceProvider services = this;
			IZoneNameResolver resolver = CurrentDesign;
			string path = resolver.GetPath(zone);
			var addUndo = new AddRemoveActionUndoAction(AddRemoveUndoState.Add, path, zoneEvent, index, action, services);
			AddUndo(addUndo);
			OnDesignerModified();
		}

		public void ReplaceAction(BaseZone zone, PresentationEvent zoneEvent, Action originalAction, Action newAction){
			if(zone == null)
				throw new ArgumentNullException(nameof(zone));
			if(zoneEvent == null)
				throw new ArgumentNullException(nameof(zoneEvent));
			if(originalAction == null)
				throw new ArgumentNullException(nameof(originalAction));
			if(newAction == null)
				throw new ArgumentNullException(nameof(newAction));
			if(!CanModifyZone(zone))
				throw new InvalidOperationException("Unable to modify zone.");

			ActionCollection col = zone.Events.GetActions(zoneEvent);
			// The replacement goes into the same slot, so action order is kept. A missing original
			// throws ApplicationException, not ArgumentException as in RemoveAction.
			int index = col.IndexOf(originalAction);
			if(index == -1)
				throw new ApplicationException("Action not found.");
			col[index] = newAction;

			OnActionReplaced(zone, zoneEvent, originalAction, newAction, index);
		}

		/// <summary>
		/// Records both the original and the new action with the slot index, so one undo entry
		/// covers the swap.
		/// </summary>
		private void OnActionReplaced(BaseZone zone, PresentationEvent presEvent, Action originalAction,
									  Action newAction, int index){
			IServiceProvider services = this;
			IZoneNameResolver resolver = CurrentDesign;
			string path = resolver.GetPath(zone);
			var replaceUndo = new ReplaceActionUndoAction(path, presEvent, index, originalAction, newAction, services);
			AddUndo(replaceUndo);
			OnDesignerModified();
		}

		/// <summary>
		/// If the event manager's owner is not a BaseZone, owner is null and the called method
		/// throws ArgumentNullException. The same holds for the other three explicit members below.
		/// </summary>
		void IActionManager.AddAction(EventManager eventManager, PresentationEvent presentationEvent, Action newAction){
			BaseZone owner = eventManager.Owner as BaseZone;
			AddAction(owner, presentationEvent, newAction);
		}
		void IActionManager.InsertAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction, int index){
			BaseZone owner = eventManager.Owner as BaseZone;
			InsertAction(owner, presentationEvent, currentAction, index);
		}
		void IActionManager.RemoveAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction){
			BaseZone owner = eventManager.Owner as BaseZone;
			RemoveAction(owner, presentationEvent, currentAction);
		}
		void IActionManager.ReplaceAction(EventManager eventManager, PresentationEvent presentationEvent,
										  Action currentAction, Action newAction){
			BaseZone owner = eventManager.Owner as BaseZone;
			ReplaceAction(owner, presentationEvent, currentAction, newAction);
		}

		IActionDialogManager IActionManager.Dialogs => Dialogs;

		/// <summary>
		/// Zones are passed to SendToFront in ascending order of their current z-index, so the zone
		/// that was highest is passed last. Each key holds the z-index from before the move, and
		/// OnZoneArrange records these keys for undo.
		/// </summary>
		public void BringToFront(IEnumerable<BaseZone> zones){
			if(zones == null)
				throw new ArgumentNullException(nameof(zones));

			if(!CanBringForward(zones))
				throw new InvalidOperationException("Unable to bring zones to front.");

			var orderedList = zones.Select(z => new KeyValuePair<int, BaseZone>(Panel.GetZIndex(z), z))
													   .OrderBy(a => a.Key).ToList();

			// CanBringForward has already checked that the sequence is not empty and that all
			// zones share one parent, so First and Parent are safe to use here.
			var parent = GetParent(zones);
			foreach(var item in orderedList)
				parent.SendToFront(item.Value);

			OnZoneArrange( orderedList, ArrangeZoneUndoAction.ArrangeOperation.BringToFront );
			OnDesignerModified();
		}

		/// <summary>
		/// Mirror of BringToFront: zones are ordered by descending z-index before SendToBack, so
		/// the lowest zone is passed last.
		/// </summary>
		public void SendToBack(IEnumerable<BaseZone> zones){
			if(zones == null)
				throw new ArgumentNullException(nameof(zones));

			if(!CanSendBackward(zones))
				throw new InvalidOperationException("Unable to send zones to back.");

			var orderedList = zones.Select(z => new KeyValuePair<int, BaseZone>(Panel.GetZIndex(z), z))
													   .OrderByDescending(a => a.Key).ToList();

			var parent = GetParent(zones);
			foreach(var item in orderedList)
				parent.SendToBack(item.Value);

			OnZoneArrange( orderedList, ArrangeZoneUndoAction.ArrangeOperation.SendToBack );
			OnDesignerModified();
		}

		public void BringForward(IEnumerable<BaseZone> zones){
			if(zones == null)
				throw new ArgumentNullException(nameof(zones));

			if(!CanBringForward(zones))
				throw new InvalidOperationException("Unable to send zones forward.");

			// The OrderBy key selector also tracks the largest z-index as a side effect. ToList
			// forces the ordering to run, so maxIndex is final before it is incremented.
			int maxIndex = int.MinValue;
			var orderedList = zones.Select(z => new KeyValuePair<int, BaseZone>(Panel.GetZIndex(z), z))
				.OrderBy(a => { maxIndex = Math.Max(maxIndex, a.Key); return a.Key; }).ToList();
			// Example: zones at z-index 2 and 5 give maxIndex 5, then 6, and each selected zone is
			// passed to SetIndex with 6.
			maxIndex++; // to move zones forward, need to move index forward.
			var parent = GetParent(zones);
			foreach(KeyValuePair<int, BaseZone> item in orderedList)
				parent.SetIndex(item.Value, maxIndex);

			OnZoneArrange(orderedList, ArrangeZoneUndoAction.ArrangeOperation.BringForward);
			OnDesignerModified();
		}
		public void SendBackward(IEnumerable<BaseZone> zones){
			if(zones == null)
				throw new ArgumentNullException(nameof(zones));

			if(!CanSendBackward(zones))
				throw new InvalidOperationException("Unable to send zones backward.");

			// Same technique as BringForward, but it tracks the smallest z-index. For example,
			// zones at 3 and 1 give minIndex 1, then 0.
			int minIndex = int.MaxValue;
			var orderedList = zones.Select(z => new KeyValuePair<int, BaseZone>(Panel.GetZIndex(z), z))
				.OrderByDescending(a => { minIndex = Math.Min(minIndex, a.Key); return a.Key; }).ToList();
			minIndex--; // to move zones backward, need to move index backward.
			var parent = GetParent(zones);
			foreach(KeyValuePair<int, BaseZone> item in orderedList)
				parent.SetIndex(item.Value, minIndex);

			OnZoneArrange( orderedList, ArrangeZoneUndoAction.ArrangeOperation.SendBackward );
			OnDesignerModified();
		}

		/// <summary>
		/// Converts each pre-move z-index and zone pair into a z-index and path pair for the undo
		/// entry. It then reports a visual tree change rather than a plain designer modification.
		/// </summary>
		private void OnZoneArrange(IEnumerable<KeyValuePair<int, BaseZone>> orderedList, ArrangeZoneUndoAction.ArrangeOperation operation){
			IServiceProvider services = this;
			IZoneNameResolver resolver = CurrentDesign;
			var list = orderedList.Select(k => new KeyValuePair<int, string>(k.Key,resolver.GetPath(k.Value)));
			var undo = new ArrangeZoneUndoAction(list, operation, services);
			AddUndo(undo);
			OnVisualTreeModified(false);
		}

		/// <summary>
		/// Calls First, so it throws on an empty sequence. The public arrange methods call it only
		/// after a Can* check, which returns false for an empty sequence.
		/// </summary>
		private ContainerZone GetParent(IEnumerable<BaseZone> zones){
			return zones.First().Parent;
		}
		/// <summary>
		/// Returns true only when the sequence is non-empty, every zone can be modified, all zones
		/// share one non-null parent, and none is already at the top z-index.
		/// </summary>
		public bool CanBringForward(IEnumerable<BaseZone> zones){
			if(zones != null){

				ContainerZone parent = null;
				foreach(BaseZone zone in zones){
					if(!CanModifyZone(zone))
						return false;

					if(parent == null){
						parent = zone.Parent;
						if(parent == null)
							return false;
					}

					// Make sure we are not working with zones from different parents.
					else if(parent != zone.Parent)
						return false;

					// Find out if we are at the last zone.
					if(Panel.GetZIndex(zone) >= parent.Children.Count - 1)
						return false;
				}

				// We have gone through the zones and it can all move forward.
				if(parent != null)
					return true;
			}

			return false;
		}
		/// <summary>
		/// Same rules as CanBringForward, except the limit is at the bottom: any zone with z-index
		/// 0 or less blocks the move.
		/// </summary>
		public bool CanSendBackward(IEnumerable<BaseZone> zones){
			if(zones != null){
				ContainerZone parent = null;
				foreach(BaseZone zone in zones){
					if(!CanModifyZone(zone))
						return false;
					if(parent == null){
						parent = zone.Parent;
						if(parent == null)
							return false;
					}

					// Make sure we are not working with zones from different parents.
					else if(parent != zone.Parent)
						return false;

					// Find out if we are at the first zone.
					if(Panel.GetZIndex(zone) <= 0)
						return false;
				}

				// We have gone through the zones and it can all move backward.
				if(parent != null)
					return true;
			}

			return false;
		}

		/// <summary>
		/// The valid range is 0 to Children.Count - 1. The snapshot of all siblings is taken before
		/// SetIndex, so the undo entry holds every sibling's previous z-index.
		/// </summary>
		public void SetZoneZIndex(BaseZone zone, int index){
			if(zone == null)
				throw new ArgumentNullException(nameof(zone));

			ContainerZone c = zone.Parent;
			if(index < 0 || index >= c.Children.Count)
				throw new ArgumentOutOfRangeException(nameof(index), index, "Index must be greater than or equal to 0 and less than the current length.");

			int max = int.MinValue;
			var orderedList = c.Children.Select(z => new KeyValuePair<int, BaseZone>(Panel.GetZIndex(z), z))
				.OrderBy(a => { max = Math.Max(max, a.Key); return a.Key; }).ToList();

			c.SetIndex(zone, index);
			OnZoneArrange(orderedList, ArrangeZoneUndoAction.ArrangeOperation.SetIndex);
			OnDesignerModified();
		}

		public bool IsEditing{ get; private set; }

		/// <summary>
		/// Any current edit is ended first. Otherwise CanEditZone, which requires IsEditing to be
		/// false, would reject every zone while another edit is open.
		/// </summary>
		public void BeginEditingZone(BaseZone zone){
			if(zone == null)
				throw new ArgumentNullException(nameof(zone));

			EndEditingZone();
			if(!CanEditZone(zone))
				throw new InvalidOperationException("Unable to edit zone.");

			// Only table and text zones get an editor. Any other zone that passed CanEditZone
			// would still switch into the editing state.
			var t = zone as TableZone;
			var l = zone as TextZone;

			if(t != null)
				BeginEditingZoneInternal(t);
			else if(l != null)
				BeginEditingZoneInternal(l);

			IsEditing = true;
			DesignState = DesignSurfaceState.Editing;
		}
		/// <summary>
		/// Table zones qualify whenever they can be modified. Text zones qualify only when Source
		/// is a local value and is not a Data.Selector. The expression below reads as (Source is
		/// Selector) == false.
		/// </summary>
		public bool CanEditZone(BaseZone zone){
			if(!IsEditing && CanModifyZone(zone)){
				if(zone is TableZone)
					return true;

				var tz = zone as TextZone;
				if(tz != null && PropertyExtensionManager.GetPropertyType(tz, TextZone.SourceProperty) == PropertyType.Local){
					return tz.Source is Daltemex.Presentation.Data.Selector == false;
				}
			}

			return false;
		}

		/// <summary>
		/// Does nothing when no edit is open. The text editor is checked before the table editor,
		/// and EndEdit(true) is called on whichever one is editing. The designer is marked modified
		/// only when one of them was actually editing.
		/// </summary>
		public void EndEditingZone(){
			if(IsEditing){

				// IsEditing is cleared before the editors are closed, so a nested call back into
				// EndEditingZone during EndEdit finds nothing to do.
				IsEditing = false;
				if(_TextZoneEditor != null && _TextZoneEditor.IsEditing){
					_TextZoneEditor.EndEdit(true);
					OnDesignerModified();
				}
				else if(_TableZoneEditor != null && _TableZoneEditor.IsEditing){
					_TableZoneEditor.EndEdit(true);
					OnDesignerModified();
				}

				DesignState = DesignSurfaceState.Selection;
				_currentDesign.CurrentEditor = null;
				OnCurrentEditorChanged();
			}
		}
	}
}
