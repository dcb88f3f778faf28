// Stand-in for types of the vendor's Navigation assembly that 002's navigation bar, options window, serializer and
// themes use and that 002 does not hold, written from those callers: the pane of a navigation bar and the base of the
// navigation bar's theme dictionaries.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.Navigation {

	/// <summary>A pane of a <see cref="NavigationBar"/>: an expander with a title, images, a sort order and a size variant.</summary>
	public class NavigationPane : Expander {

		public static readonly DependencyProperty DefaultVisibilityProperty = DependencyProperty.Register("DefaultVisibility", typeof(Visibility), typeof(NavigationPane), new FrameworkPropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty DefaultSortOrderProperty = DependencyProperty.Register("DefaultSortOrder", typeof(int), typeof(NavigationPane), new FrameworkPropertyMetadata(0));
		public static readonly DependencyProperty ImageSourceLargeProperty = DependencyProperty.Register("ImageSourceLarge", typeof(ImageSource), typeof(NavigationPane), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ImageSourceSmallProperty = DependencyProperty.Register("ImageSourceSmall", typeof(ImageSource), typeof(NavigationPane), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NavigationPane), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty VariantSizeProperty = DependencyProperty.Register("VariantSize", typeof(NavigationPaneVariantSize), typeof(NavigationPane), new FrameworkPropertyMetadata(default(NavigationPaneVariantSize), FrameworkPropertyMetadataOptions.AffectsParentMeasure));

		/// <summary>Gets or sets the place of the pane in the bar's default order.</summary>
		public int DefaultSortOrder {
			get { return (int)GetValue(DefaultSortOrderProperty); }
			set { SetValue(DefaultSortOrderProperty, value); }
		}

		/// <summary>Gets or sets whether the pane shows when the bar's layout is reset.</summary>
		public Visibility DefaultVisibility {
			get { return (Visibility)GetValue(DefaultVisibilityProperty); }
			set { SetValue(DefaultVisibilityProperty, value); }
		}

		public ImageSource ImageSourceLarge {
			get { return (ImageSource)GetValue(ImageSourceLargeProperty); }
			set { SetValue(ImageSourceLargeProperty, value); }
		}

		public ImageSource ImageSourceSmall {
			get { return (ImageSource)GetValue(ImageSourceSmallProperty); }
			set { SetValue(ImageSourceSmallProperty, value); }
		}

		public string Title {
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>Gets or sets how large the pane's header is drawn.</summary>
		public NavigationPaneVariantSize VariantSize {
			get { return (NavigationPaneVariantSize)GetValue(VariantSizeProperty); }
			set { SetValue(VariantSizeProperty, value); }
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes {

	/// <summary>The base of the navigation bar's themed resource dictionaries.</summary>
	public abstract class NavigationBarBaseDictionary : ThemedResourceDictionary {

		public const string GroupName = "NavigationBar";

		public override string Group {
			get { return GroupName; }
		}
	}
}
