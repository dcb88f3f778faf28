using System.Windows;
using System.Windows.Media.Effects;
using Daltemex.Moxie.ShaderEffects;

namespace Daltemex.Controls
{
    /// <summary>
    /// The brightness effect.
    /// </summary>
    public class HSBBrightnessEffect : ShaderEffect
    {
        /// <summary>
        ///   Define the brightness dependency proporty.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty =
                DependencyProperty.Register("Brightness", typeof(float),
                    typeof(HSBBrightnessEffect),
                    new UIPropertyMetadata(1.0f, PixelShaderConstantCallback(0)));

        /// <summary>
        /// Define the brightness dependency property
        /// affects the property, with an initial value of 1, register the ps 
        /// register 0, pixel shader register 0.
        /// </summary>
        public float Brightness
        {
            get
            {
                return (float)GetValue(BrightnessProperty);
            }
            set
            {
                SetValue(BrightnessProperty, value);
            }
        }

        /// <summary>
        /// Define the alpha dependency property.
        /// </summary>
        public static readonly DependencyProperty AlphaProperty =
                DependencyProperty.Register("Alpha", typeof(float),
                    typeof(HSBBrightnessEffect),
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
        /// One shader object is shared by every instance, so the pack URI is loaded once for the
        /// type.
        /// </summary>
        private static PixelShader _PixelShader = new PixelShader();

        /// <summary>
        /// Initializes a new instance of the <see cref="HSBBrightnessEffect"/> class. 
        /// Initializes a new instance of BrightnessEffect.
        /// </summary>
        static HSBBrightnessEffect()
        {
            // Point the UriSource to the compiled shader
            _PixelShader.UriSource = ShaderLibraryLoader.MakePackUri(@"HSBEffects/HSBBrightnessEffect.ps");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HSBBrightnessEffect"/> class. 
        /// Initializes a new instance of BrightnessEffect.
        /// Sets the PixelShader property to the shader and updates
        /// the shader variables Brightness and Alpha.
        /// </summary>
        public HSBBrightnessEffect()
        {
            // The register values are pushed explicitly because a property left at its default of
            // 1 raises no change callback, and the shader would otherwise never receive it.
            this.PixelShader = _PixelShader;
            UpdateShaderValue(BrightnessProperty);
            UpdateShaderValue(AlphaProperty);
        }
    }
}
