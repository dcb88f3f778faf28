/*
 * Converts chart enums to bitmap images for WPF bindings. When the converter parameter is the
 * string "groupImage", the bound value is read as a ChartGroupType and mapped to a small icon. Any
 * other parameter makes the value be read as a ChartType and mapped to a medium icon. Values with
 * no matching case yield null, and ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using Daltemex.Presentation.ChartElements;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Presentation.Controls.ChartControls
{
    public class ChartTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing or non-string parameter gives null here and so selects the ChartType
            // branch.
            string szparam = parameter as string;
            BitmapImage retvalue = null;
            if (szparam == "groupImage")
            {
                // Unboxing needs a boxed ChartGroupType. A null value throws
                // NullReferenceException, and a boxed value of another type throws
                // InvalidCastException.
                ChartGroupType ctype = (ChartGroupType)value;

                // Each group icon uses the same base name as its family's plain member in the
                // medium set: BarGroupChart maps to ClusteredBarChart_Small, and ClusteredBarChart
                // maps to ClusteredBarChart_Medium.
                switch (ctype)
                {
                    case ChartGroupType.CategoryAreaChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/AreaChart_Small");
                        break;

                    case ChartGroupType.BarGroupChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/ClusteredBarChart_Small");
                        break;

                    case ChartGroupType.CategoryClusteredColumnChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/ClusteredColumnChart_Small");
                        break;

                    case ChartGroupType.DoughnutGroupChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/Doughnut_Small");
                        break;

                    case ChartGroupType.CategoryLineChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/LineChart_Small");
                        break;

                    case ChartGroupType.PieGroupChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/PieChart_Small");
                        break;

                    case ChartGroupType.FunnelGroupChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/Funnel_Small");
                        break;
                    

                    // The gauge group has no image of its own and uses the ChartLegend image, as
                    // the GaugeChart sub-type does below.
                    case ChartGroupType.GaugeGroupChart:
                        retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/ChartLegend_Small");
                        break;
                }

                // Returns here so a group value is never unboxed as a ChartType; it is null for
                // any ChartGroupType not listed above.
                return retvalue;
            }



            // Reached with any parameter other than "groupImage", so the value must be a boxed
            // ChartType. Example: ThreeDPie with a null parameter reaches the ThreeDPie case and
            // loads "3DPieChart_Medium".
            ChartType ctypev = (ChartType)value;

            // Resource names turn a ThreeD member into a "3D" prefix and end in "_Medium", the
            // larger image used for individual sub-types.
            switch (ctypev)
            {
                // Area family: the flat, step and smooth forms, each in 2D and 3D, have their own
                // images.
                case ChartType.Area:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/AreaChart_Medium");
                    break;
                case ChartType.StepAreaChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/StepAreaChart_Medium");
                    break;
                case ChartType.SmoothArea:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/SmoothAreaChart_Medium");
                    break;
                case ChartType.ThreeDArea:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DAreaChart_Medium");
                    break;
                case ChartType.ThreeDSmoothArea:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DSmoothAreaChart_Medium");
                    break;
                case ChartType.ThreeDStepArea:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DStepAreaChart_Medium");
                    break;

                // Bar family: clustered, stacked and 100% stacked, each in 2D and 3D.
                case ChartType.ClusteredBarChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/ClusteredBarChart_Medium");
                    break;
                case ChartType.ThreeDClusteredBar:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DClusteredBarChart_Medium");
                    break;
                case ChartType.ThreeDStackedBar:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DStackedBarChart_Medium");
                    break;
                case ChartType.ThreeDStacked100Bar:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DStacked100BarChart_Medium");
                    break;
                case ChartType.StackedBarChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/StackedBarChart_Medium");
                    break;
                case ChartType.Stacked100Bar:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/Stacked100BarChart_Medium");
                    break;


                // Column family, with the same six forms as bars.
                case ChartType.ClusteredColumnChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/ClusteredColumnChart_Medium");
                    break;

                case ChartType.ThreeDClusteredColumnChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DClusteredColumnChart_Medium");
                    break;
                case ChartType.ThreeDStackedColumn:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DStackedColumnChart_Medium");
                    break;
                case ChartType.ThreeDStacked100Column:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DStacked100ColumnChart_Medium");
                    break;
                case ChartType.StackedColumnChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/StackedColumnChart_Medium");
                    break;
                case ChartType.Stacked100Column:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/Stacked100ColumnChart_Medium");
                    break;

                // Line family, with plain, smooth and step forms and no 3D form.
                case ChartType.Line:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/LineChart_Medium");
                    break;
                case ChartType.SmoothLine:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/SmoothLineChart_Medium");
                    break;
                case ChartType.StepLine:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/StepLineChart_Medium");
                    break;

                // Pie and doughnut each have a 2D and a 3D image.
                case ChartType.PieChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/PieChart_Medium");
                    break;
                case ChartType.ThreeDPie:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DPieChart_Medium");
                    break;

                case ChartType.DoughnutChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/Doughnut_Medium");
                    break;
                case ChartType.ThreeDDoughnut:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3DDoughnut_Medium");
                    break;
                // Funnel, in 3D and 2D.
                case ChartType.ThreeDFunnel:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/3dFunnel_Medium");
                    break;
                case ChartType.FunnelChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/Funnel_Medium");
                    break;
                    
                // Gauge reuses the ChartLegend image, as the gauge group icon does.
                case ChartType.GaugeChart:
                    retvalue = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Charts/ChartLegend_Medium");
                    break;

            }
            // Null for any ChartType without a case, which leaves the bound image empty.
            return retvalue;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No mapping from image back to enum exists, so a TwoWay or OneWayToSource binding
            // throws here.
            throw new NotSupportedException();
        }
    }
}
