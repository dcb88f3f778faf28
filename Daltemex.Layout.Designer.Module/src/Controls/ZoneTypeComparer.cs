/*
 * Orders timeline rows by zone type, then by zone name. Untyped and TimelineAdapter comparisons
 * unwrap both rows to their BaseZone, and pairs that are not both zone timelines compare as equal.
 * The direction starts as descending, flips the final sign, and raises SortDirectionChanged when
 * it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Controls
{
   internal class ZoneTypeComparer : IListSorter, IComparer, IComparer<TimelineAdapter>, IComparer<BaseZone>
   {
      private ListSortDirection _SortDirection = ListSortDirection.Descending;
      public ListSortDirection SortDirection
      {
         get { return _SortDirection; }
         set
         {
            if (_SortDirection != value)
            {
               _SortDirection = value;
               if (_SortDirectionChanged != null)
               {
                  _SortDirectionChanged(this, EventArgs.Empty);
               }
            }
         }
      }

      private event EventHandler _SortDirectionChanged;

      /// <summary>
      /// The public event forwards to a private backing event, and the SortDirection setter raises
      /// it through that field.
      /// </summary>
      public event EventHandler SortDirectionChanged
      {
         add
         {
            _SortDirectionChanged += value;
         }
         remove
         {
            _SortDirectionChanged -= value;
         }
      }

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

      public int Compare(BaseZone x, BaseZone y)
      {
         // Types are compared by their string form under the current culture, so the order follows
         // the text rather than any underlying numeric value. The name breaks ties.
         var result = StringComparer.CurrentCulture.Compare(x.ZoneType.ToString(), y.ZoneType.ToString());
         if (result == 0)
         {
            result = StringComparer.CurrentCulture.Compare(x.Name, y.Name);
         }

         // For example, two zones of the same type named A and B give -1 from the names.
         // Descending turns this into 1, so B comes before A.
         return (_SortDirection == ListSortDirection.Descending ? -1 : 1) * result;
      }
   }
}
