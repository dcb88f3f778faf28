// Stand-in for the layout engine's lists of the chart and gauge kinds a designer offers (Daltemex.Presentation.
// ChartElements: ChartTypeWrapper, GaugeTypeWrapper): each kind with the group the type pickers show it under.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Presentation.ChartElements
{
    public class ChartTypeWrapper
    {
        public static readonly IList<ChartTypeWrapper> SupportedChartTypes = new[]
        {
            new ChartTypeWrapper(ChartType.ClusteredColumn, ChartGroupType.CategoryClusteredColumnChart),
            new ChartTypeWrapper(ChartType.StackedColumn, ChartGroupType.CategoryClusteredColumnChart),
            new ChartTypeWrapper(ChartType.Stacked100Column, ChartGroupType.CategoryClusteredColumnChart),
            new ChartTypeWrapper(ChartType.ClusteredBar, ChartGroupType.BarGroupChart),
            new ChartTypeWrapper(ChartType.StackedBar, ChartGroupType.BarGroupChart),
            new ChartTypeWrapper(ChartType.Stacked100Bar, ChartGroupType.BarGroupChart),
            new ChartTypeWrapper(ChartType.Line, ChartGroupType.CategoryLineChart),
            new ChartTypeWrapper(ChartType.SmoothLine, ChartGroupType.CategoryLineChart),
            new ChartTypeWrapper(ChartType.StepLine, ChartGroupType.CategoryLineChart),
            new ChartTypeWrapper(ChartType.Area, ChartGroupType.CategoryAreaChart),
            new ChartTypeWrapper(ChartType.StackedArea, ChartGroupType.CategoryAreaChart),
            new ChartTypeWrapper(ChartType.SmoothArea, ChartGroupType.CategoryAreaChart),
            new ChartTypeWrapper(ChartType.Pie, ChartGroupType.PieGroupChart),
            new ChartTypeWrapper(ChartType.ThreeDPie, ChartGroupType.PieGroupChart),
            new ChartTypeWrapper(ChartType.Doughnut, ChartGroupType.DoughnutGroupChart),
            new ChartTypeWrapper(ChartType.ThreeDDoughnut, ChartGroupType.DoughnutGroupChart),
            new ChartTypeWrapper(ChartType.VerticalFunnel, ChartGroupType.FunnelGroupChart),
            new ChartTypeWrapper(ChartType.HorizontalFunnel, ChartGroupType.FunnelGroupChart),
            new ChartTypeWrapper(ChartType.GaugeChart, ChartGroupType.GaugeGroupChart),
        };

        public ChartTypeWrapper(ChartType nativeChartType, ChartGroupType chartGroupType)
        {
            NativeChartType = nativeChartType;
            ChartGroupType = chartGroupType;
        }

        public ChartType NativeChartType { get; private set; }

        public ChartGroupType ChartGroupType { get; private set; }

        public override string ToString()
        {
            return NativeChartType.ToString();
        }
    }

    public class GaugeTypeWrapper
    {
        public static readonly IList<GaugeTypeWrapper> SupportedGaugeTypes = Enum.GetValues(typeof(GaugeType)).Cast<GaugeType>()
            .Select(t => new GaugeTypeWrapper(t)).ToArray();

        public GaugeTypeWrapper(GaugeType gaugeKind)
        {
            GaugeKind = gaugeKind;
            var name = gaugeKind.ToString();
            // Radial kinds start with R (or are angular or financial); the others are linear.
            Category = name.StartsWith("R", StringComparison.Ordinal) || gaugeKind == GaugeType.AngularGauge || gaugeKind == GaugeType.FinancialGauge
                ? GaugeCategory.RadialGaugeType : GaugeCategory.LinearGaugeType;
            if (name.StartsWith("RQ", StringComparison.Ordinal))
                GaugeGroup = GaugeGroupType.RadialQuarterCircleGroup;
            else if (name.StartsWith("RSC", StringComparison.Ordinal))
                GaugeGroup = GaugeGroupType.RadialSemiCircleGroup;
            else if (name.StartsWith("B", StringComparison.Ordinal) || name.Contains("Bullet"))
                GaugeGroup = GaugeGroupType.BulletGroup;
            else if (name.StartsWith("C", StringComparison.Ordinal))
                GaugeGroup = GaugeGroupType.CylinderGroup;
            else
                GaugeGroup = Category == GaugeCategory.RadialGaugeType ? GaugeGroupType.RadialGroup : GaugeGroupType.LinearGroup;
        }

        public GaugeType GaugeKind { get; private set; }

        public GaugeType Value
        {
            get { return GaugeKind; }
        }

        public GaugeCategory Category { get; private set; }

        public GaugeGroupType GaugeGroup { get; private set; }

        public override string ToString()
        {
            return GaugeKind.ToString();
        }
    }
}
