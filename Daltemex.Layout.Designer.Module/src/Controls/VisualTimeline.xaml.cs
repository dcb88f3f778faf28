/*
 * Code-behind for a timeline editor view. It forwards thumb drags, ruler drags, scrolling, drops
 * and name-editing clicks to a TimelineViewModel, and the view model makes the actual time,
 * selection and z-index changes. Two scroll viewers, one for the timeline rows and one for the
 * zone list, are captured when they load. Their vertical offsets are mirrored to each other, and
 * external scroll bars bound to the timeline viewer both show and drive its position. The
 * constructor registers six shared brush pairs as resources before any of this runs.
 */
using DevComponents.WpfControls;
using Daltemex.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Panel = System.Windows.Controls.Panel;

namespace Daltemex.Presentation.Design.Controls
{
   /// <summary>
   /// Interaction logic for VisualTimeline.xaml
   /// </summary>
   public partial class VisualTimeline : UserControl
   {
      private ScrollViewer _TimelineScrollViewer;
      private ScrollViewer _ZoneScrollViewer;
      private readonly IDesignSurfaceZoneManager _Manager;
      private TimelineViewModel _ViewModel;

      public TimelineViewModel ViewModel
      {
         get
         {
            return _ViewModel;
         }
         // Setting the view model also sets DataContext and moves the VisualTreeModified
         // subscription, so at most one model notifies this control.
         set
         {
            if (_ViewModel != null)
            {
               // Detaching the old model first keeps a replaced view model from still calling into
               // this control.
               _ViewModel.VisualTreeModified -= _ViewModel_VisualTreeModified;
            }

            _ViewModel = value;
            this.DataContext = value;

            if (_ViewModel != null)
            {
               _ViewModel.VisualTreeModified += _ViewModel_VisualTreeModified;
            }
         }
      }

      private void _ViewModel_VisualTreeModified(object sender, EventArgs e)
      {
         RefreshTreeItems();
      }


      private void RefreshTreeItems()
      {
      }

      /// <summary>
      /// These two fields remember the element of the last name click and when it happened, so
      /// TextBlock_PreviewMouseLeftButtonUp can detect a slow second click.
      /// </summary>
      private DateTime _LastNameClick;
      private object _LastClick;

      public VisualTimeline()
      {
         InitializeComponent();

         // Resources.Add throws on a duplicate key, so each key may be registered only once per
         // control.
         BuildColorResource(Color.FromArgb(255, 0, 205, 0), "GroupBorderBrush", "GroupBrush");
         BuildColorResource(Color.FromArgb(255, 0, 77, 0), "SelectedGroupBorderBrush", "SelectedGroupBrush");

         BuildColorResource(Color.FromArgb(255, 0, 92, 255), "ZoneBorderBrush", "ZoneBrush");
         BuildColorResource(Color.FromArgb(255, 0, 55, 153), "SelectedZoneBorderBrush", "SelectedZoneBrush");

         BuildColorResource(Color.FromArgb(255, 127, 127, 127), "LockedBorderBrush", "LockedBrush");
         BuildColorResource(Color.FromArgb(255, 62, 62, 62), "SelectedLockedBorderBrush", "SelectedLockedBrush");
      }

      private void BuildColorResource(Color outlineColor, string colorKey, string gradientKey)
      {
         var brush = new SolidColorBrush(outlineColor);
         // The brush is frozen, so it becomes unmodifiable and one instance can safely back both
         // keys and every element that uses them.
         brush.Freeze();

         this.Resources.Add(colorKey, brush);
         this.Resources.Add(gradientKey, brush);
      }

      /// <summary>
      /// Only a TimeSpan of zero or more passes. For example, TimeSpan.Zero passes, -1 s fails, and
      /// null or any other type fails.
      /// </summary>
      private static bool CurrentTimePropertyValidation(object value)
      {
         if (value is TimeSpan)
         {
            var current = (TimeSpan)value;
            return current.TotalSeconds >= 0.0;
         }
         return false;
      }

