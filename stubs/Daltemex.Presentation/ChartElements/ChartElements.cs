// Stand-in for the layout engine's chart elements (Daltemex.Presentation.ChartElements): the parts of a chart zone the
// chart property dialog edits (the chart itself, its axes), as freezables holding their settings.
using System;
using System.Windows;

namespace Daltemex.Presentation.ChartElements
{
    public abstract partial class ChartElement : Freezable
    {
        public abstract ChartElementType ElementType { get; }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public partial class ChartAxisElement : ChartElement
    {
        public static readonly DependencyProperty AxisTypeProperty = PropertyManager.Register<AxisType>("AxisType", typeof(ChartAxisElement));

        public AxisType AxisType { get { return (AxisType)GetValue(AxisTypeProperty); } set { SetValue(AxisTypeProperty, value); } }

        public override ChartElementType ElementType
        {
            get { return ChartElementType.Axis; }
        }
    }
}
