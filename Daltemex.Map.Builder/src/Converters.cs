/*
 * Two WPF converters for the map builder's bindings. The multi-value converter picks a visual
 * state for a map point thumb from the point's link, status, type and lock flags and a mouse-over
 * flag. The value converter uses an int parameter to choose a piece of data from the current map
 * designer for a property editor. Both work one way only, and each ConvertBack throws
 * NotImplementedException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

using Daltemex.Presentation.Wayfinding.Data;
using Daltemex.Data;
using Daltemex.Controls;
using Daltemex.Presentation.Controls;

namespace Daltemex.MapBuilder
{ 
    public class MapThumbStateConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// values must hold at least six entries, because indexes 0 and 5 are read directly.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws if values[0] is not a bool, so the first binding must always
            // yield a bool.
            bool isMouseOver = (bool)values[0];
            // values[5] is read with 'as', so a missing or non-MapPoint item returns the
            // GreenLinked default instead of throwing.
            MapPoint mapitem = values[5] as MapPoint;
            MapThumbVisualStates thumbstate = MapThumbVisualStates.GreenLinked;

            if (mapitem == null) return thumbstate;

            // Both branches test in the same order. Inactive status is checked before type, so a
            // red state wins over blue or green. Each locked variant is returned only while the
            // pointer is over the thumb. Example: linked, active, Route, locked and not hovered
            // skips BlueLinkedLocked and returns BlueLinked.
            if (mapitem.IsLinked)
            {
                // An inactive, locked point that is not hovered drops through to the next test and
                // yields RedLinked.
                if (mapitem.Status == RouteStatus.Inactive && mapitem.IsLocked)
                {
                    if (isMouseOver)
                    {
                        thumbstate = MapThumbVisualStates.RedLinkedLocked;
                        return thumbstate;
                    }
                }
                if (mapitem.Status == RouteStatus.Inactive)
                {
                    thumbstate = MapThumbVisualStates.RedLinked;
                    return thumbstate;
                }
                if (mapitem.Type == MapPointType.Route && mapitem.IsLocked)
                {
                    if (isMouseOver)
                    {
                        thumbstate = MapThumbVisualStates.BlueLinkedLocked;
                        return thumbstate;
                    }
                }
                if (mapitem.Type == MapPointType.Route)
                {
                    thumbstate = MapThumbVisualStates.BlueLinked;
                    return thumbstate;
                }
                if (mapitem.Type == MapPointType.Destination && mapitem.IsLocked)
                {
                    if (isMouseOver)
                    {
                        thumbstate = MapThumbVisualStates.GreenLinkedLocked;
                        return thumbstate;
                    }
                }
                if (mapitem.Type == MapPointType.Destination)
                {
                    thumbstate = MapThumbVisualStates.GreenLinked;
                    return thumbstate;
                }
            }
            else
            {
                // Unlinked points follow the same rules as linked points but get the Unlinked
                // states.
                if (mapitem.Status == RouteStatus.Inactive && mapitem.IsLocked)
                {
                    if (isMouseOver)
                    {
                        thumbstate = MapThumbVisualStates.RedUnlinkedLocked;
                        return thumbstate;
                    }
                }
                if (mapitem.Status == RouteStatus.Inactive)
                {
                    thumbstate = MapThumbVisualStates.RedUnlinked;
                    return thumbstate;
                }
                if (mapitem.Type == MapPointType.Route && mapitem.IsLocked)
                {
                    if (isMouseOver)
                    {
                        thumbstate = MapThumbVisualStates.BlueUnlinkedLocked;
                        return thumbstate;
                    }
                }
                if (mapitem.Type == MapPointType.Route)
                {
                    thumbstate = MapThumbVisualStates.BlueUnlinked;
                    return thumbstate;
                }
                if (mapitem.Type == MapPointType.Destination && mapitem.IsLocked)
                {
                    if (isMouseOver)
                    {
                        thumbstate = MapThumbVisualStates.GreenUnlinkedLocked;
                        return thumbstate;
                    }
                }
                if (mapitem.Type == MapPointType.Destination)
                {
                    thumbstate = MapThumbVisualStates.GreenUnlinked;
                    return thumbstate;
                }
            }

            // Reached only when the type is neither Route nor Destination and the point is active,
            // so such a point gets GreenLinked even when it is unlinked.
            return thumbstate;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Hands a property editor bound to a PropertyWrapper either the PIDs of the other map points
    /// or the current map area's size, chosen by the converter parameter.
    /// </summary>
    public class PropertyWrapperMapPointDataConverter : IValueConverter
    {
        /// <summary>
        /// Values for the converter parameter. The parameter must arrive as a boxed int, so a
        /// string parameter from markup fails the cast and yields null.
        /// </summary>
        public const int PIDStringList = 0, AreaBoundingSize = 1;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PropertyWrapper pw = value as PropertyWrapper;
            int par;

            // A null or non-int parameter throws on unboxing, and the catch turns that into a null
            // result.
            try { par = (int)parameter; }
            catch (Exception) { return null; }

            // The wrapper's Manager is expected to be a DesignerManager; without a current
            // designer there is nothing to read.
            if (pw == null || pw.Manager == null || (pw.Manager as DesignerManager).CurrentDesigner == null)
                return null;

            MapDesigner designer = (pw.Manager as DesignerManager).CurrentDesigner;

            switch (par)
            {
                case PIDStringList:
                    // Needs exactly one selected item and a point selection, because that item is
                    // cast to MapPoint to take its Id.
                    if (designer.MapContainer != null && pw.Manager.SelectedItems.Count == 1 && designer.HasPointsSelected)
                    {
                        Guid id = (pw.Manager.SelectedItems[0] as MapPoint).Id;
                        // Yields the PIDs of every other point in the container and leaves out the
                        // selected one. The Where/Select query is deferred, so it runs each time
                        // the binding target enumerates it.
                        return designer.MapContainer.GetAllPoints().Where(p => p.Id != id).Select(p => p.PID);
                    }
                    break;
                case AreaBoundingSize:
                    // Returns the current map area's width and height as a Size; with no area the
                    // result is null.
                    if (designer.CurrentMapArea != null)
                        return new Size(designer.CurrentMapArea.Width, designer.CurrentMapArea.Height);
                    break;
            }

            // Any other parameter value, or a condition above that is not met, ends here with
            // null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
