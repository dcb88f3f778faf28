/*
 * Turns slider movements into edits of a color model: the Model setter binds the model as
 * DataContext, and each value change rewrites the single HSB or RGBA channel chosen by the model's
 * State, then assigns the whole color back to the model.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls.Dialogs.Properties;

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// View for a color slider.
	/// </summary>
	public partial class ColorSliderView : UserControl, IColorView
	{
		#region Member Variables

		private IColorSliderViewModel _Model;

		#endregion

		#region Constructor

		/// <summary>Create a new instance of the ColorSliderView class.</summary>
		public ColorSliderView()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>Gets or sets the model driving this view.</summary>
		public IColorSliderViewModel Model
		{
			get { return (_Model); }
			set
			{
				DataContext = value;
				_Model = value;
			}
		}

		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			var HSB = _Model.HSBColor;
			var color = _Model.Color;

			switch (_Model.State)
			{
				case HSBState.Hue:
					// The slider value is read as a fraction of the channel's range, so 0.5 gives
					// hue 180, and in the byte channels below 0.5 * 255 = 127.5 truncates to 127.
					HSB.Hue = e.NewValue * 360;
					_Model.HSBColor = HSB;
					break;
				case HSBState.Saturation:
					HSB.Saturation = e.NewValue;
					_Model.HSBColor = HSB;
					break;
				case HSBState.Brightness:
					HSB.Brightness = e.NewValue;
					_Model.HSBColor = HSB;
					break;
				case HSBState.Alpha:
					color.A = (byte)(e.NewValue * 255);
					_Model.Color = color;
					break;
				case HSBState.Red:
					color.R = (byte)(e.NewValue * 255);
					_Model.Color = color;
					break;
				case HSBState.Green:
					color.G = (byte)(e.NewValue * 255);
					_Model.Color = color;
					break;
				case HSBState.Blue:
					color.B = (byte)(e.NewValue * 255);
					_Model.Color = color;
					break;
			}
		}

		#region IColorView Implementation

		IColorViewModel IColorView.Model
		{
			get { return (Model as IColorViewModel); }
			// If the assigned model is not an IColorSliderViewModel, the cast yields null and
			// Model is cleared.
			set { Model = value as IColorSliderViewModel; }
		}

		#endregion
	}
}
