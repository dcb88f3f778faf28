// Stand-in for the layout engine's chart render styles and label formats (Daltemex.Presentation.ChartElements): the names the designers use.
namespace Daltemex.Presentation.ChartElements
{
    public enum AreaRenderStyle
    {
    }

    public enum BarRenderStyle
    {
        Stacked,
    }

    public enum FunnelRenderStyle
    {
    }

    public enum LineRenderStyle
    {
    }

    public enum PointMarkerRenderStyle
    {
    }

    public enum ChartingLabelFormat
    {
        Chart,
        Gauge,
    }

    public enum ChartElementType
    {
        Axis,
        Chart,
        Area,
        ConstantLine,
    }
}
