/*
 * Shows a two-dimensional color field for the channel the model's State leaves fixed, and lets the
 * user set the other two channels by clicking or dragging. Pointer positions are scaled to a 0–1
 * vector, mapped to two HSB or RGB components and written to the model. The model's
 * PropertyChanged then redraws the field through an effect on GradientRectangle and moves the
 * marker through the inverse mapping. The four effect instances are created once and reused, with
 * only their parameters changed on each redraw.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Common;
using Daltemex.Controls.Dialogs.Properties;

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// Gradient view that updates an IColorViewModel with HSB color information.
	/// </summary>
	public partial class GradientView : UserControl, IColorView
	{
		#region Member Variables

		/// <summary>
		/// Kept so the change handler can be detached when the model is replaced.
		/// </summary>
		private IColorViewModel _Model;
		private ColorMergeEffect _ColorsEffect = new ColorMergeEffect();
		private HSBHueEffect _HueEffect = new HSBHueEffect();
		private HSBSaturationEffect _SaturationEffect = new HSBSaturationEffect();
		private HSBBrightnessEffect _BrightnessEffect = new HSBBrightnessEffect();
		#endregion

		#region Constructor

		/// <summary>Create a new instance of the GradientView class.</summary>
		public GradientView()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>Gets or sets the model driving this view.</summary>
		public IColorViewModel Model
		{
			get { return (_Model); }
			set
			{
				DataContext = value;
				UpdateModel(value);
			}
		}

		private void RectangleMouseDown(object sender, MouseButtonEventArgs e)
		{
			var element = sender as FrameworkElement;
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// Capturing keeps move events arriving when the drag leaves the rectangle, and the
				// clamping in ConvertFromUIPosition pins such points to the edge.
				element.CaptureMouse();
				var position = e.GetPosition(element);
				var mPosition = ConvertFromUIPosition(position, ActualWidth, ActualHeight);
				UpdateColorFromPosition(mPosition, _Model);
			}
		}
		private void RectangleMouseUp(object sender, MouseButtonEventArgs e)
		{
			var element = sender as FrameworkElement;
			element.ReleaseMouseCapture();
		}
		private void RectangleMouseMove(object sender, MouseEventArgs e)
		{
			var element = sender as FrameworkElement;
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				var position = e.GetPosition(element);
				var mPosition = ConvertFromUIPosition(position, ActualWidth, ActualHeight);
				UpdateColorFromPosition(mPosition, _Model);
			}
		}
		private void UpdateModel(IColorViewModel newModel)
		{
			// The old model's handler is detached first, so a replaced model no longer redraws
			// this view; the new model is drawn before subscribing, so the view matches it at
			// once.
			if (_Model != null)
			{
				var inpc = _Model as INotifyPropertyChanged;
				if (inpc != null) inpc.PropertyChanged -= propertyChanged_PropertyChanged;
			}
			_Model = newModel;
			if (newModel != null)
			{
				UpdateGradientFromModel(newModel);
				UpdatePositionFromModel(newModel);
				var inpc = _Model as INotifyPropertyChanged;
				if (inpc != null) inpc.PropertyChanged += propertyChanged_PropertyChanged;
			}

		}

		private void propertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change redraws both field and marker, since each depends on State and
			// the current color.
			if (_Model != null)
			{
				UpdateGradientFromModel(_Model);
				UpdatePositionFromModel(_Model);
			}
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			// The marker's translation is in pixels, so it must be recomputed from the model for
			// the new size.
			if (_Model != null)
			{
				UpdatePositionFromModel(_Model);
			}
		}

		private void UpdatePositionFromModel(IColorViewModel model)
		{
			var position = GetPositionFromModel(model);
			var screenPosition = ConvertToUIPosition(position, ActualWidth, ActualHeight);
			EllipseTranslation.X = screenPosition.X;
			EllipseTranslation.Y = screenPosition.Y;
		}

		private void UpdateGradientFromModel(IColorViewModel model)
		{
			// In the HSB modes the effect draws the field from the fixed channel and alpha, with
			// Alpha state sharing the Saturation field; HSBColor.Alpha is divided by 255 to give
			// the effect a 0–1 value.
			Color tl, tr, bl, br;
			switch (model.State)
			{
				case HSBState.Hue:
					_HueEffect.Hue = (float)model.HSBColor.Hue / 360f;
					_HueEffect.Alpha = model.HSBColor.Alpha / 255f;
					GradientRectangle.Effect = _HueEffect;
					break;
				case HSBState.Saturation:
				case HSBState.Alpha:
					_SaturationEffect.Saturation = (float)model.HSBColor.Saturation;
					_SaturationEffect.Alpha = model.HSBColor.Alpha / 255f;
					GradientRectangle.Effect = _SaturationEffect;
					break;
				case HSBState.Brightness:
					_BrightnessEffect.Brightness = (float)model.HSBColor.Brightness;
					_BrightnessEffect.Alpha = model.HSBColor.Alpha / 255f;
					GradientRectangle.Effect = _BrightnessEffect;
					break;
				// RGB modes pass four corner colors for the effect to blend.
				case HSBState.Red:
					GetRedColors(model.Color, out tl, out tr, out bl, out br);
					_ColorsEffect.TopLeftColor = tl;
					_ColorsEffect.TopRightColor = tr;
					_ColorsEffect.BottomLeftColor = bl;
					_ColorsEffect.BottomRightColor = br;
					GradientRectangle.Effect = _ColorsEffect;
					break;
				case HSBState.Green:
					GetGreenColors(model.Color, out tl, out tr, out bl, out br);
					_ColorsEffect.TopLeftColor = tl;
					_ColorsEffect.TopRightColor = tr;
					_ColorsEffect.BottomLeftColor = bl;
					_ColorsEffect.BottomRightColor = br;
					GradientRectangle.Effect = _ColorsEffect;
					break;
				case HSBState.Blue:
					GetBlueColors(model.Color, out tl, out tr, out bl, out br);
					_ColorsEffect.TopLeftColor = tl;
					_ColorsEffect.TopRightColor = tr;
					_ColorsEffect.BottomLeftColor = bl;
					_ColorsEffect.BottomRightColor = br;
					GradientRectangle.Effect = _ColorsEffect;
					break;
			}
		}
		/// <summary>
		/// X maps to green and upward Y to red, so top-left is red, top-right yellow, bottom-right
		/// lime and bottom-left holds only the model's blue; each corner keeps the model's blue and
		/// alpha.
		/// </summary>
		private static void GetBlueColors(Color color, out Color topLeft, out Color topRight, out Color bottomLeft, out Color bottomRight)
		{			
			color.R = color.G = 0;
			topLeft = Colors.Red;
			topRight = Colors.Yellow;
			bottomRight = Colors.Lime;
			bottomLeft = color;
			topLeft.B = topRight.B = bottomRight.B = color.B;
			topLeft.A = topRight.A = bottomRight.A = color.A;
		}
		/// <summary>
		/// X maps to blue and upward Y to red: top-left red, top-right magenta, bottom-right blue,
		/// bottom-left only the model's green; each corner keeps the model's green and alpha.
		/// </summary>
		private static void GetGreenColors(Color color, out Color topLeft, out Color topRight, out Color bottomLeft, out Color bottomRight)
		{	
			color.B = color.R = 0;
			topLeft = Colors.Red;
			topRight = Colors.Magenta;
			bottomRight = Colors.Blue;
			bottomLeft = color;
			topLeft.G = topRight.G = bottomRight.G = color.G;
			topLeft.A = topRight.A = bottomRight.A = color.A;
		}
		/// <summary>
		/// X maps to blue and upward Y to green: lime, cyan, blue, and the model's red alone at the
		/// bottom-left, each corner with the model's red and alpha.
		/// </summary>
		private static void GetRedColors(Color color, out Color topLeft, out Color topRight, out Color bottomLeft, out Color bottomRight)
		{	
			color.B = color.G = 0;
			topLeft = Colors.Lime;
			topRight = Colors.Cyan;
			bottomRight = Colors.Blue;
			bottomLeft = color;
			topLeft.R = topRight.R = bottomRight.R = color.R;
			topLeft.A = topRight.A = bottomRight.A = color.A;
		}
		/// <summary>
		/// Scales a point to 0–1 on each axis and clamps it, so on a 100×100 view the point (150,
		/// -10) gives (1, 0).
		/// </summary>
		private static Vector ConvertFromUIPosition(Point position, double width, double height)
		{
			var resultX = position.X / width;
			if (resultX > 1) resultX = 1;
			else if (resultX < 0) resultX = 0;
			var resultY = position.Y / height;
			if (resultY > 1) resultY = 1;
			else if (resultY < 0) resultY = 0;
			return new Vector(resultX, resultY);
		}
		/// <summary>
		/// Y is inverted so the top edge is the maximum: in Hue mode the position (0.25, 0.75) sets
		/// saturation 0.25 and brightness 0.25. Byte casts truncate, so X = 0.5 gives 127.
		/// </summary>
		private static void UpdateColorFromPosition(Vector position, IColorViewModel model)
		{
			var HSB = model.HSBColor;
			var color = model.Color;
			switch (model.State)
			{
				case HSBState.Hue:
					HSB.Saturation = position.X;
					HSB.Brightness = 1 - position.Y;
					model.HSBColor = HSB;
					break;
				case HSBState.Saturation:
				case HSBState.Alpha:
					// Scaling by just under 360 keeps the hue below 360 at the right edge.
					HSB.Hue = position.X * 359.999999;
					HSB.Brightness = 1 - position.Y;
					model.HSBColor = HSB;
					break;
				case HSBState.Brightness:
					HSB.Hue = position.X * 359.999999;
					HSB.Saturation = 1 - position.Y;
					model.HSBColor = HSB;
					break;
				case HSBState.Red:
					color.B = (byte)(position.X * 255);
					color.G = (byte)((1 - position.Y) * 255);
					model.Color = color;
					break;
				case HSBState.Green:
					color.B = (byte)(position.X * 255);
					color.R = (byte)((1 - position.Y) * 255);
					model.Color = color;
					break;
				case HSBState.Blue:
					color.G = (byte)(position.X * 255);
					color.R = (byte)((1 - position.Y) * 255);
					model.Color = color;
					break;
			}
		}
		/// <summary>
		/// Inverse of UpdateColorFromPosition, giving the marker's 0–1 position for the current
		/// color; a State not handled here falls back to (0, 0), the top-left corner.
		/// </summary>
		private static Vector GetPositionFromModel(IColorViewModel model)
		{
			switch (model.State)
			{
				case HSBState.Hue:
					return new Vector(model.HSBColor.Saturation, 1 - model.HSBColor.Brightness);
				case HSBState.Saturation:
				case HSBState.Alpha:
					return new Vector(model.HSBColor.Hue / 360, 1 - model.HSBColor.Brightness);
				case HSBState.Brightness:
					return new Vector(model.HSBColor.Hue / 360, 1 - model.HSBColor.Saturation);
				case HSBState.Red:
					return new Vector(model.Color.B / 255.0, 1 - (model.Color.G / 255.0));
				case HSBState.Green:
					return new Vector(model.Color.B / 255.0, 1 - (model.Color.R / 255.0));
				case HSBState.Blue:
					return new Vector(model.Color.G / 255.0, 1 - (model.Color.R / 255.0));
			}
			return new Vector();
		}
		/// <summary>
		/// Clamps the vector to 0–1 before scaling so the marker stays inside the control.
		/// </summary>
		private static Point ConvertToUIPosition(Vector position, double width, double height)
		{
			if (position.X > 1) position.X = 1;
			else if (position.X < 0) position.X = 0;
			if (position.Y > 1) position.Y = 1;
			else if (position.Y < 0) position.Y = 0;
			return new Point(position.X * width, position.Y * height);
		}
	}
}
