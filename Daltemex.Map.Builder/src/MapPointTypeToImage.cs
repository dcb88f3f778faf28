/*
 * Multi-value converter that picks a map point's icon brush. It first reduces the bound values to
 * a MapThumbVisualStates value through a MapThumbStateConverter, then looks up the matching
 * ImageBrush by key in ResourceHelper.Resources. Colour and locked state come from the visual
 * state. For linked states, the point's IsCrossLinked flag further chooses between a "CrossArea"
 * and a "Connected" image, while unlinked states always use an "UnConnected" image. Binding back
 * is not supported.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using Daltemex.Presentation.Wayfinding.Data;

namespace Daltemex.MapBuilder {
    /// <summary>
    /// Converts the MapThumb state (visualStates) and Type (String) to a image returned as a Brush.
    /// </summary>
    public class MapPointTypeToImage : IMultiValueConverter {
        /// <summary>
        /// One state converter per instance of this class, reused by every Convert call.
        /// </summary>
        private MapThumbStateConverter _StateConverter = new MapThumbStateConverter();

        /// <summary> This method determines which data element to display. </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The whole values array, parameter and culture are passed on unchanged, so the
            // binding's values must suit the state converter as well as this method.
            MapThumbVisualStates visualStates = (MapThumbVisualStates)_StateConverter.Convert(values, targetType, parameter, culture);
            var rd = ResourceHelper.Resources;
            // The sixth bound value must be the MapPoint itself; anything else makes the result
            // null.
            var mapPoint = values[5] as MapPoint;

            // Returning null leaves the target with no image instead of throwing when the
            // resources or the point are not available.
            if(rd == null || mapPoint == null)
                return null;

            ImageBrush brush = null;

            // For example, RedLinkedLocked with IsCrossLinked true gives the brush keyed
            // "CrossAreaRedLocked", and with false gives "ConnectedRedLocked". A state with no
            // case here, or a key whose resource is not an ImageBrush, leaves brush null.
            switch(visualStates) {
                case MapThumbVisualStates.GreenLinked:
                    if(mapPoint.IsCrossLinked)
                        brush = rd["CrossAreaGreen"] as ImageBrush;
                    else
                        brush = rd["ConnectedGreen"] as ImageBrush;
                    break;
                case MapThumbVisualStates.GreenLinkedLocked:
                    if(mapPoint.IsCrossLinked)
                        brush = rd["CrossAreaGreenLocked"] as ImageBrush;
                    else
                        brush = rd["ConnectedGreenLocked"] as ImageBrush;
                    break;
                case MapThumbVisualStates.BlueLinked:
                    if(mapPoint.IsCrossLinked)
                        brush = rd["CrossAreaBlue"] as ImageBrush;
                    else
                        brush = rd["ConnectedBlue"] as ImageBrush;
                    break;
                case MapThumbVisualStates.BlueLinkedLocked:
                    if(mapPoint.IsCrossLinked)
                        brush = rd["CrossAreaBlueLocked"] as ImageBrush;
                    else
                        brush = rd["ConnectedBlueLocked"] as ImageBrush;
                    break;
                case MapThumbVisualStates.RedLinked:
                    if(mapPoint.IsCrossLinked)
                        brush = rd["CrossAreaRed"] as ImageBrush;
                    else
                        brush = rd["ConnectedRed"] as ImageBrush;
                    break;
                case MapThumbVisualStates.RedLinkedLocked:
                    if(mapPoint.IsCrossLinked)
                        brush = rd["CrossAreaRedLocked"] as ImageBrush;
                    else
                        brush = rd["ConnectedRedLocked"] as ImageBrush;
                    break;
                // Unlinked states do not consult IsCrossLinked; each maps to exactly one key.
                case MapThumbVisualStates.GreenUnlinked:
                    brush = rd["UnConnectedGreen"] as ImageBrush;
                    break;
                case MapThumbVisualStates.GreenUnlinkedLocked:
                    brush = rd["UnConnectedGreenLocked"] as ImageBrush;
                    break;
                case MapThumbVisualStates.BlueUnlinked:
                    brush = rd["UnConnectedBlue"] as ImageBrush;
                    break;
                case MapThumbVisualStates.BlueUnlinkedLocked:
                    brush = rd["UnConnectedBlueLocked"] as ImageBrush;
                    break;
                case MapThumbVisualStates.RedUnlinked:
                    brush = rd["UnConnectedRed"] as ImageBrush;
                    break;
                case MapThumbVisualStates.RedUnlinkedLocked:
                    brush = rd["UnConnectedRedLocked"] as ImageBrush;
                    break;
            }
                
            return brush;
        }

        /// <summary>
        /// Method needed for IMultiValueConverter.  Not used.
        /// </summary>
        /// <param name="value">Data to convert back</param>
        /// <param name="targetTypes">target type to conver</param>
        /// <param name="parameter">Parameter ot optional</param>
        /// <param name="culture">locale culture</param>
        /// <returns>No return, Not used</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            // The brush cannot be turned back into state and point values, so only one-way
            // bindings may use this converter.
            throw new NotSupportedException();
        }
    }
}
