/*
 * Keeps the timeline panel's state in step with the timeline manager's current design, and turns
 * panel gestures into edits on that design. When the manager switches design, the handler copies
 * the design's time, zoom, sort and begin time into dependency properties. While it does so,
 * _IgnoreUpdate stops the change callbacks from writing those values back. Selection is mirrored
 * both ways between the manager's timeline collection and SelectedTimelines, and
 * _UpdatingSelection breaks the loop between the two directions. Drag methods convert pixel deltas
 * into seconds using Resolution and SecondDefaultWidth, snap them to the ruler scale and clamp
 * them before applying them to the adapters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Daltemex.Controls.Commands;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	/// Provides a logical view model for the timeline that is to be used in a ribbon.
	/// </summary>
	public sealed class TimelineViewModel : DependencyObject
	{
		/// <summary>
		/// Identifies the <see cref="Timelines"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TimelinesProperty;
		
		/// <summary>
		/// Identifies the <see cref="CurrentTime"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CurrentTimeProperty;

		/// <summary>
		/// Identifies the <see cref="EndTime"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EndTimeProperty;

		/// <summary>
		/// Identifies the <see cref="SelectedTimelines"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedTimelinesProperty;

		/// <summary>
		/// Identifies the <see cref="Resolution"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ResolutionProperty;

		/// <summary>
		/// Identifies the <see cref="TimelineSorter"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TimelineSorterProperty;

		/// <summary>
		/// Identifies the <see cref="SortOrder"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SortOrderProperty;

		/// <summary>
		/// Identifies the <see cref="SortDirection"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SortDirectionProperty;
		
		/// <summary>
		/// Identifies the <see cref="BeginTime"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BeginTimeProperty;

		/// <summary>
		/// Identifies the <see cref="GroupTimeline"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty GroupTimelineProperty;

		/// <summary>
		/// Write keys for the three read-only properties; only this class can set them, through the
		/// private setters.
		/// </summary>
		private static readonly DependencyPropertyKey TimelinesPropertyKey;
		private static readonly DependencyPropertyKey TimelineSorterPropertyKey;
		private static readonly DependencyPropertyKey BeginTimePropertyKey;		

		/// <summary>
		/// Default second width.
		/// </summary>
		public const double SecondDefaultWidth = 10;

		/// <summary>
		/// Service that owns the designs, the selection collection, the clock controller and the
		/// dialogs; set once by the constructor.
		/// </summary>
		private ITimelineManager _Manager;

		private Designer _CurrentDesigner;
		/// <summary>
		/// Re-entrancy guard for two-way selection sync: an update in either direction sets it so
		/// the change it causes on the other side is not echoed back.
		/// </summary>
		private bool _UpdatingSelection;
		/// <summary>
		/// True only while manager_CurrentDesignChanged loads values, so the change callbacks do
		/// not write them back into the design or mark it modified.
		/// </summary>
		private bool _IgnoreUpdate;

		/// <summary>
		/// Gets the timelines in the layout.
		/// </summary>
		public IEnumerable<TimelineAdapter> Timelines
		{
			get { return (IEnumerable<TimelineAdapter>) GetValue(TimelinesProperty); }
			private set { SetValue(TimelinesPropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets the current time in the layout.
		/// </summary>
		public TimeSpan CurrentTime
		{
			get { return (TimeSpan)GetValue(CurrentTimeProperty); }
			set { SetValue(CurrentTimeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the end time of the canvas.
		/// </summary>
		public TimeSpan EndTime
		{
			get { return (TimeSpan)GetValue(EndTimeProperty); }
			set { SetValue(EndTimeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the currently selected timelines in the layout.
		/// </summary>
		public IList SelectedTimelines
		{
			get { return (IList) GetValue(SelectedTimelinesProperty); }
			set { SetValue(SelectedTimelinesProperty, value); }
		}

		/// <summary>
		/// Gets the group timeline.
		/// </summary>
		public TimelineAdapter GroupTimeline
		{
			get { return (TimelineAdapter) GetValue(GroupTimelineProperty); }
			private set { SetValue(GroupTimelineProperty, value); }
		}

		/// <summary>
		/// Gets or sets the resolution zoom of the timelines.
		/// </summary>
		public double Resolution
		{
			get { return (double) GetValue(ResolutionProperty); }
			set { SetValue(ResolutionProperty, value); }
		}

		/// <summary>
		/// Gets the comparer to use when sorting the timelines / items.
		/// </summary>
		public IListSorter TimelineSorter
		{
			get { return (IListSorter) GetValue(TimelineSorterProperty); }
			private set { SetValue(TimelineSorterPropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets the sorting order in which the TimelineSorter sorts.
		/// </summary>
		public ZoneSortOrder SortOrder
		{
			get { return (ZoneSortOrder) GetValue(SortOrderProperty); }
			set { SetValue(SortOrderProperty, value); }
		}

		/// <summary>
		/// Gets or sets the sorting direction the TimelineSorter sorts.
		/// </summary>
		public ListSortDirection SortDirection
		{
			get { return (ListSortDirection) GetValue(SortDirectionProperty); }
			set { SetValue(SortDirectionProperty, value); }
		}

		/// <summary>
		/// Gets or sets the start time of the layout.
		/// </summary>
		public TimeSpan BeginTime
		{
			get { return (TimeSpan) GetValue(BeginTimeProperty); }
			private set { SetValue(BeginTimePropertyKey, value); }
		}
		
		/// <summary>
		/// Gets the lock all command.
		/// </summary>
		/// <value>The lock all command.</value>
		public ICommand LockAllCommand { get; private set; }

		/// <summary>
		/// Gets the hide all command.
		/// </summary>
		/// <value>The hide all command.</value>
		public ICommand HideAllCommand { get; private set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether timeline list sorting should
		/// automatically refresh whenever a zone / zone group is added or renamed.
		/// </summary>
		public bool AutoRefreshTimelineListSorting { get; set; }

		/// <summary>
		/// Gets the end zone name / zone group name edit.
		/// </summary>
		/// <value>The end edit command.</value>
		public ICommand EndEditCommand
		{
			get
			{
				return _EndEditCommand;
			}
		}

		/// <summary>
		/// Occurs when the visual tree build has been modified for the selected timeline design.
		/// </summary>
		public event EventHandler VisualTreeModified;

		/// <summary>
		/// Initializes a new instance of the <see cref="TimelineViewModel"/> class.
		/// </summary>
		/// <param name="manager">Timeline service the view model is to represent.</param>
		public TimelineViewModel(ITimelineManager manager)
		{
			// Three manager events drive this view model: design switches, selection changes and
			// visual tree rebuilds.
			_Manager = manager;
			manager.CurrentDesignChanged += manager_CurrentDesignChanged;
			manager.SelectedTimelines.CollectionChanged += SelectedItems_CollectionChanged;
			manager.VisualTreeModified += Manager_VisualTreeModified;

			// HideAll and LockAll toggle state across the tree; EndEditCommand passes its bool as
			// the accept flag of StopNameEdit.
			HideAllCommand = new DelegateCommand<object>(o => HideAll());
			LockAllCommand = new DelegateCommand<object>(o => LockAll());
			_EndEditCommand = new DelegateCommand<bool>(accept => StopNameEdit(accept));
		}
		
		/// <summary>
		/// Registers every dependency property. The read-only ones are registered through keys, and
		/// their public identifiers are read from those keys at the end, so those assignments must
		/// follow the key registrations.
		/// </summary>
		static TimelineViewModel()
		{
			GroupTimelineProperty = DependencyProperty.Register(
				"GroupTimeline",
				typeof(TimelineAdapter),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(null));

			TimelinesPropertyKey = DependencyProperty.RegisterReadOnly(
				"Timelines",
				typeof(IEnumerable<TimelineAdapter>),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(null));

			// CurrentTime rejects negative values through its validation callback, and each
			// accepted change is pushed to the design and the clock.
			CurrentTimeProperty = DependencyProperty.Register(
				"CurrentTime",
				typeof(TimeSpan),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(TimeSpan.Zero, CurrentTimePropertyChanged),
				CurrentTimePropertyValidation);

			EndTimeProperty = DependencyProperty.Register(
				"EndTime",
				typeof(TimeSpan),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(TimeSpan.Zero, EndTimePropertyChanged),
				EndTimePropertyValidation);

			SelectedTimelinesProperty = DependencyProperty.Register(
				"SelectedTimelines",
				typeof(IList),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(null, SelectedTimelinesPropertyChanged));

			ResolutionProperty = DependencyProperty.Register(
				"Resolution",
				typeof(double),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(1d, ResolutionPropertyChanged));

			// This default comparer instance is the metadata default, so every view model shares
			// it until UpdateSortOrder assigns a new sorter.
			TimelineSorterPropertyKey = DependencyProperty.RegisterReadOnly(
				"TimelineSorter",
				typeof(IListSorter),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(new ZOrderComparer() { SortDirection = ListSortDirection.Ascending }));

			SortOrderProperty = DependencyProperty.Register(
				"SortOrder",
				typeof(ZoneSortOrder),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(ZoneSortOrder.ZOrder, SortOrderPropertyChanged));

			SortDirectionProperty = DependencyProperty.Register(
				"SortDirection",
				typeof(ListSortDirection),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(ListSortDirection.Ascending, SortDirectionPropertyChanged));

			BeginTimePropertyKey = DependencyProperty.RegisterReadOnly(
				"BeginTime",
				typeof(TimeSpan),
				typeof(TimelineViewModel),
				new UIPropertyMetadata(TimeSpan.Zero));
			
			// Public identifiers of the read-only properties come from their keys; GetValue uses
			// these, SetValue uses the keys.
			TimelinesProperty = TimelinesPropertyKey.DependencyProperty;
			TimelineSorterProperty = TimelineSorterPropertyKey.DependencyProperty;
			BeginTimeProperty = BeginTimePropertyKey.DependencyProperty;
		}

		/// <summary>
		/// Minimum duration of a timeline.
		/// </summary>
		public readonly TimeSpan MinDuration = TimeSpan.FromSeconds(0.1);
		/// <summary>
		/// Command created in the constructor and exposed through EndEditCommand.
		/// </summary>
		private DelegateCommand<bool> _EndEditCommand;
		/// <summary>
		/// Adapter whose name is being edited; null when no edit is open. StopNameEdit clears it
		/// only after the name is committed.
		/// </summary>
		private TimelineAdapter _CurrentAdapterInEdit;

		private static bool EndTimePropertyValidation(object value)
		{
			if (value is TimeSpan)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// WPF rejects a value for which this returns false, so setting CurrentTime to a negative
		/// span throws instead of storing it.
		/// </summary>
		private static bool CurrentTimePropertyValidation(object value)
		{
			if (value is TimeSpan)
			{
				return ((TimeSpan)value).TotalSeconds >= 0;
			}

			return false;
		}

		/// <summary>
		/// Unhooks the old root before replacing _CurrentDesigner, otherwise sort refreshes would
		/// keep firing for a design that is no longer shown.
		/// </summary>
		private void manager_CurrentDesignChanged(object sender, EventArgs e)
		{
			if (_CurrentDesigner != null && _CurrentDesigner.RootTimeline != null)
			{
				_CurrentDesigner.RootTimeline.SortingPropertyHasChanged -= RootTimeline_SortingPropertyHasChanged;
			}

			_CurrentDesigner = _Manager.CurrentDesign;
			// While the flag is set, the property callbacks still run, so the clock is positioned
			// and the sorter rebuilt, but nothing is written into the design.
			_IgnoreUpdate = true;
			
			try
			{
				if (_CurrentDesigner != null)
				{
					// Timelines always holds just the root adapter; child adapters are reached
					// through its Children.
					Timelines = new TimelineAdapter[] { _CurrentDesigner.RootTimeline };

					if (_CurrentDesigner.RootTimeline != null)
					{
						_CurrentDesigner.RootTimeline.SortingPropertyHasChanged += RootTimeline_SortingPropertyHasChanged;
					}

					CurrentTime = _CurrentDesigner.CurrentTime;
					Resolution = _CurrentDesigner.TimelineZoom;
					SortOrder = _CurrentDesigner.SortOrder;
					SortDirection = _CurrentDesigner.SortDirection;
					BeginTime = _CurrentDesigner.BeginTime;
				}
				else
				{
					// With no design, the properties fall back to neutral values; the finally
					// block resets the flag even if a setter throws.
					Timelines = null;
					CurrentTime = TimeSpan.Zero;
					Resolution = 1;
					SortOrder = ZoneSortOrder.ZOrder;
					SortDirection = ListSortDirection.Descending;
					BeginTime = TimeSpan.Zero;
				}
			}
			finally
			{
				_IgnoreUpdate = false;
			}
		}

		/// <summary>
		/// Rebuilds the sorter when a property that the active sort order depends on changes, and
		/// only if AutoRefreshTimelineListSorting is on.
		/// </summary>
		private void RootTimeline_SortingPropertyHasChanged(object sender, PropertyChangedEventArgs e)
		{
			// A Name change matters only for alphabetical order, and a ZIndex change only for Z
			// order; ZoneType order is never refreshed here. The name match ignores case.
			if (AutoRefreshTimelineListSorting && string.Compare(e.PropertyName, "Name", StringComparison.InvariantCultureIgnoreCase) == 0 &&
				SortOrder == ZoneSortOrder.Alphabetical)
			{
				// UpdateSortOrder also marks the design modified when not loading, so an automatic
				// refresh flags the design as changed.
				UpdateSortOrder(SortOrder);
			}

			if (AutoRefreshTimelineListSorting && string.Compare(e.PropertyName, "ZIndex", StringComparison.InvariantCultureIgnoreCase) == 0 &&
				SortOrder == ZoneSortOrder.ZOrder)
			{
				UpdateSortOrder(SortOrder);
			}
		}

		/// <summary>
		/// Rebuilds each adapter's tree before raising VisualTreeModified, so subscribers see the
		/// updated children. Nothing happens when no design is loaded.
		/// </summary>
		private void Manager_VisualTreeModified(object sender, EventArgs e)
		{
			if (Timelines != null)
			{
				foreach (TimelineAdapter timelineAdapter in Timelines)
				{
					timelineAdapter.UpdateTimelineTree();
				}

				var visualTreeModified = VisualTreeModified;
				if (visualTreeModified != null)
				{
					visualTreeModified(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Toggles visibility of every adapter below the root; the root itself is left untouched.
		/// </summary>
		private void HideAll()
		{
			if (_CurrentDesigner != null)
			{
				// If any adapter is visible, all are hidden; only when all are already hidden are
				// they all shown again.
				bool newValue = GetAllAdapters(_CurrentDesigner.RootTimeline).Any(t => t.Visible);
				// The changes are wrapped in BeginUpdate and EndUpdate on the manager so they are
				// applied as one batch.
				_Manager.BeginUpdate();
				
				foreach (var t in GetAllAdapters(_CurrentDesigner.RootTimeline))
				{
					t.Visible = !newValue;
				}

				_Manager.EndUpdate();
			}
		}

		/// <summary>
		/// Depth-first, pre-order walk over all descendants of root, lazily yielded; root itself is
		/// not included.
		/// </summary>
		private static IEnumerable<TimelineAdapter> GetAllAdapters(TimelineAdapter root)
		{
			foreach (var child in root.Children)
			{
				yield return child;

				foreach (var descendant in GetAllAdapters(child))
				{
					yield return descendant;
				}
			}
		}

		/// <summary>
		/// Unlike HideAll, the root adapter is included, so the canvas is locked together with its
		/// zones.
		/// </summary>
		private void LockAll()
		{
			if (_CurrentDesigner != null)
			{
				var allDescendants = new [] { _CurrentDesigner.RootTimeline }
					.Concat(GetAllAdapters(_CurrentDesigner.RootTimeline)).ToList();

				// If any adapter is unlocked, all get locked; if all are locked, all get unlocked.
				bool newValue = allDescendants.Any(t => !t.IsLocked);
				_Manager.BeginUpdate();
				
				foreach (var t in allDescendants)
				{
					t.IsLocked = newValue;
				}

				_Manager.EndUpdate();
			}
		}

		/// <summary>
		/// Manager-side selection changes flow into the adapters and SelectedTimelines; the event
		/// arguments are ignored and the whole selection is rebuilt.
		/// </summary>
		private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateTimelineAdapterSelection(_Manager.SelectedTimelines);
		}

		private void EnsureCurrentTimeCorrectness()
		{
			EnsureCurrentTimeCorrectness(SelectedTimelines.OfType<TimelineAdapter>());
		}

		/// <summary>
		/// Clamps CurrentTime into the span covered by the selected timelines, measured in absolute
		/// canvas time. For example, with one selection from 2 s to 5 s and another from 4 s to 9
		/// s, 1 s becomes 2 s and 10 s becomes 9 s minus one tick.
		/// </summary>
		private void EnsureCurrentTimeCorrectness(IEnumerable<TimelineAdapter> selectedTimelines)
		{
			// An empty selection skips the clamp, so CurrentTime is kept as is.
			if (selectedTimelines.FirstOrDefault() != null)
			{
				// Verify the CurrentTime is within the TimeRange of the TimelineGroup
				var begin = TimeSpan.MaxValue;
				// The extremes start at the opposite ends of TimeSpan, so the first selected
				// timeline always replaces both.
				var end = TimeSpan.MinValue;

				foreach (var selectedTimeline in selectedTimelines)
				{
					var timelineBegin = GetActualCanvasBeginTime(selectedTimeline);

					if (timelineBegin < begin)
					{
						begin = timelineBegin;
					}

					var timelineEnd = GetActualCanvasEndTime(selectedTimeline);

					if (timelineEnd > end)
					{
						end = timelineEnd;
					}
				}

				if (CurrentTime < begin)
				{
					CurrentTime = begin;
				}
				else if (CurrentTime > end)
				{
					// The end itself is excluded: the time lands one tick before the latest end.
					CurrentTime = end - TimeSpan.FromTicks(1);
				}
			}

			#region Reset CurrentTime when the layout holds no zones
			// A layout with no children always ends with CurrentTime at zero, whatever the clamp
			// above produced.
			if(_Manager != null && _Manager.RootContainer != null)
			{
				if(_Manager.RootContainer.Children == null || _Manager.RootContainer.Children.Count == 0)
				{
					CurrentTime = TimeSpan.Zero;
				}
			}
			#endregion
		}

		/// <summary>
		/// Absolute begin time is the adapter's own BeginTime plus that of every ancestor; for
		/// example, 1 s inside a parent at 3 s under a root at 0 s gives 4 s.
		/// </summary>
		private static TimeSpan GetActualCanvasBeginTime(TimelineAdapter adapter)
		{
			var timelineBegin = adapter.BeginTime;
			
			if (adapter.Parent != null)
			{
				return timelineBegin + GetActualCanvasBeginTime(adapter.Parent);
			}

			return timelineBegin;
		}

		/// <summary>
		/// Absolute end time is the absolute begin time plus the adapter's own duration.
		/// </summary>
		private static TimeSpan GetActualCanvasEndTime(TimelineAdapter adapter)
		{
			return adapter.Duration + GetActualCanvasBeginTime(adapter);
		}

		/// <summary>
		/// Stores the zoom in the design. There is no _IgnoreUpdate check here, so during a design
		/// switch the design receives its own value back.
		/// </summary>
		private static void ResolutionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = d as TimelineViewModel;

			if (viewModel._CurrentDesigner != null)
			{
				viewModel._CurrentDesigner.TimelineZoom = (double)e.NewValue;
			}
		}

		private static void CurrentTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = d as TimelineViewModel;
			viewModel.UpdateCurrentTime((TimeSpan)e.NewValue);
		}

		private static void EndTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = d as TimelineViewModel;
			viewModel.UpdateEndTime((TimeSpan)e.NewValue);
		}

		/// <summary>
		/// A null list is treated as an empty selection, and entries that are not TimelineAdapter
		/// are ignored before the manager is updated.
		/// </summary>
		private static void SelectedTimelinesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = d as TimelineViewModel;
			var newValue = (IList)e.NewValue;

			if (newValue == null)
			{
				viewModel.UpdateTimelineSelection(new TimelineAdapter[] { }); 
			}
			else
			{
				viewModel.UpdateTimelineSelection(newValue.OfType<TimelineAdapter>());
			}
		}

		private static void SortOrderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = d as TimelineViewModel;
			viewModel.UpdateSortOrder((ZoneSortOrder)e.NewValue);
		}

		private static void SortDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = d as TimelineViewModel;
			viewModel.UpdateSortDirection((ListSortDirection)e.NewValue);
		}

		/// <summary>
		/// The design's time is kept in sync only outside a design switch, but the clock is
		/// positioned in both cases, so loading a design also moves the clock.
		/// </summary>
		private void UpdateCurrentTime(TimeSpan timeSpan)
		{
			if (_CurrentDesigner != null &&
				!_IgnoreUpdate)
			{
				_CurrentDesigner.CurrentTime = timeSpan;
			}
			_Manager.ClockController.PositionClock(timeSpan);
		}

		private void UpdateEndTime(TimeSpan timeSpan)
		{
			if (_CurrentDesigner != null &&
				!_IgnoreUpdate)
			{
				_CurrentDesigner.EndTime = timeSpan;
			}
		}

		/// <summary>
		/// The design is updated and marked modified, then the sorter is rebuilt because each
		/// comparer receives its direction only when it is created.
		/// </summary>
		private void UpdateSortDirection(ListSortDirection listSortDirection)
		{
			if (_CurrentDesigner != null &&
				!_IgnoreUpdate)
			{
				_CurrentDesigner.SortDirection = listSortDirection;
				_CurrentDesigner.IsModified = true;
			}

			// Changing only the direction builds a new comparer of the current sort order, which
			// takes the new direction.
			if (TimelineSorter != null)
			{
				UpdateSortOrder(SortOrder);
			}
			else
			{
				UpdateSortOrder(SortOrder);
			}
		}

		/// <summary>
		/// Persists the order in the design outside a design switch, then assigns a new comparer
		/// with the current SortDirection. The new instance changes TimelineSorter, which raises
		/// change notification for bindings. An order with no case here leaves the old sorter in
		/// place.
		/// </summary>
		private void UpdateSortOrder(ZoneSortOrder zoneSortOrder)
		{
			if (_CurrentDesigner != null &&
				!_IgnoreUpdate)
			{
				_CurrentDesigner.SortOrder = zoneSortOrder;
				_CurrentDesigner.IsModified = true;
			}

			switch (zoneSortOrder)
			{
				case ZoneSortOrder.Alphabetical:
					TimelineSorter = new AlphabeticalComparer { SortDirection = SortDirection };
					break;
				case ZoneSortOrder.ZoneType:
					TimelineSorter = new ZoneTypeComparer() { SortDirection = SortDirection };
					break;
				case ZoneSortOrder.ZOrder:
					TimelineSorter = new ZOrderComparer() { SortDirection = SortDirection };
					break;
			}
		}

		/// <summary>
		/// Rebuilds the adapter selection from the manager's timelines: it clears every IsSelected
		/// flag, then searches the tree for each timeline. Timelines without a matching adapter are
		/// dropped.
		/// </summary>
		private void UpdateTimelineAdapterSelection(IList<Timeline> selectedTimelines)
		{
			if (!_UpdatingSelection)
			{
				try
				{
					_UpdatingSelection = true;
					var newSelectedTimelines = new List<TimelineAdapter>(selectedTimelines.Count);

					if (_CurrentDesigner != null)
					{
						// Clearing first means SelectTimeline sees every adapter as unselected, so
						// each match is both flagged and added to the list.
						ClearAllSelected(_CurrentDesigner.RootTimeline);

						foreach (var timeline in selectedTimelines)
						{
							SelectTimeline(_CurrentDesigner.RootTimeline, timeline, true, newSelectedTimelines);
						}
					}

					// This set triggers SelectedTimelinesPropertyChanged, but _UpdatingSelection
					// is still true, so nothing is written back to the manager.
					SelectedTimelines = newSelectedTimelines;
					EnsureCurrentTimeCorrectness(newSelectedTimelines);
				}
				finally
				{
					_UpdatingSelection = false;
				}
				// Any open name edit is committed after every selection change; it runs outside
				// the guard.
				StopNameEdit(true);
			}
		}

		/// <summary>
		/// Recursively clears IsSelected on the adapter and all its descendants.
		/// </summary>
		private static void ClearAllSelected(TimelineAdapter adapter)
		{
			adapter.IsSelected = false;

			foreach (var child in adapter.Children)
			{
				ClearAllSelected(child);
			}
		}

		/// <summary>
		/// Depth-first search for the adapter wrapping timeline, matched by reference. It sets
		/// IsSelected on the match and adds or removes it from the list only when the flag actually
		/// changes, then returns true so the search stops at the first match.
		/// </summary>
		private static bool SelectTimeline(TimelineAdapter startingAdapter, Timeline timeline, bool selection, IList<TimelineAdapter> selectedTimelines)
		{
			if (Object.ReferenceEquals(startingAdapter.Timeline, timeline))
			{
				if (startingAdapter.IsSelected != selection)
				{
					startingAdapter.IsSelected = selection;

					if (selection)
					{
						selectedTimelines.Add(startingAdapter);
					}
					else
					{
						selectedTimelines.Remove(startingAdapter);
					}
				}

				return true;
			}
			
			foreach (var child in startingAdapter.Children)
			{
				if (SelectTimeline(child, timeline, selection, selectedTimelines))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Writes the view-side selection into the manager collection; the CollectionChanged events
		/// this raises reach UpdateTimelineAdapterSelection but stop at the guard.
		/// </summary>
		private void UpdateTimelineSelection(IEnumerable<TimelineAdapter> selectedTimelineAdapters)
		{
			if (!_UpdatingSelection)
			{
				try
				{
					_UpdatingSelection = true;

					// The manager's selection is fully replaced, not merged with the previous one.
					_Manager.SelectedTimelines.Clear();

					foreach (var selectedTimelineAdapter in selectedTimelineAdapters)
					{
						_Manager.SelectedTimelines.Add(selectedTimelineAdapter.Timeline);
					}
				}
				finally
				{
					_UpdatingSelection = false;
				}
				StopNameEdit(true);
			}
		}

		/// <summary>
		/// Changes the ZIndex of the zone encapsulated by the specified zone timeline.
		/// </summary>
		/// <param name="zoneTimeline">Zone timeline.</param>
		/// <param name="index">Index.</param>
		public void SetZoneZIndex(ZoneTimeline zoneTimeline, int index)
		{
			_Manager.SetZoneZIndex(zoneTimeline.Zone, index);
		}

		/// <summary>
		/// Updates the current time.
		/// </summary>
		/// <param name="x">The x.</param>
		public void UpdateTime(double x)
		{
			// Moves CurrentTime to a pixel position on the ruler. Pixels become seconds by
			// dividing by Resolution times the default second width; for example, 50 px at
			// Resolution 2 is 2.5 s after BeginTime, before snapping.
			if (_CurrentDesigner != null &&
				!_IgnoreUpdate)
			{
				var timeChange = SnapTimeChange(BeginTime, x / (Resolution * SecondDefaultWidth));
				var newValue = BeginTime + TimeSpan.FromSeconds(timeChange);

				// The result is clamped to the range from zero to the root timeline's duration.
				if (newValue.TotalSeconds < 0)
				{
					newValue = TimeSpan.FromSeconds(0);
				}
				else if (newValue >= _CurrentDesigner.RootTimeline.Duration)
				{
					newValue = _CurrentDesigner.RootTimeline.Duration;
				}

				// The comparison avoids setting an unchanged value, so the clock is not
				// repositioned needlessly.
				if (newValue != CurrentTime)
				{
					CurrentTime = newValue;
				}
			}
		}

		/// <summary>
		/// Updates the begin time.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public void UpdateBeginTime(double offset)
		{
			// Converts a horizontal scroll offset in pixels into the time shown at the left edge;
			// for example, 300 px at Resolution 1.5 gives 20 s.
			BeginTime = TimeSpan.FromSeconds(offset / (Resolution * SecondDefaultWidth));
		}

		/// <summary>
		/// Handles a double-click on the timelines by showing the matching properties dialog.
		/// </summary>
		public void TimelineDblClicked()
		{
			// With a selection, the zone dialog opens only if at least one zone is selected and
			// none is locked; with no selection, the layout dialog opens.
			if (_Manager.SelectedTimelines.Count > 0)
			{
				if (_Manager.SelectedZones.Count > 0 && !_Manager.SelectedZones.Any(z => z.IsLocked))
				{
					_Manager.Dialogs.ShowPropertyDialog(_Manager.SelectedZones);
				}
			}
			else
			{
				_Manager.Dialogs.ShowLayoutPropertiesDialog();
			}
		}

		/// <summary>
		/// Starts editing the name of the timeline;
		/// </summary>
		public void BeginEditName()
		{
			// Editing starts only for exactly one selected adapter that is neither locked nor the
			// canvas; the adapter is remembered so StopNameEdit can commit it.
			if (_CurrentDesigner != null && SelectedTimelines.Count == 1)
			{
				var timeline = SelectedTimelines[0] as TimelineAdapter;

				if (timeline != null && !timeline.IsLocked && !timeline.IsCanvas)
				{
					timeline.InEditMode = true;
					_CurrentAdapterInEdit = timeline;
				}
			}
		}

		/// <summary>
		/// Ends the open name edit. If the adapter rejects the name, the edit stays open, and the
		/// adapter is reselected and put back into edit mode.
		/// </summary>
		private void StopNameEdit(bool accept)
		{
			if (_CurrentAdapterInEdit != null)
			{
				// CommitName decides success; only on success is the edit state cleared and the
				// remembered adapter released.
				if (_CurrentAdapterInEdit.CommitName(accept))
				{
					_CurrentAdapterInEdit.InEditMode = false;
					_CurrentAdapterInEdit.ErrorMessage = null;
					_CurrentAdapterInEdit = null;
				}
				else
				{
					// The retry is queued on the dispatcher, so it runs after the current handler
					// returns. The adapter is passed as an argument, so the action works on the
					// adapter that failed even though the field can change.
					Dispatcher.BeginInvoke(new Action<TimelineAdapter>(t =>
						{
							// Reselecting only when needed avoids another round of selection sync,
							// which would call StopNameEdit again.
							if (SelectedTimelines.Count != 1 || SelectedTimelines[0] as TimelineAdapter != t)
							{
								SelectedTimelines = new TimelineAdapter[] { t };
							}
							BeginEditName();
						}), _CurrentAdapterInEdit);
				}
			}
		}

		/// <summary>
		/// Handles the end of a timeline drag.
		/// </summary>
		public void TimelineDragEnded()
		{
			// Closes the batch opened by TimelineDragStarted, rebuilds the clock from the new
			// timings, then clamps CurrentTime to the selected timelines.
			_Manager.EndUpdate();
			_Manager.ClockController.RecreateClock();
			EnsureCurrentTimeCorrectness();
		}

		/// <summary>
		/// Updates the end time.
		/// </summary>
		public void UpdateEndTime()
		{
			try
			{
				// Max throws when Timelines is null or empty; the catch then leaves EndTime at its
				// previous value.
				EndTime = Timelines.Max(f => f.Duration);
			}
			catch (Exception)
			{
				//Ignore this error
			}
		}

		/// <summary>
		/// Handles the begin of a timeline drag.
		/// </summary>
		public void TimelineDragStarted()
		{
			// Opens the manager batch that TimelineDragEnded closes; the two calls must be paired.
			_Manager.BeginUpdate();
		}

		/// <summary>
		/// Repositions the selected timeline(s) according to the specified change.
		/// </summary>
		/// <param name="selectedTimeline">The selected timeline.</param>
		/// <param name="change">The change.</param>
		public void TimelineDragDelta(TimelineAdapter selectedTimeline, double change)
		{
			// Moves the selected timelines by a pixel delta converted to seconds. The dragged
			// timeline must allow duration changes, and each moved timeline must allow begin time
			// changes.
			var timeChange = change / (Resolution * SecondDefaultWidth);

			if (timeChange != 0 && _Manager.CanSetTimelineDuration(selectedTimeline.Timeline))
			{
				foreach (var timeline in SelectedTimelines.OfType<TimelineAdapter>().Where(t => _Manager.CanSetTimelineBeginTime(t.Timeline)))
				{
					var isChildOfSelected = false;

					// Walks up the ancestors: a timeline whose ancestor is also selected is
					// skipped, because it moves together with that ancestor and would otherwise be
					// shifted twice.
					for (var parent = timeline.Parent; parent != null; parent = parent.Parent)
					{
						if (SelectedTimelines.Contains(parent))
						{
							isChildOfSelected = true;
							break;
						}
					}

					if (!isChildOfSelected)
					{
						UpdateTimelineBeginTimeDrag(timeline, timeChange);
					}
				}
			}
		}

		/// <summary>
		/// Shifts one timeline without changing its duration. Locked timelines and the root are
		/// never moved.
		/// </summary>
		private void UpdateTimelineBeginTimeDrag(TimelineAdapter timeline, double timeChange)
		{
			if (!timeline.IsLocked && timeline != _CurrentDesigner.RootTimeline)
			{
				var oldBeginTime = timeline.BeginTime;
				timeChange = SnapTimeChange(oldBeginTime, timeChange);

				// Only direct children of the root are clamped at zero here; deeper timelines are
				// checked after the maximum is applied.
				if (timeline.Parent == _CurrentDesigner.RootTimeline && oldBeginTime.TotalSeconds + timeChange < 0)
				{
					timeChange = -oldBeginTime.TotalSeconds;
				}
				
				var newBeginTime = TimeSpan.FromSeconds(oldBeginTime.TotalSeconds + timeChange);
				// Keeps the end within MaxDuration; for example, a 4 s timeline moved to 7.5 s
				// with a 10 s maximum is pulled back to 6 s.
				EnsureBeginTimeIsValid(timeline, ref newBeginTime);

				// A begin time that is still negative is discarded, and the timeline stays where
				// it was.
				if (newBeginTime >= TimeSpan.Zero)
				{
					timeline.BeginTime = newBeginTime;
					_Manager.ClockController.RecreateClock();
				}
			}
		}

		/// <summary>
		/// Pulls newBeginTime back so that begin plus duration does not exceed the timeline's
		/// MaxDuration; it never raises the value.
		/// </summary>
		private void EnsureBeginTimeIsValid(TimelineAdapter timeline, ref TimeSpan newBeginTime)
		{
			var maxDuration = timeline.MaxDuration;

			if (newBeginTime + timeline.Duration > maxDuration)
			{
				newBeginTime = maxDuration - timeline.Duration;
			}
		}

		/// <summary>
		/// Repositions the selected timeline(s) begin time according to the specified change.
		/// </summary>
		/// <param name="selectedTimeline">The selected timeline.</param>
		/// <param name="change">The change.</param>
		public void TimelineBeginDragDelta(TimelineAdapter selectedTimeline, double change)
		{
			// Drags the left edges of the selected timelines, using the same permission checks and
			// ancestor skipping as TimelineDragDelta.
			var timeChange = change / (Resolution * SecondDefaultWidth);

			if (timeChange != 0 && _Manager.CanSetTimelineDuration(selectedTimeline.Timeline))
			{
				foreach (var timeline in SelectedTimelines.OfType<TimelineAdapter>().Where(t => _Manager.CanSetTimelineBeginTime(t.Timeline)))
				{
					var isChildOfSelected = false;

					for (var parent = timeline.Parent; parent != null; parent = parent.Parent)
					{
						if (SelectedTimelines.Contains(parent))
						{
							isChildOfSelected = true;
							break;
						}
					}

					if (!isChildOfSelected)
					{
						UpdateTimelineBeginTime(timeline, timeChange);
					}
				}
			}
		}

		/// <summary>
		/// Moves the start while keeping the end fixed: BeginTime rises by the change and Duration
		/// falls by the same amount. Locked timelines and the root are skipped.
		/// </summary>
		private void UpdateTimelineBeginTime(TimelineAdapter timeline, double timeChange)
		{
			if (!timeline.IsLocked && timeline != _CurrentDesigner.RootTimeline)
			{
				var oldBeginTime = timeline.BeginTime;
				var duration = timeline.Duration;

				timeChange = SnapTimeChange(oldBeginTime, timeChange);

				// Clamps so the start does not go below zero, or else so the duration stays at
				// least MinDuration. For example, begin 2 s, duration 3 s and change +3.5 s
				// becomes +2.9 s, giving begin 4.9 s, duration 0.1 s and the same end at 5 s.
				if ((oldBeginTime.TotalSeconds + timeChange) < 0)
				{
					timeChange = -oldBeginTime.TotalSeconds;
				}
				else if ((duration.TotalSeconds - timeChange) < MinDuration.TotalSeconds)
				{
					timeChange = duration.TotalSeconds - MinDuration.TotalSeconds;
				}

				timeline.BeginTime = TimeSpan.FromSeconds(oldBeginTime.TotalSeconds + timeChange);
				timeline.Duration = TimeSpan.FromSeconds(duration.TotalSeconds - timeChange);
				_Manager.ClockController.RecreateClock();
			}
		}

		/// <summary>
		/// Snaps a change so that time plus change lands on a multiple of the ruler step for the
		/// current zoom. For a step of 0.5 s, time 2.3 s and change 1.0 s give 0.7 s, ending at 3.0
		/// s.
		/// </summary>
		private double SnapTimeChange(TimeSpan time, double change)
		{
			var currentScale = TimelineRuler.ScaleAmounts[TimelineRuler.GetScaleIndex(Resolution)] / SecondDefaultWidth;
			// The C# remainder keeps the sign of the dividend, so a negative target also snaps
			// toward zero: time 0.2 s with change −0.5 s gives −0.2 s, ending at 0.
			var snapedChange = change - ((time.TotalSeconds + change) % currentScale);
			return snapedChange;
		}

		/// <summary>
		/// Repositions the selected timeline(s) end time according to the specified change.
		/// </summary>
		/// <param name="selectedTimeline">The selected timeline.</param>
		/// <param name="change">The change.</param>
		public void TimelineDurationDragDelta(TimelineAdapter selectedTimeline, double change)
		{
			// Drags the right edges of the selected timelines. Every moved timeline must allow
			// duration changes, and timelines with a selected ancestor are skipped.
			var timeChange = change / (Resolution * SecondDefaultWidth);

			if (timeChange != 0 && _Manager.CanSetTimelineDuration(selectedTimeline.Timeline))
			{
				foreach (var timeline in SelectedTimelines.OfType<TimelineAdapter>().Where(t => _Manager.CanSetTimelineDuration(t.Timeline)))
				{
					var isChildOfSelected = false;

					for (var parent = timeline.Parent; parent != null; parent = parent.Parent)
					{
						if (SelectedTimelines.OfType<TimelineAdapter>().Contains(parent))
						{
							isChildOfSelected = true;
							break;
						}
					}

					if (!isChildOfSelected)
					{
						UpdateTimelineDuration(timeline, timeChange);
					}
				}
			}
		}

		/// <summary>
		/// Resizes one unlocked timeline, and the root is included. The snap is applied to the
		/// duration value, not to the absolute end time.
		/// </summary>
		private void UpdateTimelineDuration(TimelineAdapter timeline, double timeChange)
		{
			if (!timeline.IsLocked)
			{
				var oldDuration = timeline.Duration;
				timeChange = SnapTimeChange(oldDuration, timeChange);

				var newDuration = TimeSpan.FromSeconds(oldDuration.TotalSeconds + timeChange);
				EnsureDurationIsValid(timeline, ref newDuration);
				timeline.Duration = newDuration;

				// If the root shrinks below CurrentTime, the time is pulled back to the new end,
				// the clock is rebuilt for the shorter length and then positioned there.
				if (timeline == _CurrentDesigner.RootTimeline && CurrentTime > newDuration)
				{
					CurrentTime = newDuration;
					_Manager.ClockController.RecreateClock();
					_Manager.ClockController.PositionClock(newDuration);
				}
			}
		}

		/// <summary>
		/// Clamps a new duration in three steps: first to the space left before MaxDuration, then
		/// to the timeline's own MinDuration, then to the 0.1 s floor. Because the minimum checks
		/// run last, they win when the limits conflict.
		/// </summary>
		private void EnsureDurationIsValid(TimelineAdapter timeline, ref TimeSpan newDuration)
		{
			var minDuration = timeline.MinDuration;
			var maxDuration = timeline.MaxDuration - timeline.BeginTime;

			if (newDuration > maxDuration)
			{
				newDuration = maxDuration;
			}

			if (newDuration < minDuration)
			{
				newDuration = minDuration;
			}

			// The class-wide MinDuration floor applies even when the timeline's own minimum is
			// lower.
			if (newDuration < MinDuration)
			{
				newDuration = MinDuration;
			}
		}
	}
}
