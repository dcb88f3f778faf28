/*
 * Orders presentation events for sorting by giving each known zone event a fixed rank and
 * comparing the ranks. Started and ended events come first, then mouse buttons, content, map,
 * directory and clock timer events, and anything else ranks last.
 */
using System.Collections.Generic;
using Daltemex.Presentation.Zones;
using System.Collections;

namespace Daltemex.Presentation.Controls
{
  public sealed class ZoneEventSortComparer : IComparer
  {
    #region IComparer Members

    public int Compare(object x, object y)
    {
      // The score subtraction cannot overflow because scores are either 0 to 12 or int.MaxValue.
      // Two unknown or null items differ by 0 and so compare equal. A known event against an
      // unknown one gives a negative result, and MouseButtonDown against Started gives 2 minus 0,
      // which puts Started first.
      return GetScore(x as PresentationEvent) - GetScore(y as PresentationEvent);
    }

    /// <summary>
    /// Objects that are not PresentationEvent arrive here as null through the as cast and get
    /// int.MaxValue, the same as events that match none of the checks.
    /// </summary>
    private int GetScore(PresentationEvent presEvent)
    {
      if (presEvent != null)
      {
        if (presEvent == BaseZone.StartedEvent)
        {
          return 0;
        }
        if (presEvent == BaseZone.EndedEvent)
        {
          return 1;
        }
        if (presEvent == BaseZone.MouseButtonDownEvent)
        {
          return 2;
        }
        if (presEvent == BaseZone.MouseButtonUpEvent)
        {
          return 3;
        }
        if (presEvent == ContentZone.ContentStartedEvent)
        {
          return 4;
        }
        if (presEvent == ContentZone.ContentEndedEvent)
        {
          return 5;
        }
        if (presEvent == MapZone.SelectedEvent)
        {
          return 6;
        }
        if (presEvent == MapZone.DrawStartedEvent)
        {
          return 7;
        }
        if (presEvent == MapZone.DrawEndedEvent)
        {
          return 8;
        }
        if (presEvent == DirectoryZone.HeaderSelectedEvent)
        {
          return 9;
        }
        if (presEvent == DirectoryZone.ItemSelectedEvent)
        {
          return 10;
        }
        if (presEvent == ClockZone.TimerStartedEvent)
        {
          return 11;
        }
        if (presEvent == ClockZone.TimerEndedEvent)
        {
          return 12;
        }
      }
      return int.MaxValue;
    }
    #endregion
  }
}
