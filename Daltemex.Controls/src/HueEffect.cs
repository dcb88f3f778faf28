/*
 * A WPF shader effect that loads the HSBEffects/HueEffect.ps pixel shader once and feeds it three
 * float constants. Saturation, Alpha and Brightness each default to 1.0. Each is tied through
 * PixelShaderConstantCallback to one shader register: Saturation to 0, Alpha to 1, Brightness to
 * 2. Every instance shares the same PixelShader object.
 */
using System.Windows;
using System.Windows.Media.Effects;
using Daltemex.Moxie.ShaderEffects;

namespace Daltemex.Controls
{
	public class HueEffect : ShaderEffect
	{	// Singleton
		/// <summary>
		/// Created and given its URI in the static constructor, then assigned to every instance.
		/// </summary>
		private static PixelShader _PixelShader = new PixelShader();
		
		public static readonly DependencyProperty SaturationProperty;
		public static readonly DependencyProperty AlphaProperty;
		public static readonly DependencyProperty BrightnessProperty;
		
		#region Properties

		public float Saturation
		{
			get { return (float)GetValue(SaturationProperty); }
			set { SetValue(SaturationProperty, value); }
		}
		
		public float Brightness
		{
			get { return (float)GetValue(BrightnessProperty);}
			set { SetValue(BrightnessProperty, value); }
		}
		
		public float Alpha
		{
			get { return (float)GetValue(AlphaProperty); }
			set { SetValue(AlphaProperty, value); }
		}
		#endregion

		static HueEffect()
		{	//PixelShader
			// The register numbers must match the constant registers the shader reads. These
			// properties are typed float, so a double value is rejected by SetValue.
			SaturationProperty = DependencyProperty.Register("Saturation", typeof(float), typeof(HueEffect), new UIPropertyMetadata(1.0f, PixelShaderConstantCallback(0)));
			AlphaProperty = DependencyProperty.Register("Alpha", typeof(float), typeof(HueEffect), new UIPropertyMetadata(1.0f, PixelShaderConstantCallback(1)));
			BrightnessProperty = DependencyProperty.Register("Brightness", typeof(float), typeof(HueEffect), new UIPropertyMetadata(1.0f, PixelShaderConstantCallback(2)));
			
			_PixelShader.UriSource = ShaderLibraryLoader.MakePackUri("HSBEffects/HueEffect.ps");
		}


		/// <summary>
		/// Pushes the current values into the shader so it starts with the defaults, not unset
		/// registers.
		/// </summary>
		public HueEffect()
		{	PixelShader = _PixelShader;
			UpdateShaderValue(SaturationProperty);
			UpdateShaderValue(BrightnessProperty);
			UpdateShaderValue(AlphaProperty);
		}
	}
}
