using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Daltemex.Moxie.ShaderEffects;
using Color = System.Windows.Media.Color;

namespace Daltemex.Controls
{
    /// <summary>
    /// Pixel shader effect that blends four corner colours across the element, with each colour
    /// sent to its own shader register.
    /// </summary>
    public class ColorMergeEffect : ShaderEffect
    {
        #region PixelShader

        /// <summary>PixelShader property</summary>
        private static readonly PixelShader _PixelShader = new PixelShader();

        /// <summary>PixelShader constructor</summary>
        static ColorMergeEffect()
        {
            // The compiled shader is loaded once and the same PixelShader instance is shared by
            // every effect instance.
            _PixelShader.UriSource = ShaderLibraryLoader.MakePackUri("HSBEffects/ColorMergeEffect.ps");
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorMergeEffect"/> class.
        /// </summary>
        public ColorMergeEffect()
        {
            // The shader has to be assigned before the register values are pushed, or the pushed
            // values have nowhere to go.
            PixelShader = _PixelShader;

            // Pushes the defaults (white) into shader registers 0 to 3, because the constant
            // callbacks only fire when a value changes.
            UpdateShaderValue(TopLeftColorProperty);
            UpdateShaderValue(TopRightColorProperty);
            UpdateShaderValue(BottomLeftColorProperty);
            UpdateShaderValue(BottomRightColorProperty);
        }

        #region TopLeftColorProperty

        /// <summary>
        /// Gets or sets the color of the top left corner 
        /// </summary>
        public System.Windows.Media.Color TopLeftColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(TopLeftColorProperty);
            }
            set
            {
                SetValue(TopLeftColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the top left corner 
        /// </summary>
        public static readonly DependencyProperty TopLeftColorProperty =
            DependencyProperty.Register("TopLeftColor", typeof(System.Windows.Media.Color), typeof(ColorMergeEffect),
                                        new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(0)));

        #endregion

        #region TopRightColor

        /// <summary>
        /// Gets or sets the color of the top right corner 
        /// </summary>
        public System.Windows.Media.Color TopRightColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(TopRightColorProperty);
            }
            set
            {
                SetValue(TopRightColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the top right corner 
        /// </summary>
        public static readonly DependencyProperty TopRightColorProperty =
            DependencyProperty.Register("TopRightColor", typeof(System.Windows.Media.Color), typeof(ColorMergeEffect),
                                        new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(1)));

        #endregion

        #region BottomLeftColor

        /// <summary>
        /// Gets or sets the color of the bottom left corner 
        /// </summary>
        public System.Windows.Media.Color BottomLeftColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(BottomLeftColorProperty);
            }
            set
            {
                SetValue(BottomLeftColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the bottom left corner 
        /// </summary>
        public static readonly DependencyProperty BottomLeftColorProperty =
            DependencyProperty.Register("BottomLeftColor", typeof(System.Windows.Media.Color), typeof(ColorMergeEffect),
                                        new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(2)));

        #endregion

        #region BottomRightColor

        /// <summary>
        /// Gets or sets the color of the bottom right corner 
        /// </summary>
        public System.Windows.Media.Color BottomRightColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(BottomRightColorProperty);
            }
            set
            {
                SetValue(BottomRightColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the bottom right corner 
        /// </summary>
        public static readonly DependencyProperty BottomRightColorProperty =
            DependencyProperty.Register("BottomRightColor", typeof(System.Windows.Media.Color), typeof(ColorMergeEffect),
                                        new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(3)));

        #endregion

    }
}
