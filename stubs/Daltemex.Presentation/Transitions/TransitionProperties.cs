// Stand-in for the layout engine's transitions (Daltemex.Presentation.Transitions): how a zone comes in and goes out
// (a cut, a random effect, or a transition effect with its settings and duration). The player's shader effects are
// not rebuilt: a transition effect holds its settings only. Generated from the settings the designers name; the
// transitions' other members are in Transitions.cs.
using System;
using System.Windows;

namespace Daltemex.Presentation.Transitions
{
    /// <summary>A way a zone comes in or goes out.</summary>
    public abstract partial class Transition : Freezable
    {
        public static readonly DependencyProperty DurationProperty = PropertyManager.Register<TimeSpan>("Duration", typeof(Transition), TimeSpan.FromSeconds(1));
        public TimeSpan Duration { get { return (TimeSpan)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
    }

    /// <summary>An effect drawn between a zone's old and new content.</summary>
    public abstract partial class TransitionEffect : Freezable
    {
    }

    public partial class BandedSwirlTransitionEffect : TransitionEffect
    {
    }

    public partial class BlindsTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty BlindCountProperty = PropertyManager.Register<int>("BlindCount", typeof(BlindsTransitionEffect), 5);
        public int BlindCount { get { return (int)GetValue(BlindCountProperty); } set { SetValue(BlindCountProperty, value); } }
        public static readonly DependencyProperty DirectionProperty = PropertyManager.Register<BlindsDirection>("Direction", typeof(BlindsTransitionEffect));
        public BlindsDirection Direction { get { return (BlindsDirection)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }
    }

    public partial class CircleRevealTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty EdgeBlurProperty = PropertyManager.Register<double>("EdgeBlur", typeof(CircleRevealTransitionEffect), 0.2);
        public double EdgeBlur { get { return (double)GetValue(EdgeBlurProperty); } set { SetValue(EdgeBlurProperty, value); } }
    }

    public partial class CircleStretchTransitionEffect : TransitionEffect
    {
    }

    public partial class DissolveTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty ScaleProperty = PropertyManager.Register<double>("Scale", typeof(DissolveTransitionEffect), 1d);
        public double Scale { get { return (double)GetValue(ScaleProperty); } set { SetValue(ScaleProperty, value); } }
    }

    public partial class FadeTransitionEffect : TransitionEffect
    {
    }

    public partial class LineRevealTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty BlurAmountProperty = PropertyManager.Register<double>("BlurAmount", typeof(LineRevealTransitionEffect), 0.2);
        public double BlurAmount { get { return (double)GetValue(BlurAmountProperty); } set { SetValue(BlurAmountProperty, value); } }
        public static readonly DependencyProperty DirectionProperty = PropertyManager.Register<RevealDirection>("Direction", typeof(LineRevealTransitionEffect));
        public RevealDirection Direction { get { return (RevealDirection)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }
    }

    public partial class MostBrightTransitionEffect : TransitionEffect
    {
    }

    public partial class RadialWiggleTransitionEffect : TransitionEffect
    {
    }

    public partial class RandomCircleRevealTransitionEffect : TransitionEffect
    {
    }

    public partial class RippleTransitionEffect : TransitionEffect
    {
    }

    public partial class ShrinkTransitionEffect : TransitionEffect
    {
    }

    public partial class SlideTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty DirectionProperty = PropertyManager.Register<RevealDirection>("Direction", typeof(SlideTransitionEffect));
        public RevealDirection Direction { get { return (RevealDirection)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }
    }

    public partial class SwirlTransitionEffect : TransitionEffect
    {
        public static readonly DependencyProperty TwistAmountProperty = PropertyManager.Register<double>("TwistAmount", typeof(SwirlTransitionEffect), 10d);
        public double TwistAmount { get { return (double)GetValue(TwistAmountProperty); } set { SetValue(TwistAmountProperty, value); } }
    }

    public partial class WaterTransitionEffect : TransitionEffect
    {
    }

    public partial class WaterfallTransitionEffect : TransitionEffect
    {
    }

    public partial class WaveTransitionEffect : TransitionEffect
    {
    }
}