      /// <summary>
      /// Searches the tree depth-first. It first asks this level's generator for the item's
      /// container, then recurses into each child container. Children that have no generated
      /// container give null and are skipped, so the method returns null when the row is not
      /// realized.
      /// </summary>
      private MultiSelectTreeItem GetTimelineTreeItem(ItemsControl itemsControl, TimelineAdapter timeline)
      {
         if (itemsControl == null)
         {
            return null;
         }

         MultiSelectTreeItem result = itemsControl.ItemContainerGenerator.ContainerFromItem(timeline) as MultiSelectTreeItem;
         if (result == null)
         {
            for (int i = 0; i < itemsControl.Items.Count; i++)
            {
               result = GetTimelineTreeItem(itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ItemsControl, timeline);
               if (result != null)
                  break;
            }
         }
         return result;
      }

      private void TimelineDragEnded(object sender, DragCompletedEventArgs e)
      {
         _ViewModel.TimelineDragEnded();
      }

      private void TimelineDragStarted(object sender, DragStartedEventArgs e)
      {
         var thumb = sender as Thumb;
         var viewModel = thumb.DataContext as TimelineAdapter;

         var treeItem = GetTimelineTreeItem(_TimelineTreeView, viewModel);

         // Returning here skips TimelineDragStarted, but the delta and completed handlers still
         // reach the view model for this drag.
         if (treeItem == null)
         {
            return;
         }

         // Exact equality means Ctrl alone toggles the dragged row's selection, while Ctrl+Shift
         // falls through to the plain branch. Without Ctrl, an unselected row becomes selected and
         // an already selected row keeps the current multi-selection, so the whole selection can
         // be dragged together.
         if (Keyboard.Modifiers == ModifierKeys.Control)
         {
            treeItem.Select(!treeItem.IsSelected);
         }
         else
         {
            if (!viewModel.IsSelected)
            {
               treeItem.Select(true);
            }
         }

         _ViewModel.TimelineDragStarted();
      }

      private void TimelineDragDelta(object sender, DragDeltaEventArgs e)
      {
         // This handler and the next two differ only in which view model method receives the
         // horizontal change. The Thumb's DataContext identifies the row being dragged.
         var thumb = sender as Thumb;
         var viewModel = thumb.DataContext as TimelineAdapter;
         _ViewModel.TimelineDragDelta(viewModel, e.HorizontalChange);
      }

      private void TimelineBeginDragDelta(object sender, DragDeltaEventArgs e)
      {
         var thumb = sender as Thumb;
         var viewModel = thumb.DataContext as TimelineAdapter;
         _ViewModel.TimelineBeginDragDelta(viewModel, e.HorizontalChange);
      }

      private void TimelineDurationDragDelta(object sender, DragDeltaEventArgs e)
      {
         var thumb = sender as Thumb;
         var viewModel = thumb.DataContext as TimelineAdapter;
         _ViewModel.TimelineDurationDragDelta(viewModel, e.HorizontalChange);
      }

      private void ZoneScrollViewerLoaded(object sender, RoutedEventArgs e)
      {
         // TimelineScrollChanged does nothing until both viewers have loaded and been stored.
         _ZoneScrollViewer = sender as ScrollViewer;
      }

      private void TimelineScrollViewerLoaded(object sender, RoutedEventArgs e)
      {
         _TimelineScrollViewer = sender as ScrollViewer;

         // The one-way bindings make each external bar follow the viewer. Maximum tracks the
         // scrollable extent and ViewportSize the visible size, so thumb length and bar value use
         // the same units as the viewer's offsets.
         BindProperties(VerticalScrollBar, RangeBase.MaximumProperty, _TimelineScrollViewer, ScrollViewer.ScrollableHeightProperty);
         BindProperties(VerticalScrollBar, ScrollBar.ViewportSizeProperty, _TimelineScrollViewer, ScrollViewer.ViewportHeightProperty);

         BindProperties(HorizontalScrollBar, RangeBase.MaximumProperty, _TimelineScrollViewer, ScrollViewer.ScrollableWidthProperty);
         BindProperties(HorizontalScrollBar, ScrollBar.ViewportSizeProperty, _TimelineScrollViewer, ScrollViewer.ViewportWidthProperty);
      }

