// Stand-in for the theme dictionary classes of the vendor's Editors assembly that 001's registrar names and 001 does
// not hold, made like 001's EditorsClassicDictionary. Their XAML is missing, as that of 001's own dictionaries is.
using System;
using System.Reflection;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.Editors.Themes {

	/// <summary>The XAML dictionary of the Editors assembly for the LunaHomestead theme.</summary>
	public sealed class EditorsLunaHomesteadDictionary : EditorsCommonDictionary {

		private static EditorsLunaHomesteadDictionary instance;

		public static EditorsLunaHomesteadDictionary Instance {
			get { return instance ?? (instance = new EditorsLunaHomesteadDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsLunaHomesteadDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaHomestead.ToString(); }
		}
	}

	/// <summary>The XAML dictionary of the Editors assembly for the LunaMetallic theme.</summary>
	public sealed class EditorsLunaMetallicDictionary : EditorsCommonDictionary {

		private static EditorsLunaMetallicDictionary instance;

		public static EditorsLunaMetallicDictionary Instance {
			get { return instance ?? (instance = new EditorsLunaMetallicDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsLunaMetallicDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaMetallic.ToString(); }
		}
	}

	/// <summary>The XAML dictionary of the Editors assembly for the LunaNormalColor theme.</summary>
	public sealed class EditorsLunaNormalColorDictionary : EditorsCommonDictionary {

		private static EditorsLunaNormalColorDictionary instance;

		public static EditorsLunaNormalColorDictionary Instance {
			get { return instance ?? (instance = new EditorsLunaNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsLunaNormalColorDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.LunaNormalColor.ToString(); }
		}
	}

	/// <summary>The XAML dictionary of the Editors assembly for the Office2007Black theme.</summary>
	public sealed class EditorsOffice2007BlackDictionary : EditorsCommonDictionary {

		private static EditorsOffice2007BlackDictionary instance;

		public static EditorsOffice2007BlackDictionary Instance {
			get { return instance ?? (instance = new EditorsOffice2007BlackDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsOffice2007BlackDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.Office2007Black.ToString(); }
		}
	}

	/// <summary>The XAML dictionary of the Editors assembly for the Office2007Blue theme.</summary>
	public sealed class EditorsOffice2007BlueDictionary : EditorsCommonDictionary {

		private static EditorsOffice2007BlueDictionary instance;

		public static EditorsOffice2007BlueDictionary Instance {
			get { return instance ?? (instance = new EditorsOffice2007BlueDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsOffice2007BlueDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.Office2007Blue.ToString(); }
		}
	}

	/// <summary>The XAML dictionary of the Editors assembly for the Office2007Silver theme.</summary>
	public sealed class EditorsOffice2007SilverDictionary : EditorsCommonDictionary {

		private static EditorsOffice2007SilverDictionary instance;

		public static EditorsOffice2007SilverDictionary Instance {
			get { return instance ?? (instance = new EditorsOffice2007SilverDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsOffice2007SilverDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.Office2007Silver.ToString(); }
		}
	}

	/// <summary>The XAML dictionary of the Editors assembly for the RoyaleNormalColor theme.</summary>
	public sealed class EditorsRoyaleNormalColorDictionary : EditorsCommonDictionary {

		private static EditorsRoyaleNormalColorDictionary instance;

		public static EditorsRoyaleNormalColorDictionary Instance {
			get { return instance ?? (instance = new EditorsRoyaleNormalColorDictionary()); }
		}

		public override Uri LocationUri {
			get { return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(), @"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsRoyaleNormalColorDictionary.xaml"); }
		}

		public override string Theme {
			get { return CommonThemeName.RoyaleNormalColor.ToString(); }
		}
	}
}
