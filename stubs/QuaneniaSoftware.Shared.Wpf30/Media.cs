// Stand-in for the vendor shared base's media helpers (QuaneniaSoftware.Windows.Media): walks of the visual tree
// and a colour value with the mixes the controls ask for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Media {

	/// <summary>What a filtered walk of the visual descendants does with an element.</summary>
	public enum VisualDescendantFilterBehavior {
		ContinueIncludeSelfIncludeChildren,
		ContinueIncludeSelfSkipChildren,
		ContinueSkipSelfIncludeChildren,
		ContinueSkipSelfSkipChildren,
		Stop,
	}

	/// <summary>Walks of the visual tree (with the logical tree where the visual tree ends, as inside popups).</summary>
	public static class VisualTreeHelperExtended {

		/// <summary>Returns the nearest ancestor of <paramref name="obj"/> (not itself) that is of <paramref name="type"/>.</summary>
		public static DependencyObject GetAncestor(DependencyObject obj, Type type) {
			return obj == null ? null : GetCurrentOrAncestor(GetParent(obj), type);
		}

		/// <summary>Returns <paramref name="obj"/> or its nearest ancestor that is of <paramref name="type"/>.</summary>
		public static DependencyObject GetCurrentOrAncestor(DependencyObject obj, Type type) {
			for (DependencyObject current = obj; current != null; current = GetParent(current)) {
				if (type == null || type.IsInstanceOfType(current))
					return current;
			}
			return null;
		}

		/// <summary>Returns the popup that holds <paramref name="obj"/>, or <c>null</c>.</summary>
		public static Popup GetAncestorPopup(DependencyObject obj) {
			for (DependencyObject current = obj; current != null; current = GetParent(current)) {
				Popup popup = current as Popup;
				if (popup != null)
					return popup;
				FrameworkElement element = current as FrameworkElement;
				if (element != null && element.Parent is Popup)
					return (Popup)element.Parent;
			}
			return null;
		}

		/// <summary>Returns the topmost ancestor of <paramref name="obj"/>.</summary>
		public static DependencyObject GetRoot(DependencyObject obj) {
			DependencyObject root = obj;
			for (DependencyObject current = obj; current != null; current = GetParent(current))
				root = current;
			return root;
		}

		/// <summary>Returns the first visual descendant of <paramref name="obj"/> that is of <paramref name="type"/>.</summary>
		public static DependencyObject GetFirstDescendant(DependencyObject obj, Type type) {
			return GetDescendant(obj, type, 0);
		}

		/// <summary>Returns the visual descendant of <paramref name="obj"/> of <paramref name="type"/> at <paramref name="index"/> in document order.</summary>
		public static DependencyObject GetDescendant(DependencyObject obj, Type type, int index) {
			foreach (DependencyObject descendant in GetAllDescendants(obj, type)) {
				if (index-- == 0)
					return descendant;
			}
			return null;
		}

		/// <summary>Returns the visual descendants of <paramref name="obj"/> that are of <paramref name="type"/>, in document order.</summary>
		public static IEnumerable<DependencyObject> GetAllDescendants(DependencyObject obj, Type type) {
			if (obj == null)
				yield break;
			int count = GetChildrenCount(obj);
			for (int index = 0; index < count; index++) {
				DependencyObject child = VisualTreeHelper.GetChild(obj, index);
				if (type == null || type.IsInstanceOfType(child))
					yield return child;
				foreach (DependencyObject descendant in GetAllDescendants(child, type))
					yield return descendant;
			}
		}

		/// <summary>Returns the first focusable visual descendant of <paramref name="obj"/>.</summary>
		public static UIElement GetFirstFocusableDescendant(DependencyObject obj) {
			return GetFirstFocusableDescendant(obj, null);
		}

		/// <summary>Returns the first focusable visual descendant of <paramref name="obj"/> that <paramref name="filter"/> lets through.</summary>
		public static UIElement GetFirstFocusableDescendant(DependencyObject obj, Func<DependencyObject, VisualDescendantFilterBehavior> filter) {
			bool stop = false;
			return FindFocusable(obj, filter, ref stop);
		}

		/// <summary>Returns the focusable element after <paramref name="current"/> inside <paramref name="area"/>, in document order.</summary>
		public static DependencyObject GetNextFocusable(DependencyObject current, DependencyObject area) {
			List<UIElement> focusables = GetFocusables(area);
			int index = focusables.IndexOf(current as UIElement);
			return index + 1 < focusables.Count ? focusables[index + 1] : null;
		}

		/// <summary>Returns the focusable element before <paramref name="current"/> inside <paramref name="area"/>, in document order.</summary>
		public static DependencyObject GetPreviousFocusable(DependencyObject current, DependencyObject area) {
			List<UIElement> focusables = GetFocusables(area);
			int index = focusables.IndexOf(current as UIElement);
			if (index == -1)
				index = focusables.Count;
			return index > 0 ? focusables[index - 1] : null;
		}

		private static List<UIElement> GetFocusables(DependencyObject area) {
			List<UIElement> focusables = new List<UIElement>();
			foreach (DependencyObject descendant in GetAllDescendants(area, typeof(UIElement))) {
				if (IsFocusable((UIElement)descendant))
					focusables.Add((UIElement)descendant);
			}
			return focusables;
		}

		private static UIElement FindFocusable(DependencyObject obj, Func<DependencyObject, VisualDescendantFilterBehavior> filter, ref bool stop) {
			int count = GetChildrenCount(obj);
			for (int index = 0; index < count && !stop; index++) {
				DependencyObject child = VisualTreeHelper.GetChild(obj, index);
				VisualDescendantFilterBehavior behavior = filter != null ? filter(child) : VisualDescendantFilterBehavior.ContinueIncludeSelfIncludeChildren;
				if (behavior == VisualDescendantFilterBehavior.Stop) {
					stop = true;
					return null;
				}
				bool includeSelf = behavior == VisualDescendantFilterBehavior.ContinueIncludeSelfIncludeChildren || behavior == VisualDescendantFilterBehavior.ContinueIncludeSelfSkipChildren;
				bool includeChildren = behavior == VisualDescendantFilterBehavior.ContinueIncludeSelfIncludeChildren || behavior == VisualDescendantFilterBehavior.ContinueSkipSelfIncludeChildren;
				UIElement element = child as UIElement;
				if (includeSelf && element != null && IsFocusable(element))
					return element;
				if (includeChildren) {
					UIElement found = FindFocusable(child, filter, ref stop);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		private static bool IsFocusable(UIElement element) {
			return element.Focusable && element.IsEnabled && element.IsVisible && KeyboardNavigation.GetIsTabStop(element);
		}

		private static int GetChildrenCount(DependencyObject obj) {
			return (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetChildrenCount(obj) : 0;
		}

		private static DependencyObject GetParent(DependencyObject obj) {
			DependencyObject parent = (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(obj) : null;
			if (parent == null) {
				FrameworkElement element = obj as FrameworkElement;
				if (element != null)
					parent = element.Parent;
				else {
					FrameworkContentElement contentElement = obj as FrameworkContentElement;
					if (contentElement != null)
						parent = contentElement.Parent;
				}
			}
			return parent;
		}
	}

	/// <summary>A colour (alpha, red, green, blue) with the conversions and mixes the controls use.</summary>
	public struct UIColor : IEquatable<UIColor> {

		private readonly byte a, r, g, b;

		public UIColor(byte a, byte r, byte g, byte b) {
			this.a = a;
			this.r = r;
			this.g = g;
			this.b = b;
		}

		public byte A { get { return a; } }
		public byte R { get { return r; } }
		public byte G { get { return g; } }
		public byte B { get { return b; } }

		public static UIColor FromColor(Color color) {
			return new UIColor(color.A, color.R, color.G, color.B);
		}

		/// <summary>Returns the complement (each of red, green, blue inverted) of <paramref name="color"/> with <paramref name="alpha"/>.</summary>
		public static UIColor FromColorComplement(Color color, byte alpha) {
			return new UIColor(alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
		}

		/// <summary>Returns <paramref name="color1"/> mixed with <paramref name="amount"/> (0 to 1) of <paramref name="color2"/>.</summary>
		public static UIColor FromMix(Color color1, Color color2, double amount) {
			amount = Math.Max(0, Math.Min(1, amount));
			return new UIColor(Mix(color1.A, color2.A, amount), Mix(color1.R, color2.R, amount), Mix(color1.G, color2.G, amount), Mix(color1.B, color2.B, amount));
		}

		/// <summary>Returns the colour of a web colour text: a name ("red") or "#rgb", "#rrggbb", "#aarrggbb".</summary>
		public static UIColor FromWebColor(string webColor) {
			if (string.IsNullOrEmpty(webColor)) throw new ArgumentNullException("webColor");
			string text = webColor.Trim();
			if (text.StartsWith("#", StringComparison.Ordinal) && text.Length == 4)
				text = new string(new char[] { '#', text[1], text[1], text[2], text[2], text[3], text[3] });
			try {
				return FromColor((Color)ColorConverter.ConvertFromString(text));
			}
			catch (FormatException e) {
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a web colour.", webColor), "webColor", e);
			}
		}

		public Color ToColor() {
			return Color.FromArgb(a, r, g, b);
		}

		public bool Equals(UIColor other) {
			return a == other.a && r == other.r && g == other.g && b == other.b;
		}

		public override bool Equals(object obj) {
			return obj is UIColor && Equals((UIColor)obj);
		}

		public override int GetHashCode() {
			return (a << 24) | (r << 16) | (g << 8) | b;
		}

		public override string ToString() {
			return ToColor().ToString(CultureInfo.InvariantCulture);
		}

		private static byte Mix(byte value1, byte value2, double amount) {
			return (byte)Math.Round(value1 + (value2 - value1) * amount);
		}
	}
}
