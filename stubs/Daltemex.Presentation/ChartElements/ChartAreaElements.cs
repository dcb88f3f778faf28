// Stand-in for the layout engine's chart elements the Layout Designer's chart properties edit beside the axes
// (Daltemex.Presentation.ChartElements): the plot area (series styles, palette, point labels, grid), the constant lines
// drawn across it, and the identity an undo step finds an element again by.
using System;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.Presentation.ChartElements
{
    public abstract partial class ChartElement
    {
        public static readonly DependencyProperty IdProperty = PropertyManager.Register<string>("Id", typeof(ChartElement));

        /// <summary>The element's identity within its chart (a new one for each element; copies keep it).</summary>
        public string Id
        {
            get
            {
                var id = (string)GetValue(IdProperty);
                if (id == null)
                {
                    id = Guid.NewGuid().ToString("N");
                    SetValue(IdProperty, id);
                }
                return id;
            }
            set { SetValue(IdProperty, value); }
        }
    }

    /// <summary>The plot area of a chart.</summary>
    public class ChartAreaElement : ChartElement
    {
        public static readonly DependencyProperty AreaStyleProperty = PropertyManager.Register<AreaRenderStyle>("AreaStyle", typeof(ChartAreaElement));
        public AreaRenderStyle AreaStyle { get { return (AreaRenderStyle)GetValue(AreaStyleProperty); } set { SetValue(AreaStyleProperty, value); } }
        public static readonly DependencyProperty BarStyleProperty = PropertyManager.Register<BarRenderStyle>("BarStyle", typeof(ChartAreaElement));
        public BarRenderStyle BarStyle { get { return (BarRenderStyle)GetValue(BarStyleProperty); } set { SetValue(BarStyleProperty, value); } }
        public static readonly DependencyProperty FunnelStyleProperty = PropertyManager.Register<FunnelRenderStyle>("FunnelStyle", typeof(ChartAreaElement));
        public FunnelRenderStyle FunnelStyle { get { return (FunnelRenderStyle)GetValue(FunnelStyleProperty); } set { SetValue(FunnelStyleProperty, value); } }
        public static readonly DependencyProperty LineStyleProperty = PropertyManager.Register<LineRenderStyle>("LineStyle", typeof(ChartAreaElement));
        public LineRenderStyle LineStyle { get { return (LineRenderStyle)GetValue(LineStyleProperty); } set { SetValue(LineStyleProperty, value); } }
        public static readonly DependencyProperty PointMarkerStyleProperty = PropertyManager.Register<PointMarkerRenderStyle>("PointMarkerStyle", typeof(ChartAreaElement));
        public PointMarkerRenderStyle PointMarkerStyle { get { return (PointMarkerRenderStyle)GetValue(PointMarkerStyleProperty); } set { SetValue(PointMarkerStyleProperty, value); } }
        public static readonly DependencyProperty PaletteProperty = PropertyManager.Register<string>("Palette", typeof(ChartAreaElement));
        public string Palette { get { return (string)GetValue(PaletteProperty); } set { SetValue(PaletteProperty, value); } }
        public static readonly DependencyProperty DataPointLabelBackgroundProperty = PropertyManager.Register<Brush>("DataPointLabelBackground", typeof(ChartAreaElement));
        public Brush DataPointLabelBackground { get { return (Brush)GetValue(DataPointLabelBackgroundProperty); } set { SetValue(DataPointLabelBackgroundProperty, value); } }
        public static readonly DependencyProperty DataPointLabelFontFamilyProperty = PropertyManager.Register<FontFamily>("DataPointLabelFontFamily", typeof(ChartAreaElement));
        public FontFamily DataPointLabelFontFamily { get { return (FontFamily)GetValue(DataPointLabelFontFamilyProperty); } set { SetValue(DataPointLabelFontFamilyProperty, value); } }
        public static readonly DependencyProperty DataPointLabelFontSizeProperty = PropertyManager.Register<double>("DataPointLabelFontSize", typeof(ChartAreaElement), 12d);
        public double DataPointLabelFontSize { get { return (double)GetValue(DataPointLabelFontSizeProperty); } set { SetValue(DataPointLabelFontSizeProperty, value); } }
        public static readonly DependencyProperty DataPointLabelFontStyleProperty = PropertyManager.Register<FontStyle>("DataPointLabelFontStyle", typeof(ChartAreaElement), FontStyles.Normal);
        public FontStyle DataPointLabelFontStyle { get { return (FontStyle)GetValue(DataPointLabelFontStyleProperty); } set { SetValue(DataPointLabelFontStyleProperty, value); } }
        public static readonly DependencyProperty DataPointLabelFontWeightProperty = PropertyManager.Register<FontWeight>("DataPointLabelFontWeight", typeof(ChartAreaElement), FontWeights.Normal);
        public FontWeight DataPointLabelFontWeight { get { return (FontWeight)GetValue(DataPointLabelFontWeightProperty); } set { SetValue(DataPointLabelFontWeightProperty, value); } }
        public static readonly DependencyProperty DataPointLabelForegroundProperty = PropertyManager.Register<Brush>("DataPointLabelForeground", typeof(ChartAreaElement));
        public Brush DataPointLabelForeground { get { return (Brush)GetValue(DataPointLabelForegroundProperty); } set { SetValue(DataPointLabelForegroundProperty, value); } }
        public static readonly DependencyProperty ShowGridProperty = PropertyManager.Register<bool>("ShowGrid", typeof(ChartAreaElement));
        public bool ShowGrid { get { return (bool)GetValue(ShowGridProperty); } set { SetValue(ShowGridProperty, value); } }
        public static readonly DependencyProperty ShowPointLabelsProperty = PropertyManager.Register<bool>("ShowPointLabels", typeof(ChartAreaElement));
        public bool ShowPointLabels { get { return (bool)GetValue(ShowPointLabelsProperty); } set { SetValue(ShowPointLabelsProperty, value); } }

        public override ChartElementType ElementType
        {
            get { return ChartElementType.Area; }
        }
    }

    /// <summary>A line across a chart at a constant value.</summary>
    public class ChartConstantLine : ChartElement
    {
        public static readonly DependencyProperty ShowLineProperty = PropertyManager.Register<bool>("ShowLine", typeof(ChartConstantLine), true);
        public bool ShowLine { get { return (bool)GetValue(ShowLineProperty); } set { SetValue(ShowLineProperty, value); } }
        public static readonly DependencyProperty BrushProperty = PropertyManager.Register<Brush>("Brush", typeof(ChartConstantLine));
        public Brush Brush { get { return (Brush)GetValue(BrushProperty); } set { SetValue(BrushProperty, value); } }
        public static readonly DependencyProperty ThicknessProperty = PropertyManager.Register<double>("Thickness", typeof(ChartConstantLine), 1d);
        public double Thickness { get { return (double)GetValue(ThicknessProperty); } set { SetValue(ThicknessProperty, value); } }
        public static readonly DependencyProperty ValueProperty = PropertyManager.Register<double>("Value", typeof(ChartConstantLine));
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public override ChartElementType ElementType
        {
            get { return ChartElementType.ConstantLine; }
        }
    }
}

