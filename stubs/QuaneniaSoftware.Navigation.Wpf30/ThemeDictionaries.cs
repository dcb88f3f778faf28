// Stand-in for the theme dictionary classes of the vendor's Navigation assembly that 002's registrar names and 002
// does not hold, made like 002's own (BreadcrumbClassicDictionary and the others). Their XAML is missing, as that of
// 002's own dictionaries is.
using System;
using System.Reflection;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes {

	public sealed class BreadcrumbLunaMetallicDictionary : BreadcrumbCommonDictionary {

		private static BreadcrumbLunaMetallicDictionary instance;

		public static BreadcrumbLunaMetallicDictionary Instance {
			get { return instance ?? (instance = new BreadcrumbLunaMetallicDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/BreadcrumbLunaMetallicDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaMetallic.ToString(); }
		}
	}

	public sealed class BreadcrumbLunaNormalColorDictionary : BreadcrumbCommonDictionary {

		private static BreadcrumbLunaNormalColorDictionary instance;

		public static BreadcrumbLunaNormalColorDictionary Instance {
			get { return instance ?? (instance = new BreadcrumbLunaNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/BreadcrumbLunaNormalColorDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaNormalColor.ToString(); }
		}
	}

	public sealed class BreadcrumbRoyaleNormalColorDictionary : BreadcrumbCommonDictionary {

		private static BreadcrumbRoyaleNormalColorDictionary instance;

		public static BreadcrumbRoyaleNormalColorDictionary Instance {
			get { return instance ?? (instance = new BreadcrumbRoyaleNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/BreadcrumbRoyaleNormalColorDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.RoyaleNormalColor.ToString(); }
		}
	}

	public sealed class ExplorerBarAeroNormalColorDictionary : ThemedResourceDictionary {

		private static ExplorerBarAeroNormalColorDictionary instance;

		public static ExplorerBarAeroNormalColorDictionary Instance {
			get { return instance ?? (instance = new ExplorerBarAeroNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/ExplorerBar/ExplorerBar.Aero.NormalColor.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.AeroNormalColor.ToString(); }
		}

		public override string Group {
			get { return "ExplorerBar"; }
		}
	}

	public sealed class ExplorerBarClassicDictionary : ThemedResourceDictionary {

		private static ExplorerBarClassicDictionary instance;

		public static ExplorerBarClassicDictionary Instance {
			get { return instance ?? (instance = new ExplorerBarClassicDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/ExplorerBar/ExplorerBar.Classic.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.Classic.ToString(); }
		}

		public override string Group {
			get { return "ExplorerBar"; }
		}
	}

	public sealed class ExplorerBarLunaHomesteadDictionary : ThemedResourceDictionary {

		private static ExplorerBarLunaHomesteadDictionary instance;

		public static ExplorerBarLunaHomesteadDictionary Instance {
			get { return instance ?? (instance = new ExplorerBarLunaHomesteadDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/ExplorerBar/ExplorerBar.LunaHomestead.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaHomestead.ToString(); }
		}

		public override string Group {
			get { return "ExplorerBar"; }
		}
	}

	public sealed class ExplorerBarLunaMetallicDictionary : ThemedResourceDictionary {

		private static ExplorerBarLunaMetallicDictionary instance;

		public static ExplorerBarLunaMetallicDictionary Instance {
			get { return instance ?? (instance = new ExplorerBarLunaMetallicDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/ExplorerBar/ExplorerBar.LunaMetallic.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaMetallic.ToString(); }
		}

		public override string Group {
			get { return "ExplorerBar"; }
		}
	}

	public sealed class ExplorerBarLunaNormalColorDictionary : ThemedResourceDictionary {

		private static ExplorerBarLunaNormalColorDictionary instance;

		public static ExplorerBarLunaNormalColorDictionary Instance {
			get { return instance ?? (instance = new ExplorerBarLunaNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/ExplorerBar/ExplorerBar.Luna.NormalColor.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaNormalColor.ToString(); }
		}

		public override string Group {
			get { return "ExplorerBar"; }
		}
	}

	public sealed class ExplorerBarRoyaleNormalColorDictionary : ThemedResourceDictionary {

		private static ExplorerBarRoyaleNormalColorDictionary instance;

		public static ExplorerBarRoyaleNormalColorDictionary Instance {
			get { return instance ?? (instance = new ExplorerBarRoyaleNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/ExplorerBar/ExplorerBar.Royale.NormalColor.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.RoyaleNormalColor.ToString(); }
		}

		public override string Group {
			get { return "ExplorerBar"; }
		}
	}
}
