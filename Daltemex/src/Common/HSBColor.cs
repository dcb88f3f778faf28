/*
 * Holds a color as hue, saturation and brightness plus an alpha byte, in a value type compared
 * field by field. The constructor rejects saturation or brightness outside 0 to 1, while the
 * property setters clamp those values into range. Both the constructor and the Hue setter shift an
 * out-of-range hue by 360. Equality, Equals and GetHashCode all use the same four fields, so equal
 * colors hash alike.
 */
using System;

namespace Daltemex.Common
{
	/// <summary>
	/// Представляет блок цвета в формате HSB
	/// HSB - аналог модели RGB или CMYK, предназначенный для учета всего спектра цветов и подбора цветового спектра человеком
	/// </summary>
	public struct HSBColor
	{
		// LEFT 360 <--- Hue ---> RIGHT 360 
		// UP 1.0 | Saturation    | DOWN 0.0
		// UP 1.0 | Brightness    | DOWN 0.0
		double _Saturation;
		double _Hue;
		double _Brightness;

		// Added alpha for Daltemex Brush
		byte _Alpha;

		/// <summary>
		/// Uses exact double comparison, so two colors whose components differ only by rounding,
		/// such as 0.1+0.2 against 0.3, are unequal.
		/// </summary>
		public static bool operator ==(HSBColor color1, HSBColor color2)
		{
			if (color1.Alpha == color2.Alpha && color1.Hue == color2.Hue &&
				color1.Saturation == color2.Saturation && color1.Brightness == color2.Brightness)
			{
				return true;
			}
			
			return false;
		}

		public static bool operator !=(HSBColor color1, HSBColor color2)
		{
			return !(color1 == color2);
		}
		
        /// <summary>
        /// Throws for out-of-range saturation or brightness, unlike the setters, which silently
        /// clamp the same input.
        /// </summary>
        public HSBColor(byte alpha, double hue, double saturation, double brightness)
        {
            if (brightness > 1 || brightness < 0)
                throw new ArgumentException("Brightness must be between 0 - 1");
            if (saturation > 1 || saturation < 0)
                throw new ArgumentException("Saturation must be between 0 - 1");

            _Alpha = alpha;
            _Brightness = brightness;
            _Saturation = saturation;

            // Shifts by a single 360 step: -30 becomes 330 and 400 becomes 40.
            if (hue < 0)
                _Hue = hue + 360.0;
            else if (hue >= 360.0)
                _Hue = hue - 360.0;
            else
                _Hue = hue;
        }

		public byte Alpha
		{
			get
			{
				return _Alpha;
			}

			set
			{
				_Alpha = value;
			}
		}

		public double Hue
		{
			get
			{
				return _Hue;
			}

			set
			{
				if (value < 0)
					_Hue = value + 360.0;
				else if (value >= 360.0)
					_Hue = value - 360.0;
				else
					_Hue = value;
			}
		}

		public double Saturation
		{
			get
			{
				return _Saturation;
			}
			
			set
			{
				// Clamps instead of throwing: 1.5 is stored as 1 and -0.2 as 0.
				if (value < 0)
					_Saturation = 0;
				else if (value > 1)
					_Saturation = 1;
				else
					_Saturation = value;	
			}
		}

		public double Brightness
		{
			get
			{
				return _Brightness;
			}
			
			set
			{
				if (value < 0)
					_Brightness = 0;
				else if (value > 1)
					_Brightness = 1;
				else
					_Brightness = value;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is HSBColor && (HSBColor)obj == this)
			{
				return true;
			}

			return false;
		}
	
		/// <summary>
		/// XORs the four component hashes; colors equal under operator == have identical fields and
		/// therefore identical hashes.
		/// </summary>
		public override int GetHashCode()
		{
			double hue = this.Hue;
			return (hue.GetHashCode() ^ this.Saturation.GetHashCode() ^ this.Brightness.GetHashCode() ^ this.Alpha.GetHashCode());
		}
	}
}
