using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    // Manages grouping of zones
    public static class Grouping
    {
        // Creates a new ContainerZone of which the given zones become children.
        // All specified zones must have the same parent. This parent could
        // either be a PresentationZone or a RegionZone or another group zone
        // as well. The bounding box of all specified zones will determine
        // the size of the group zone and the specified zones will be 
        // relatively placed within it.
        public static ContainerZone CreateGroup(ContainerZone parent, string groupName, IEnumerable<BaseZone> zones)
        {
            ContainerZone containerZone = new ContainerZone();
            // set name and services
            containerZone.Name = groupName;
            // The group shares its parent's services.
            containerZone.Services = parent.Services;

            // Initialize bounding box of group
            double top  = Double.PositiveInfinity;
            double left = Double.PositiveInfinity;
            double bottom = Double.NegativeInfinity;
            double right = Double.NegativeInfinity;

            // Likewise the time extents start at the opposite extremes so the first zone sets
            // them.
            TimeSpan begin = TimeSpan.MaxValue;
            TimeSpan end = TimeSpan.MinValue;

            // Calculate bounding box of group and extents along time axis
            foreach (BaseZone zone in zones)
            {
                top   = Math.Min(top,  zone.Top);
                left  = Math.Min(left, zone.Left);
                bottom   = Math.Max(bottom,  zone.Top + zone.Height);
                right  = Math.Max(right, zone.Left + zone.Width);

                if (zone.BeginTime < begin)
                    begin = zone.BeginTime;

                // The end is begin plus duration; zones at 2s for 3s and at 4s for 4s give a group
                // running from 2s for 6s.
                TimeSpan eachEnd = zone.Duration.TimeSpan + zone.BeginTime;
                if (eachEnd > end)
                    end = eachEnd;
            }

            // Set bounding box of group zone
            containerZone.Top    = top;
            containerZone.Left   = left;
            containerZone.Width  = right - left;
            containerZone.Height = bottom - top;
  
            // Set extents along time axis of group zone
            containerZone.BeginTime = begin;
            // This assumes at least one zone; with none, end minus begin overflows.
            containerZone.Duration = new Duration(end - begin);

            // Establish escendent z-order, save this for later, we will restore this on ungrouping
            IOrderedEnumerable<BaseZone> sortedZones = from zone in zones orderby Panel.GetZIndex(zone) select zone;
            foreach (BaseZone zone in sortedZones)
            {
                // Detach from parent zone and attach to group
                parent.Children.Remove(zone);

                // Re-position zone relative to group
                zone.Top  -= top;
                // Offsets are taken from the group's top-left corner; a zone at (150, 80) in a
                // group at (100, 50) becomes (50, 30).
                zone.Left -= left;

                // Re-position zone relative to group along the time axis
                zone.BeginTime -= begin;

                // Attach re-located zone to group
                containerZone.Children.Add(zone);
            }

            // Add group to parent
            parent.Children.Add(containerZone);

            return containerZone;
        }

        // Destroys the specified group zone and moves all its children into
        // the specified parent.
        public static void DestroyGroup(ContainerZone parent, ContainerZone group)
        {
            // Remove group zone from parent zone
            parent.Children.Remove(group);

            // The children get consecutive z-indexes starting at the group's own, keeping their
            // stacking order in the place where the group sat.
            int index = Panel.GetZIndex(group);
            // The children are copied to an array first because the loop removes them from the
            // collection being enumerated.
            BaseZone[] zones = (from zone in @group.Children
                                orderby Panel.GetZIndex(zone)
                                select zone).ToArray();

            TimeSpan begin = group.BeginTime;
            // Move children of group to parent zone
            foreach (BaseZone zone in zones)
            {
                // Detach from group
                group.Children.Remove(zone);

                // Re-position zone relative to parent
                zone.Left += group.Left;
                // This undoes the offsets CreateGroup subtracted, using the group's current
                // position so a moved group keeps its children where they show.
                zone.Top += group.Top;

                // Re-position zone relative to parent along the time axis
                zone.BeginTime += begin;

                // Attach to parent zone
                parent.Children.Add(zone);

                // Re-store the Z-Order of this element
                parent.SetIndex(zone, index++);
            }
        }

    }// Class Grouping
}
