/*
 * Clamps a value between optional lower and upper bounds. The object overload looks at the runtime
 * type of the base value and hands Color, Int32Rect, Point, Rect, Size and Vector to typed
 * overloads; any other type is compared as a whole through IComparable. Bounds are cast with `as`,
 * so a bound of a different type turns into null and is ignored. Each typed overload clamps every
 * component on its own, applying the minimum first and then the maximum. When nothing moves, it
 * hands back the original base value.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	internal static partial class MinMaxHelper
	{
		/// <summary>
		/// Each channel is clamped separately. Base (A255,R10,G200,B50) with min (0,20,0,0) and max
		/// (255,255,100,255) gives (255,20,100,50): R is raised to 20 and G is lowered to 100.
		/// </summary>
		public static global::System.Nullable<global::System.Windows.Media.Color> MinMax(global::System.Nullable<global::System.Windows.Media.Color> baseValue, global::System.Nullable<global::System.Windows.Media.Color> minValue, global::System.Nullable<global::System.Windows.Media.Color> maxValue) {
			if (!baseValue.HasValue)
				return default(global::System.Nullable<global::System.Windows.Media.Color>);

			// This flag lets an untouched input come back as the same baseValue instead of a
			// rebuilt copy.
			bool changed = false;
			byte a = baseValue.Value.A;
			byte r = baseValue.Value.R;
			byte g = baseValue.Value.G;
			byte b = baseValue.Value.B;

			if (minValue.HasValue) {
				if (a < minValue.Value.A) { a = minValue.Value.A; changed = true; }
				if (r < minValue.Value.R) { r = minValue.Value.R; changed = true; }
				if (g < minValue.Value.G) { g = minValue.Value.G; changed = true; }
				if (b < minValue.Value.B) { b = minValue.Value.B; changed = true; }
			}

			// The maximum is applied after the minimum, so if a minimum component exceeds the
			// maximum component, the maximum wins. For min R 200 and max R 100, any R ends up at
			// most 100.
			if (maxValue.HasValue) {
				if (a > maxValue.Value.A) { a = maxValue.Value.A; changed = true; }
				if (r > maxValue.Value.R) { r = maxValue.Value.R; changed = true; }
				if (g > maxValue.Value.G) { g = maxValue.Value.G; changed = true; }
				if (b > maxValue.Value.B) { b = maxValue.Value.B; changed = true; }
			}

			// The components are bytes copied from real colors, so FromArgb needs no extra range
			// guard.
			if (changed)
				return new global::System.Nullable<global::System.Windows.Media.Color>(global::System.Windows.Media.Color.FromArgb(a, r, g, b));
			return baseValue;
		}
		/// <summary>
		/// X, Y, Width and Height are clamped as four independent integers. The bounds are not
		/// regions: a max rect limits the origin and the size separately and does not test
		/// containment.
		/// </summary>
		public static global::System.Nullable<global::System.Windows.Int32Rect> MinMax(global::System.Nullable<global::System.Windows.Int32Rect> baseValue, global::System.Nullable<global::System.Windows.Int32Rect> minValue, global::System.Nullable<global::System.Windows.Int32Rect> maxValue) {
			if (!baseValue.HasValue)
				return default(global::System.Nullable<global::System.Windows.Int32Rect>);

			bool changed = false;
			int x = baseValue.Value.X;
			int y = baseValue.Value.Y;
			int width = baseValue.Value.Width;
			int height = baseValue.Value.Height;

			if (minValue.HasValue) {
				if (x < minValue.Value.X) { x = minValue.Value.X; changed = true; }
				if (y < minValue.Value.Y) { y = minValue.Value.Y; changed = true; }
				if (width < minValue.Value.Width) { width = minValue.Value.Width; changed = true; }
				if (height < minValue.Value.Height) { height = minValue.Value.Height; changed = true; }
			}

			if (maxValue.HasValue) {
				if (x > maxValue.Value.X) { x = maxValue.Value.X; changed = true; }
				if (y > maxValue.Value.Y) { y = maxValue.Value.Y; changed = true; }
				if (width > maxValue.Value.Width) { width = maxValue.Value.Width; changed = true; }
				if (height > maxValue.Value.Height) { height = maxValue.Value.Height; changed = true; }
			}

			// The zero floor on size applies only on this rebuilt path. For example, a max width
			// of -5 drives width to -5, which becomes 0 here. An unchanged base is returned as it
			// was, even if its size is negative.
			if (changed)
				return new global::System.Nullable<global::System.Windows.Int32Rect>(new global::System.Windows.Int32Rect(x, y, global::System.Math.Max(width, 0), global::System.Math.Max(height, 0)));
			return baseValue;
		}
		/// <summary>
		/// A null base returns null whatever the bounds are. The typed overloads are tried in a
		/// fixed order before the generic comparison.
		/// </summary>
		public static object MinMax(object baseValue, object minValue, object maxValue) {
			if (baseValue == null)
				return null;

			if (baseValue is global::System.Windows.Media.Color)
				return MinMax(new global::System.Nullable<global::System.Windows.Media.Color>((global::System.Windows.Media.Color)baseValue), minValue as global::System.Nullable<global::System.Windows.Media.Color>, maxValue as global::System.Nullable<global::System.Windows.Media.Color>);
			if (baseValue is global::System.Windows.Int32Rect)
				return MinMax(new global::System.Nullable<global::System.Windows.Int32Rect>((global::System.Windows.Int32Rect)baseValue), minValue as global::System.Nullable<global::System.Windows.Int32Rect>, maxValue as global::System.Nullable<global::System.Windows.Int32Rect>);
			if (baseValue is global::System.Windows.Point)
				return MinMax(new global::System.Nullable<global::System.Windows.Point>((global::System.Windows.Point)baseValue), minValue as global::System.Nullable<global::System.Windows.Point>, maxValue as global::System.Nullable<global::System.Windows.Point>);
			if (baseValue is global::System.Windows.Rect)
				return MinMax(new global::System.Nullable<global::System.Windows.Rect>((global::System.Windows.Rect)baseValue), minValue as global::System.Nullable<global::System.Windows.Rect>, maxValue as global::System.Nullable<global::System.Windows.Rect>);
			if (baseValue is global::System.Windows.Size)
				return MinMax(new global::System.Nullable<global::System.Windows.Size>((global::System.Windows.Size)baseValue), minValue as global::System.Nullable<global::System.Windows.Size>, maxValue as global::System.Nullable<global::System.Windows.Size>);
			if (baseValue is global::System.Windows.Vector)
				return MinMax(new global::System.Nullable<global::System.Windows.Vector>((global::System.Windows.Vector)baseValue), minValue as global::System.Nullable<global::System.Windows.Vector>, maxValue as global::System.Nullable<global::System.Windows.Vector>);

			// A base that is neither one of the listed structs nor IComparable cannot be ordered,
			// so it is returned unchanged.
			global::System.IComparable comparable = baseValue as global::System.IComparable;
			if (comparable == null)
				return baseValue;

			// The bound is passed to CompareTo as it is, so it must be a type the base accepts;
			// Int32.CompareTo, for example, throws ArgumentException for a boxed double. The
			// minimum is checked and returned first. With base 5, min 10 and max 8 the result is
			// 10, whereas the typed overloads would let the maximum win.
			if ((minValue != null) && (comparable.CompareTo(minValue) < 0))
				return minValue;
			if ((maxValue != null) && (comparable.CompareTo(maxValue) > 0))
				return maxValue;

			return baseValue;
		}
		/// <summary>
		/// X and Y are clamped separately against the bound points' coordinates. With base (5,50),
		/// min (10,0) and max (100,20), the result is (10,20).
		/// </summary>
		public static global::System.Nullable<global::System.Windows.Point> MinMax(global::System.Nullable<global::System.Windows.Point> baseValue, global::System.Nullable<global::System.Windows.Point> minValue, global::System.Nullable<global::System.Windows.Point> maxValue) {
			if (!baseValue.HasValue)
				return default(global::System.Nullable<global::System.Windows.Point>);

			bool changed = false;
			double x = baseValue.Value.X;
			double y = baseValue.Value.Y;

			if (minValue.HasValue) {
				if (x < minValue.Value.X) { x = minValue.Value.X; changed = true; }
				if (y < minValue.Value.Y) { y = minValue.Value.Y; changed = true; }
			}

			if (maxValue.HasValue) {
				if (x > maxValue.Value.X) { x = maxValue.Value.X; changed = true; }
				if (y > maxValue.Value.Y) { y = maxValue.Value.Y; changed = true; }
			}

			if (changed)
				return new global::System.Nullable<global::System.Windows.Point>(new global::System.Windows.Point(x, y));
			return baseValue;
		}
		/// <summary>
		/// Like the Int32Rect overload, but on doubles. Comparisons with NaN are false, so a NaN
		/// component passes through both bounds unchanged.
		/// </summary>
		public static global::System.Nullable<global::System.Windows.Rect> MinMax(global::System.Nullable<global::System.Windows.Rect> baseValue, global::System.Nullable<global::System.Windows.Rect> minValue, global::System.Nullable<global::System.Windows.Rect> maxValue) {
			if (!baseValue.HasValue)
				return default(global::System.Nullable<global::System.Windows.Rect>);

			bool changed = false;
			double x = baseValue.Value.X;
			double y = baseValue.Value.Y;
			double width = baseValue.Value.Width;
			double height = baseValue.Value.Height;

			if (minValue.HasValue) {
				if (x < minValue.Value.X) { x = minValue.Value.X; changed = true; }
				if (y < minValue.Value.Y) { y = minValue.Value.Y; changed = true; }
				if (width < minValue.Value.Width) { width = minValue.Value.Width; changed = true; }
				if (height < minValue.Value.Height) { height = minValue.Value.Height; changed = true; }
			}

			if (maxValue.HasValue) {
				if (x > maxValue.Value.X) { x = maxValue.Value.X; changed = true; }
				if (y > maxValue.Value.Y) { y = maxValue.Value.Y; changed = true; }
				if (width > maxValue.Value.Width) { width = maxValue.Value.Width; changed = true; }
				if (height > maxValue.Value.Height) { height = maxValue.Value.Height; changed = true; }
			}

			// The Rect constructor rejects negative width or height, so Math.Max keeps a maximum
			// bound with a negative size from throwing here.
			if (changed)
				return new global::System.Nullable<global::System.Windows.Rect>(new global::System.Windows.Rect(x, y, global::System.Math.Max(width, 0d), global::System.Math.Max(height, 0d)));
			return baseValue;
		}
		/// <summary>
		/// Only Width and Height are clamped. The zero floor matters because the Size constructor
		/// rejects negative dimensions.
		/// </summary>
		public static global::System.Nullable<global::System.Windows.Size> MinMax(global::System.Nullable<global::System.Windows.Size> baseValue, global::System.Nullable<global::System.Windows.Size> minValue, global::System.Nullable<global::System.Windows.Size> maxValue) {
			if (!baseValue.HasValue)
				return default(global::System.Nullable<global::System.Windows.Size>);

			bool changed = false;
			double width = baseValue.Value.Width;
			double height = baseValue.Value.Height;

			if (minValue.HasValue) {
				if (width < minValue.Value.Width) { width = minValue.Value.Width; changed = true; }
				if (height < minValue.Value.Height) { height = minValue.Value.Height; changed = true; }
			}

			if (maxValue.HasValue) {
				if (width > maxValue.Value.Width) { width = maxValue.Value.Width; changed = true; }
				if (height > maxValue.Value.Height) { height = maxValue.Value.Height; changed = true; }
			}

			if (changed)
				return new global::System.Nullable<global::System.Windows.Size>(new global::System.Windows.Size(global::System.Math.Max(width, 0d), global::System.Math.Max(height, 0d)));
			return baseValue;
		}
		/// <summary>
		/// Clamped like Point. No zero floor is applied, because vector components may be negative.
		/// </summary>
		public static global::System.Nullable<global::System.Windows.Vector> MinMax(global::System.Nullable<global::System.Windows.Vector> baseValue, global::System.Nullable<global::System.Windows.Vector> minValue, global::System.Nullable<global::System.Windows.Vector> maxValue) {
			if (!baseValue.HasValue)
				return default(global::System.Nullable<global::System.Windows.Vector>);

			bool changed = false;
			double x = baseValue.Value.X;
			double y = baseValue.Value.Y;

			if (minValue.HasValue) {
				if (x < minValue.Value.X) { x = minValue.Value.X; changed = true; }
				if (y < minValue.Value.Y) { y = minValue.Value.Y; changed = true; }
			}

			if (maxValue.HasValue) {
				if (x > maxValue.Value.X) { x = maxValue.Value.X; changed = true; }
				if (y > maxValue.Value.Y) { y = maxValue.Value.Y; changed = true; }
			}

			if (changed)
				return new global::System.Nullable<global::System.Windows.Vector>(new global::System.Windows.Vector(x, y));
			return baseValue;
		}
	}
}
