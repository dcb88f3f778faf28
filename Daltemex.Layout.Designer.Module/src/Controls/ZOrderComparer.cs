/*
 * Orders timeline rows by z-index. Untyped and TimelineAdapter comparisons unwrap both rows to
 * their zones. Pairs that are not both zone timelines compare as equal. The UIElement comparison
 * reads Panel.ZIndex and flips the sign when sorting descending, which is the default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design.Controls
{
   internal class ZOrderComparer : IListSorter, IComparer, IComparer<UIElement>, IComparer<TimelineAdapter>
   {
      private ListSortDirection _SortDirection = ListSortDirection.Descending;
      public ListSortDirection SortDirection
      {
         get { return _SortDirection; }
         set
         {
            // The event is raised only on an actual change, so assigning the same direction again
            // triggers no re-sort.
            if (_SortDirection != value)
            {
               _SortDirection = value;
               if (SortDirectionChanged != null)
               {
                  SortDirectionChanged(this, EventArgs.Empty);
               }
            }
         }
      }

      public event EventHandler SortDirectionChanged;

      public int Compare(object x, object y)
      {
         var xTimeline = x as TimelineAdapter;
         var yTimeline = y as TimelineAdapter;

         if ((xTimeline != null) && (yTimeline != null))
         {
            return Compare(xTimeline, yTimeline);
         }

         return 0;
      }

      public int Compare(TimelineAdapter x, TimelineAdapter y)
      {
         var xZone = x.Timeline as ZoneTimeline;
         var yZone = y.Timeline as ZoneTimeline;

         if ((xZone != null) && (yZone != null))
         {
            return Compare(xZone.Zone, yZone.Zone);
         }

         return 0;
      }

      public int Compare(UIElement x, UIElement y)
      {
         // A null element is given Int32.MinValue, so it sorts below every element with a real
         // z-index.
         var xZ = x == null ? Int32.MinValue : Panel.GetZIndex(x);
         var yZ = y == null ? Int32.MinValue : Panel.GetZIndex(y);

         // Ascending keeps CompareTo's sign and descending negates it. For example, z 2 against 5
         // is negative ascending and positive descending.
         return (_SortDirection == ListSortDirection.Ascending ? 1 : -1) * xZ.CompareTo(yZ);
      }
   }
}
