namespace Daltemex.Presentation.Controls.ChartControls
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using Daltemex.Presentation.ChartElements;
    using Daltemex.Presentation.Zones;

    /// <summary>
    /// This value coverter transforms a GaugeType, gauge category or gauge group into its image.
    /// </summary>
    public class GaugeTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter picks the source kind. "groupImage" means a GaugeCategory,
            // "groupImage1" means a GaugeGroupType, and no parameter means a single GaugeType.
            string prm = parameter as string;

            BitmapImage path = null;

            // The type check is needed because group names come from the collection view as
            // object. A non-category value with this parameter falls through to the later
            // branches.
            if (prm == "groupImage" && value is GaugeCategory)
            {
                GaugeCategory gcv = (GaugeCategory)value;

                switch (gcv)
                {
                    case GaugeCategory.LinearGaugeType:
                        path = GaugeImages.LinearGroup;
                        break;
                    case GaugeCategory.RadialGaugeType:
                        path = GaugeImages.RadialGroup;
                        break;
                }
                // A category with no case here returns null, so no image is shown.
                return path;
            }

            if (prm == "groupImage1")
            {
                // This is an unchecked cast, so the value must be a GaugeGroupType. It is used for
                // the gauge list group headers, whose Name comes from grouping by GaugeGroup.
                GaugeGroupType ggv = (GaugeGroupType)value;
                switch (ggv)
                {
                    case GaugeGroupType.BulletGroup:
                        path = GaugeImages.BulletGroup;
                        break;
                    case GaugeGroupType.CylinderGroup:
                        path = GaugeImages.CylinderGroup;
                        break;
                    case GaugeGroupType.LinearGroup:
                        path = GaugeImages.LinearGroup;
                        break;
                    case GaugeGroupType.RadialGroup:
                        path = GaugeImages.RadialGroup;
                        break;
                    case GaugeGroupType.RadialQuarterCircleGroup:
                        path = GaugeImages.RadialQarterCircleGroup;
                        break;
                    case GaugeGroupType.RadialSemiCircleGroup:
                        path = GaugeImages.RadiaSemiCircleGroup;
                        break;
                }
                // A group with no case here yields null, so no image is shown.
                return path;
            }

            // With no parameter, the value must be a GaugeType. Anything else throws on this cast.
            GaugeType gv = (GaugeType)value;
            switch (gv)
            {
                case GaugeType.LHGaugeType:
                    path = GaugeImages.LinearHorizontal;
                    break;
                case GaugeType.LVGaugeType:
                    path = GaugeImages.LinearVertical;
                    break;
                case GaugeType.BHGaugeType:
                    path = GaugeImages.BulletHorizontal;
                    break;
                case GaugeType.BVGaugeType:
                    path = GaugeImages.BulletVertical;
                    break;
                case GaugeType.CHGaugeType:
                    path = GaugeImages.CylinderHorizontal;
                    break;
                case GaugeType.CVGaugeType:
                    path = GaugeImages.CylinderVertical;
                    break;
                case GaugeType.RQEIGaugeType:
                    path = GaugeImages.QuarterCircleEast;
                    break;
                case GaugeType.RQNGaugeType:
                    path = GaugeImages.QuarterCircleNorth;
                    break;
                case GaugeType.RQNEIGaugeType:
                    path = GaugeImages.QuarterCircleNorthEast;
                    break;
                case GaugeType.RQNWGaugeType:
                    path = GaugeImages.QuarterCircleNorthWest;
                    break;
                case GaugeType.RQSGaugeType:
                    path = GaugeImages.QuarterCircleSouth;
                    break;
                case GaugeType.RQSEGaugeType:
                    path = GaugeImages.QuarterCircleSouthEast;
                    break;
                case GaugeType.RQSWGaugeType:
                    path = GaugeImages.QuarterCircleSouthWest;
                    break;
                case GaugeType.RQWGaugeType:
                    path = GaugeImages.QuarterCircleWest;
                    break;
                case GaugeType.R1:
                    path = GaugeImages.Radial;
                    break;
                case GaugeType.R2:
                    path = GaugeImages.HalfDonuts;
                    break;
                case GaugeType.R3:
                    path = GaugeImages.RadialS1;
                    break;
                case GaugeType.RSCEIGaugeType:
                    path = GaugeImages.SemiCircleEast;
                    break;
                case GaugeType.RSCNGaugeType:
                    path = GaugeImages.SemiCircleNorth;
                    break;
                case GaugeType.RSCSGaugeType:
                    path = GaugeImages.SemiCircleSouth;
                    break;
                case GaugeType.RSCWGaugeType:
                    path = GaugeImages.SemiCircleWest;
                    break;
            }
            // A GaugeType without a case here yields null, so its item shows no picture.
            return path;

        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Used only in one-way bindings.
            throw new NotImplementedException();
        }
    }
}