      private void TimelineScrollChanged(object sender, ScrollChangedEventArgs e)
      {
         if (_TimelineScrollViewer != null && _ZoneScrollViewer != null)
         {
            // One handler serves both viewers, and the sender decides the direction. The timeline
            // viewer updates the bars, the zone list's vertical offset and the view model's begin
            // time. The zone viewer only moves the timeline vertically.
            if (_TimelineScrollViewer == sender)
            {
               VerticalScrollBar.Value = _TimelineScrollViewer.VerticalOffset;
               HorizontalScrollBar.Value = _TimelineScrollViewer.HorizontalOffset;

               _ZoneScrollViewer.ScrollToVerticalOffset(_TimelineScrollViewer.VerticalOffset);

               _ViewModel.UpdateBeginTime(_TimelineScrollViewer.HorizontalOffset);
            }
            else
            {
               _TimelineScrollViewer.ScrollToVerticalOffset(_ZoneScrollViewer.VerticalOffset);
            }
         }
      }

      /// <summary>
      /// Each bar action maps to the matching ScrollViewer command. Thumb and end events jump
      /// straight to e.NewValue, which is valid as an offset because Maximum is bound to
      /// ScrollableHeight. This handler needs the timeline viewer to be loaded already.
      /// </summary>
      private void VerticalScroll(object sender, ScrollEventArgs e)
      {
         switch (e.ScrollEventType)
         {
            case ScrollEventType.First:
               _TimelineScrollViewer.ScrollToTop();
               break;
            case ScrollEventType.LargeDecrement:
               _TimelineScrollViewer.PageUp();
               break;
            case ScrollEventType.LargeIncrement:
               _TimelineScrollViewer.PageDown();
               break;
            case ScrollEventType.Last:
               _TimelineScrollViewer.ScrollToBottom();
               break;
            case ScrollEventType.SmallDecrement:
               _TimelineScrollViewer.LineUp();
               break;
            case ScrollEventType.SmallIncrement:
               _TimelineScrollViewer.LineDown();
               break;
            case ScrollEventType.EndScroll:
            case ScrollEventType.ThumbPosition:
            case ScrollEventType.ThumbTrack:
               _TimelineScrollViewer.ScrollToVerticalOffset(e.NewValue);
               break;
         }
      }

      /// <summary>
      /// Mirrors VerticalScroll on the horizontal axis. The resulting offset change reaches the
      /// view model through TimelineScrollChanged.
      /// </summary>
      private void HorizontalScroll(object sender, ScrollEventArgs e)
      {
         switch (e.ScrollEventType)
         {
            case ScrollEventType.First:
               _TimelineScrollViewer.ScrollToLeftEnd();
               break;
            case ScrollEventType.LargeDecrement:
               _TimelineScrollViewer.PageLeft();
               break;
            case ScrollEventType.LargeIncrement:
               _TimelineScrollViewer.PageRight();
               break;
            case ScrollEventType.Last:
               _TimelineScrollViewer.ScrollToRightEnd();
               break;
            case ScrollEventType.SmallDecrement:
               _TimelineScrollViewer.LineLeft();
               break;
            case ScrollEventType.SmallIncrement:
               _TimelineScrollViewer.LineRight();
               break;
            case ScrollEventType.EndScroll:
            case ScrollEventType.ThumbPosition:
            case ScrollEventType.ThumbTrack:
               _TimelineScrollViewer.ScrollToHorizontalOffset(e.NewValue);
               break;
         }
      }

      /// <summary>
      /// The binding is one-way, so changes flow only from the source property to the target.
      /// Setting the target directly, as TimelineScrollChanged does with Value, replaces the
      /// binding in WPF.
      /// </summary>
      private static void BindProperties(DependencyObject target, DependencyProperty targetProperty, DependencyObject source, DependencyProperty sourceProperty)
      {
         var binding = new System.Windows.Data.Binding();
         binding.Mode = System.Windows.Data.BindingMode.OneWay;
         binding.Path = new System.Windows.PropertyPath(sourceProperty);
         binding.Source = source;
         System.Windows.Data.BindingOperations.SetBinding(target, targetProperty, binding);
      }

