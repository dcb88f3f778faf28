/*
 * Lets a slider edit one channel of a color held in a view model, with the model's State choosing
 * which channel. The slider value is taken as a fraction: hue is scaled by 360, alpha, red, green
 * and blue by 255, and saturation and brightness pass through unchanged. Each change reads the
 * model's current color, alters one component and writes the whole color back. Model must be set
 * before the slider raises ValueChanged, because the handler reads it directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Daltemex.Common;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for ColorSliderView.xaml
    /// </summary>
	public partial class ColorSliderView : UserControl, IColorView
	{
		private IColorSliderViewModel _Model;

        public ColorSliderView()
        {
            InitializeComponent();
		}

		public IColorSliderViewModel Model
		{
			get
			{
				return _Model;
			}
			set
			{
				// Bindings in the XAML resolve against the same object the slider handler writes
				// to.
				DataContext = value;

				_Model = value;
			}
		}

        private void Slider_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e )
        {
            HSBColor absoluteHSBColor = _Model.HSBColor;
            Color absoluteColor = _Model.Color;

            switch ( _Model.State )
            {
                case HSBState.Hue:
                    {
						absoluteHSBColor.Hue = e.NewValue * 360;

						_Model.HSBColor = absoluteHSBColor;

						break;
                    }

                case HSBState.Saturation:
                    {
						absoluteHSBColor.Saturation = e.NewValue;

						_Model.HSBColor = absoluteHSBColor;

						break;
                    }

                case HSBState.Brightness:
                    {
						absoluteHSBColor.Brightness = e.NewValue;

						_Model.HSBColor = absoluteHSBColor;

						break;
                    }

                case HSBState.Alpha:
                    {
						// The cast truncates, so a slider value of 0.5 gives 127, not 128.
						absoluteColor.A = (byte) ( e.NewValue * 255 );

						_Model.Color = absoluteColor;

						break;
                    }

                case HSBState.Red:
                    {
						absoluteColor.R = (byte) ( e.NewValue * 255 );

						_Model.Color = absoluteColor;

						break;
                    }

                case HSBState.Green:
                    {
                        absoluteColor.G = (byte) ( e.NewValue * 255 );

                        _Model.Color = absoluteColor;

                        break;
                    }

                case HSBState.Blue:
                    {
						absoluteColor.B = (byte) ( e.NewValue * 255 );

						_Model.Color = absoluteColor;

						break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

		IColorViewModel IColorView.Model
		{
			get
			{
				return Model;
			}

			set
			{
				// A model that is not an IColorSliderViewModel is stored as null.
				Model = value as IColorSliderViewModel;
			}
		}
	}
}
