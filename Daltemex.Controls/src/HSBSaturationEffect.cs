using System.Windows;
using System.Windows.Media.Effects;
using Daltemex.Moxie.ShaderEffects;

namespace Daltemex.Controls
{
    /// <summary>
    /// Saturation adjustment effect; Saturation feeds shader constant register 0 and Alpha feeds
    /// register 1, both starting at 1.
    /// </summary>
    public class HSBSaturationEffect : ShaderEffect
    {
        /// <summary>
        /// The register index here must match the one the compiled HSBSaturationEffect.ps reads
        /// Saturation from.
        /// </summary>
        public static readonly DependencyProperty SaturationProperty =
            DependencyProperty.Register("Saturation", typeof(float),
                typeof(HSBSaturationEffect), new UIPropertyMetadata(1.0f, PixelShaderConstantCallback(0)));

        public float Saturation
        {
            get { return (float)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }


        /// <summary>
        /// Define the alpha dependency property.
        /// </summary>
        public static readonly DependencyProperty AlphaProperty =
                DependencyProperty.Register("Alpha", typeof(float),
                    typeof(HSBSaturationEffect),
                    new UIPropertyMetadata(1.0f, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Define the alpha dependency property, with an initial value of 1, register the ps
        /// register 1, pixel shader register 1.
        /// </summary>
        public float Alpha
        {
            get
            {
                return (float)GetValue(AlphaProperty);
            }
            set
            {
                SetValue(AlphaProperty, value);
            }
        }

        /// <summary>
        /// Shared by all instances; the URI is set once in the static constructor before any
        /// instance assigns it.
        /// </summary>
        private static PixelShader _PixelShader = new PixelShader();

        /// <summary>
        /// Initializes a new instance of the <see cref="HSBSaturationEffect"/> class. 
        /// </summary>
        static HSBSaturationEffect()
        {
            // Point the UriSource to the compiled shader
            _PixelShader.UriSource = ShaderLibraryLoader.MakePackUri(@"HSBEffects/HSBSaturationEffect.ps");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HSBSaturationEffect"/> class. 
        /// Sets the PixelShader property to the shader and updates
        /// the shader variables Saturation and Alpha.
        /// </summary>
        public HSBSaturationEffect()
        {
            // Explicit updates send the default values of 1 to the shader, since defaults never
            // fire the constant callback.
            this.PixelShader = _PixelShader;
            UpdateShaderValue(SaturationProperty);
            UpdateShaderValue(AlphaProperty);
        }
    }
}