      private void ZoneTreeItemLoaded(object sender, RoutedEventArgs e)
      {
         var item = sender as MultiSelectTreeItem;
         var currentDragDrop = DragDropManager<TimelineAdapter>.GetDragDropManager(item);
         // Loaded can fire more than once for the same item. The null check keeps a second manager
         // and a second ProcessDrop subscription from being attached.
         if (currentDragDrop == null)
         {
            currentDragDrop = new TreeItemDragDropManager();
            currentDragDrop.ProcessDrop += this.currentDragDrop_ProcessDrop;
            DragDropManager<TimelineAdapter>.SetDragDropManager(item, currentDragDrop);
         }
      }

      private void currentDragDrop_ProcessDrop(object sender, ProcessDropEventArgs<TimelineAdapter> e)
      {
         var zoneTimeline = e.DataItem.Timeline as ZoneTimeline;
         // Drops are turned into z-index changes only when the list is sorted by ZIndex and the
         // zone has a parent. Otherwise Effects is left untouched.
         if (zoneTimeline != null && zoneTimeline.Zone.Parent != null && _ViewModel.SortOrder == ZoneSortOrder.ZIndex)
         {
            int zIndex;
            if (_ViewModel.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
            {
               zIndex = e.NewIndex;
            }
            else
            {
               // A descending list shows the highest z-index first, so the drop position is
               // mirrored. For example, with 5 items and NewIndex 1, zIndex = 5 - 1 - 1 = 3.
               zIndex = e.ItemsSource.Count - e.NewIndex - 1;
            }

            _ViewModel.SetZoneZIndex(zoneTimeline, zIndex);
            e.Effects = DragDropEffects.Move;
         }
      }

      private void TopRulerDragStarted(object sender, DragStartedEventArgs e)
      {
         // TopRuler is a thumb control. It is being dragged. We need to adjust the curret time as the thumb is being moved.
         var x = Mouse.GetPosition(_TopRuler).X;
         _ViewModel.UpdateTime(x);
      }

      private void TopRulerDragDelta(object sender, DragDeltaEventArgs e)
      {
         // Keep updating the current time with every delta.
         var x = Mouse.GetPosition(_TopRuler).X;
         _ViewModel.UpdateTime(x);
      }

      private void Timeline_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         var clickCount = e.ClickCount;
         // A double click on anything other than a TextBox goes to the view model. Marking it
         // handled on the tunneling preview stops child controls from also reacting. The exclusion
         // leaves double clicks inside the name editor to the text box.
         if (clickCount >= 2 && !(e.Source is System.Windows.Controls.TextBox))
         {
            _ViewModel.TimelineDblClicked();
            e.Handled = true;
         }
      }

      private void TextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         // Rename starts only on a second release over the same element between 0.5 and 2 seconds
         // after the previous one. For example, a gap of 1.2 s edits, while 0.3 s or 2.5 s does
         // not. Every release becomes the new reference point.
         if (sender == _LastClick)
         {
            var timeSpan = System.DateTime.UtcNow - _LastNameClick;
            if (timeSpan.TotalSeconds > 0.5 && timeSpan.TotalSeconds < 2.0)
            {
               _ViewModel.BeginEditName();
            }
         }

         _LastClick = sender;
         _LastNameClick = System.DateTime.UtcNow;
      }

      private void EditBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         var textBox = sender as TextBox;

         // Focus and select-all happen only when the box becomes visible, and only if focus
         // succeeds, so typing replaces the old name.
         if ((bool)e.NewValue)
         {
            if (textBox.Focus())
            {
               textBox.SelectAll();
            }
         }
      }

      private void EditBox_LostFocus(object sender, RoutedEventArgs e)
      {
         // Losing focus ends the edit by passing true to EndEditCommand.
         _ViewModel.EndEditCommand.Execute(true);
      }

      private void Thumb_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         _ViewModel.UpdateEndTime();
      }
   }

   internal class ZoomConverter : System.Windows.Data.IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Maps a zoom factor to a logarithmic slider value, and ConvertBack inverts it. Traced: 1
         // → 0, 10 → 21.715 × 2.3026 ≈ 50.0, and ConvertBack(50.0) ≈ 10. An input of 0 yields
         // negative infinity and a negative input yields NaN.
         var logValue = (double)value;
         var result = 21.715 * Math.Log(logValue);
         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         var logValue = (double)value;
         var result = Math.Exp(logValue / 21.715);
         return result;
      }
   }
}
