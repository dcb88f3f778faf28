#region Using Directives

using System;
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;

#endregion

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// Represents images used in Dashboard gauges templates
    /// </summary>
    public static class GaugeImages
    {
        /// <summary>
        /// Images are loaded from the full "Modules/LayoutDesigner/Insert/Gauge/" paths in the
        /// static constructor, not from this prefix, so changing it does not move any image.
        /// </summary>
        private const string ImageLocationPrefix = "Dialogs/Charting/Images/";

        #region Variables

        /// <summary>
        /// Radial Gauges Group
        /// </summary>
        public static BitmapImage RadialGroup;
        /// <summary>
        /// Linear Gauges Group
        /// </summary>
        public static BitmapImage LinearGroup;
        /// <summary>
        /// Numeric Gauges Group
        /// </summary>
        public static BitmapImage NumericGroup;
        /// <summary>
        /// Cylinder Gauges Group
        /// </summary>
        public static BitmapImage CylinderGroup;
        /// <summary>
        /// Bullet Gauges Group
        /// </summary>
        public static BitmapImage BulletGroup;
        /// <summary>
        /// Half Donuts Gauges Group
        /// </summary>
        public static BitmapImage HalfDonutsGroup;
        /// <summary>
        /// Indicator Gauges Group
        /// </summary>
        public static BitmapImage IndicatorGroup;
        /// <summary>
        /// Radial Qarter Circle Group
        /// </summary>
        public static BitmapImage RadialQarterCircleGroup;
        /// <summary>
        /// Radial SemiCircle Group
        /// </summary>
        public static BitmapImage RadiaSemiCircleGroup;

        // Linear
        /// <summary>
        /// Linear Horizontal Gauge
        /// </summary>
        public static BitmapImage LinearHorizontal;
        /// <summary>
        /// Linear Vertical Gauge
        /// </summary>
        public static BitmapImage LinearVertical;

        // Bullet
        /// <summary>
        /// Bullet Horizontal Gauge
        /// </summary>
        public static BitmapImage BulletHorizontal;
        /// <summary>
        /// Bullet Vertical Gauge
        /// </summary>
        public static BitmapImage BulletVertical;

        // Cylinder
        /// <summary>
        /// Cylinder Horizontal Gauge
        /// </summary>
        public static BitmapImage CylinderHorizontal;
        /// <summary>
        /// Cylinder Vertical Gauge
        /// </summary>
        public static BitmapImage CylinderVertical;

        // Radial
        /// <summary>
        /// Radial Gauge
        /// </summary>
        public static BitmapImage Radial;
        /// <summary>
        /// Radial Gauge Style1
        /// </summary>
        public static BitmapImage RadialS1;

        // Half donuts
        /// <summary>
        /// Half Donuts Gauge
        /// </summary>
        public static BitmapImage HalfDonuts;

        // RadialQuarterCircle
        /// <summary>
        /// RadialQuarterCircle - Quarter East
        /// </summary>
        public static BitmapImage QuarterCircleEast;
        /// <summary>
        /// RadialQuarterCircle - Quarter North
        /// </summary>
        public static BitmapImage QuarterCircleNorth;
        /// <summary>
        /// RadialQuarterCircle - Quarter North East
        /// </summary>
        public static BitmapImage QuarterCircleNorthEast;
        /// <summary>
        /// RadialQuarterCircle - Quarter North West
        /// </summary>
        public static BitmapImage QuarterCircleNorthWest;
        /// <summary>
        /// RadialQuarterCircle - Quarter South
        /// </summary>
        public static BitmapImage QuarterCircleSouth;
        /// <summary>
        /// RadialQuarterCircle - Quarter South East
        /// </summary>
        public static BitmapImage QuarterCircleSouthEast;
        /// <summary>
        /// RadialQuarterCircle - Quarter South West
        /// </summary>
        public static BitmapImage QuarterCircleSouthWest;
        /// <summary>
        /// RadialQuarterCircle - Quarter West
        /// </summary>
        public static BitmapImage QuarterCircleWest;

        // RadialSemiCircle
        public static BitmapImage SemiCircleEast;
        /// <summary>
        /// SemiCircleClean and SemiCircleSlide have localized captions but no image field here.
        /// </summary>
        public static BitmapImage SemiCircleNorth;
        public static BitmapImage SemiCircleSouth;
        public static BitmapImage SemiCircleWest;
        #endregion

        #region Constructor
        /// <summary>
        /// All images load once, the first time any member of this class is touched. A path that
        /// ImageDpiHelper cannot resolve fails here, so every later access to GaugeImages then
        /// fails with a TypeInitializationException.
        /// </summary>
        static GaugeImages()
        {
            // Groups images
            RadialGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/RadialGauge_Small");
            // Group images use the "_Small" resources and per-style images use "_Medium". Keep
            // each group on the small variant of one of its members so the group icon matches its
            // styles.
            LinearGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/VerticalLinearGauge_Small");
            CylinderGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/VerticalCylinderGauge_Small");
            BulletGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/HorizontalBulletGauge_Small");
            // The quarter-circle group icon is the north-west quarter style, and the semi-circle
            // group icon is a north radial image.
            RadialQarterCircleGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterNorthWestRadialGauge_Small");
            // This resource is named "DefaultStyledNorthRadialGauge_Small" without "Semi", unlike
            // the medium semi-circle images below. Both names must exist as resources.
            RadiaSemiCircleGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledNorthRadialGauge_Small");
            // NumericGroup and IndicatorGroup load the same horizontal linear image, so they look
            // identical in any picker that shows both.
            NumericGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/HorizontalLinearGauge_Small");

            // HalfDonutsGroup reuses the clean-style radial image, which RadialS1 and HalfDonuts
            // also load in the medium size.
            HalfDonutsGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/CleanStyleRadialGauge_Small");
            // This uses the same path as NumericGroup, and the trailing note records that link.
            IndicatorGroup = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/HorizontalLinearGauge_Small");// NumericGroup
            // Linear
            LinearHorizontal = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/HorizontalLinearGauge_Medium");
            LinearVertical = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/VerticalLinearGauge_Medium");
            // Bullet
            BulletHorizontal = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/HorizontalBulletGauge_Medium");
            BulletVertical = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/VerticalBulletGauge_Medium");
            // Cylinder
            CylinderVertical = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/VerticalCylinderGauge_Medium");
            CylinderHorizontal = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/HorizontalCylinderGauge_Medium");
            // Radial
            Radial = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/RadialGauge_Medium");
            // RadialS1 and HalfDonuts load the same resource path, so a change to one of these
            // paths should be checked against the other.
            RadialS1 = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/CleanStyleRadialGauge_Medium");
            // Half doughnut
            HalfDonuts = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/CleanStyleRadialGauge_Medium");
            // RadialSermiCircle
            SemiCircleEast = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledSemiEastRadialGauge_Medium");
            // The four semi-circle images follow the pattern
            // "DefaultStyledSemi<Direction>RadialGauge_Medium", and the quarter-circle images use
            // "DefaultStyledQuarter<Direction>RadialGauge_Medium". Adding a direction means adding
            // a field, a resource, and the matching GaugeType_ and GaugeTypeDescr_ strings.
            SemiCircleNorth = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledSemiNorthRadialGauge_Medium");
            SemiCircleSouth = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledSemiSouthRadialGauge_Medium");
            SemiCircleWest = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledSemiWestRadialGauge_Medium");
            // RadialQuarterCircle
            QuarterCircleEast = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterEastRadialGauge_Medium");
            QuarterCircleNorth = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterNorthRadialGauge_Medium");
            QuarterCircleNorthEast = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterNorthEastRadialGauge_Medium");
            QuarterCircleNorthWest = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterNorthWestRadialGauge_Medium");
            QuarterCircleSouth = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterSouthRadialGauge_Medium");
            QuarterCircleSouthEast = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterSouthEastRadialGauge_Medium");
            QuarterCircleSouthWest = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterSouthWestRadialGauge_Medium");
            QuarterCircleWest = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Gauge/DefaultStyledQuarterWestRadialGauge_Medium");
        }
        #endregion
    }
}