namespace Daltemex.Presentation.ChartElements
{
    /// <summary>An axis's labels and scale.</summary>
    public partial class ChartAxisElement
    {
        public static readonly DependencyProperty FontFamilyProperty = PropertyManager.Register<FontFamily>("FontFamily", typeof(ChartAxisElement));
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public static readonly DependencyProperty FontSizeProperty = PropertyManager.Register<double>("FontSize", typeof(ChartAxisElement), 12d);
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public static readonly DependencyProperty FontStyleProperty = PropertyManager.Register<FontStyle>("FontStyle", typeof(ChartAxisElement), FontStyles.Normal);
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public static readonly DependencyProperty FontWeightProperty = PropertyManager.Register<FontWeight>("FontWeight", typeof(ChartAxisElement), FontWeights.Normal);
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public static readonly DependencyProperty ForegroundProperty = PropertyManager.Register<Brush>("Foreground", typeof(ChartAxisElement));
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public static readonly DependencyProperty FromProperty = PropertyManager.Register<double>("From", typeof(ChartAxisElement));
        public double From { get { return (double)GetValue(FromProperty); } set { SetValue(FromProperty, value); } }
        public static readonly DependencyProperty IsTimeProperty = PropertyManager.Register<bool>("IsTime", typeof(ChartAxisElement));
        public bool IsTime { get { return (bool)GetValue(IsTimeProperty); } set { SetValue(IsTimeProperty, value); } }
        public static readonly DependencyProperty MaxValueProperty = PropertyManager.Register<double?>("MaxValue", typeof(ChartAxisElement));
        public double? MaxValue { get { return (double?)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
        public static readonly DependencyProperty MinValueProperty = PropertyManager.Register<double?>("MinValue", typeof(ChartAxisElement));
        public double? MinValue { get { return (double?)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }
        public static readonly DependencyProperty OriginProperty = PropertyManager.Register<double>("Origin", typeof(ChartAxisElement));
        public double Origin { get { return (double)GetValue(OriginProperty); } set { SetValue(OriginProperty, value); } }
        public static readonly DependencyProperty StepProperty = PropertyManager.Register<double?>("Step", typeof(ChartAxisElement));
        public double? Step { get { return (double?)GetValue(StepProperty); } set { SetValue(StepProperty, value); } }
        public static readonly DependencyProperty LabelFormatProperty = PropertyManager.Register<string>("LabelFormat", typeof(ChartAxisElement));
        public string LabelFormat { get { return (string)GetValue(LabelFormatProperty); } set { SetValue(LabelFormatProperty, value); } }
        public static readonly DependencyProperty LabelRotationProperty = PropertyManager.Register<double>("LabelRotation", typeof(ChartAxisElement));
        public double LabelRotation { get { return (double)GetValue(LabelRotationProperty); } set { SetValue(LabelRotationProperty, value); } }
        public static readonly DependencyProperty ShowLabelsProperty = PropertyManager.Register<bool>("ShowLabels", typeof(ChartAxisElement), true);
        public bool ShowLabels { get { return (bool)GetValue(ShowLabelsProperty); } set { SetValue(ShowLabelsProperty, value); } }
    }
}
