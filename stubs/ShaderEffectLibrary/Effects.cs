// Stand-in for the WPF Shader Effects Library (namespace ShaderEffectLibrary, not served by any registry) as 025's effect
// picker lists it: each effect is a ShaderEffect holding its settings. The pixel shaders (.ps files) are not in the
// suite, so the effects set no shader and draw nothing of their own.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ShaderEffectLibrary
{
    /// <summary>
    /// Unlike the library's effects, none here declares an Input brush property registered with
    /// ShaderEffect.RegisterPixelShaderSamplerProperty. None has a constructor that sets
    /// PixelShader and calls UpdateShaderValue for each setting.
    /// </summary>
    public class BandedSwirlEffect : ShaderEffect
    {
        /// <summary>
        /// The metadata holds only the type's default value and no PixelShaderConstantCallback, so
        /// setting a value changes only the stored property. In the library each setting is bound
        /// to a pixel-shader constant register, so new values reach the shader.
        /// </summary>
        public static readonly DependencyProperty SwirlStrengthProperty = DependencyProperty.Register("SwirlStrength", typeof(double), typeof(BandedSwirlEffect), new UIPropertyMetadata(default(double)));
        public double SwirlStrength { get { return (double)GetValue(SwirlStrengthProperty); } set { SetValue(SwirlStrengthProperty, value); } }
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(BandedSwirlEffect), new UIPropertyMetadata(default(Point)));
        public Point Center { get { return (Point)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }
        public static readonly DependencyProperty DistanceThresholdProperty = DependencyProperty.Register("DistanceThreshold", typeof(double), typeof(BandedSwirlEffect), new UIPropertyMetadata(default(double)));
        public double DistanceThreshold { get { return (double)GetValue(DistanceThresholdProperty); } set { SetValue(DistanceThresholdProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new BandedSwirlEffect();
        }
    }

    public class BloomEffect : ShaderEffect
    {
        public static readonly DependencyProperty BloomIntensityProperty = DependencyProperty.Register("BloomIntensity", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(default(double)));
        public double BloomIntensity { get { return (double)GetValue(BloomIntensityProperty); } set { SetValue(BloomIntensityProperty, value); } }
        public static readonly DependencyProperty BaseIntensityProperty = DependencyProperty.Register("BaseIntensity", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(default(double)));
        public double BaseIntensity { get { return (double)GetValue(BaseIntensityProperty); } set { SetValue(BaseIntensityProperty, value); } }
        public static readonly DependencyProperty BloomSaturationProperty = DependencyProperty.Register("BloomSaturation", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(default(double)));
        public double BloomSaturation { get { return (double)GetValue(BloomSaturationProperty); } set { SetValue(BloomSaturationProperty, value); } }
        public static readonly DependencyProperty BaseSaturationProperty = DependencyProperty.Register("BaseSaturation", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(default(double)));
        public double BaseSaturation { get { return (double)GetValue(BaseSaturationProperty); } set { SetValue(BaseSaturationProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new BloomEffect();
        }
    }

    public class MonochromeEffect : ShaderEffect
    {
        public static readonly DependencyProperty FilterColorProperty = DependencyProperty.Register("FilterColor", typeof(Color), typeof(MonochromeEffect), new UIPropertyMetadata(default(Color)));
        public Color FilterColor { get { return (Color)GetValue(FilterColorProperty); } set { SetValue(FilterColorProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new MonochromeEffect();
        }
    }

    public class ColorToneEffect : ShaderEffect
    {
        public static readonly DependencyProperty DesaturationProperty = DependencyProperty.Register("Desaturation", typeof(double), typeof(ColorToneEffect), new UIPropertyMetadata(default(double)));
        public double Desaturation { get { return (double)GetValue(DesaturationProperty); } set { SetValue(DesaturationProperty, value); } }
        public static readonly DependencyProperty TonedProperty = DependencyProperty.Register("Toned", typeof(double), typeof(ColorToneEffect), new UIPropertyMetadata(default(double)));
        public double Toned { get { return (double)GetValue(TonedProperty); } set { SetValue(TonedProperty, value); } }
        public static readonly DependencyProperty LightColorProperty = DependencyProperty.Register("LightColor", typeof(Color), typeof(ColorToneEffect), new UIPropertyMetadata(default(Color)));
        public Color LightColor { get { return (Color)GetValue(LightColorProperty); } set { SetValue(LightColorProperty, value); } }
        public static readonly DependencyProperty DarkColorProperty = DependencyProperty.Register("DarkColor", typeof(Color), typeof(ColorToneEffect), new UIPropertyMetadata(default(Color)));
        public Color DarkColor { get { return (Color)GetValue(DarkColorProperty); } set { SetValue(DarkColorProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new ColorToneEffect();
        }
    }

    public class EmbossedEffect : ShaderEffect
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(EmbossedEffect), new UIPropertyMetadata(default(double)));
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(EmbossedEffect), new UIPropertyMetadata(default(double)));
        public double Amount { get { return (double)GetValue(AmountProperty); } set { SetValue(AmountProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new EmbossedEffect();
        }
    }

    public class SmoothMagnifyEffect : ShaderEffect
    {
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(SmoothMagnifyEffect), new UIPropertyMetadata(default(double)));
        public double InnerRadius { get { return (double)GetValue(InnerRadiusProperty); } set { SetValue(InnerRadiusProperty, value); } }
        public static readonly DependencyProperty OuterRadiusProperty = DependencyProperty.Register("OuterRadius", typeof(double), typeof(SmoothMagnifyEffect), new UIPropertyMetadata(default(double)));
        public double OuterRadius { get { return (double)GetValue(OuterRadiusProperty); } set { SetValue(OuterRadiusProperty, value); } }
        public static readonly DependencyProperty MagnificationProperty = DependencyProperty.Register("Magnification", typeof(double), typeof(SmoothMagnifyEffect), new UIPropertyMetadata(default(double)));
        public double Magnification { get { return (double)GetValue(MagnificationProperty); } set { SetValue(MagnificationProperty, value); } }
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(SmoothMagnifyEffect), new UIPropertyMetadata(default(Point)));
        public Point Center { get { return (Point)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new SmoothMagnifyEffect();
        }
    }

    public class InvertColorEffect : ShaderEffect
    {

        protected override Freezable CreateInstanceCore()
        {
            return new InvertColorEffect();
        }
    }

    public class PixelateEffect : ShaderEffect
    {
        public static readonly DependencyProperty HorizontalPixelCountsProperty = DependencyProperty.Register("HorizontalPixelCounts", typeof(double), typeof(PixelateEffect), new UIPropertyMetadata(default(double)));
        public double HorizontalPixelCounts { get { return (double)GetValue(HorizontalPixelCountsProperty); } set { SetValue(HorizontalPixelCountsProperty, value); } }
        public static readonly DependencyProperty VerticalPixelCountsProperty = DependencyProperty.Register("VerticalPixelCounts", typeof(double), typeof(PixelateEffect), new UIPropertyMetadata(default(double)));
        public double VerticalPixelCounts { get { return (double)GetValue(VerticalPixelCountsProperty); } set { SetValue(VerticalPixelCountsProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new PixelateEffect();
        }
    }

    public class RippleEffect : ShaderEffect
    {
        public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register("Amplitude", typeof(double), typeof(RippleEffect), new UIPropertyMetadata(default(double)));
        public double Amplitude { get { return (double)GetValue(AmplitudeProperty); } set { SetValue(AmplitudeProperty, value); } }
        public static readonly DependencyProperty FrequencyProperty = DependencyProperty.Register("Frequency", typeof(double), typeof(RippleEffect), new UIPropertyMetadata(default(double)));
        public double Frequency { get { return (double)GetValue(FrequencyProperty); } set { SetValue(FrequencyProperty, value); } }
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(RippleEffect), new UIPropertyMetadata(default(Point)));
        public Point Center { get { return (Point)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new RippleEffect();
        }
    }

    public class SharpenEffect : ShaderEffect
    {
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(SharpenEffect), new UIPropertyMetadata(default(double)));
        public double Amount { get { return (double)GetValue(AmountProperty); } set { SetValue(AmountProperty, value); } }
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(SharpenEffect), new UIPropertyMetadata(default(double)));
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new SharpenEffect();
        }
    }

    public class SwirlEffect : ShaderEffect
    {
        public static readonly DependencyProperty SwirlStrengthProperty = DependencyProperty.Register("SwirlStrength", typeof(double), typeof(SwirlEffect), new UIPropertyMetadata(default(double)));
        public double SwirlStrength { get { return (double)GetValue(SwirlStrengthProperty); } set { SetValue(SwirlStrengthProperty, value); } }
        public static readonly DependencyProperty AngleFrequencyProperty = DependencyProperty.Register("AngleFrequency", typeof(Vector), typeof(SwirlEffect), new UIPropertyMetadata(default(Vector)));
        public Vector AngleFrequency { get { return (Vector)GetValue(AngleFrequencyProperty); } set { SetValue(AngleFrequencyProperty, value); } }
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(SwirlEffect), new UIPropertyMetadata(default(Point)));
        public Point Center { get { return (Point)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new SwirlEffect();
        }
    }

    public class TransparentEffect : ShaderEffect
    {
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold", typeof(double), typeof(TransparentEffect), new UIPropertyMetadata(default(double)));
        public double Threshold { get { return (double)GetValue(ThresholdProperty); } set { SetValue(ThresholdProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new TransparentEffect();
        }
    }

    public class ZoomBlurEffect : ShaderEffect
    {
        public static readonly DependencyProperty BlurAmountProperty = DependencyProperty.Register("BlurAmount", typeof(double), typeof(ZoomBlurEffect), new UIPropertyMetadata(default(double)));
        public double BlurAmount { get { return (double)GetValue(BlurAmountProperty); } set { SetValue(BlurAmountProperty, value); } }
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(ZoomBlurEffect), new UIPropertyMetadata(default(Point)));
        public Point Center { get { return (Point)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return new ZoomBlurEffect();
        }
    }
}
