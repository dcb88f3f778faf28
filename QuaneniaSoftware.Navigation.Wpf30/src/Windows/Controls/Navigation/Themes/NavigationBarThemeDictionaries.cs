using System;
using System.Reflection;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes
{
	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for an Aero color scheme.
	/// </summary>
	public sealed class NavigationBarAeroNormalColorDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarAeroNormalColorDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarAeroNormalColorDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarAeroNormalColorDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.Aero.NormalColor.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.AeroNormalColor.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a HighContrast color scheme.
	/// </summary>
	public sealed class NavigationBarHighContrastDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarHighContrastDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarHighContrastDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarHighContrastDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.HighContrast.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.HighContrast.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Luna Homestead color scheme.
	/// </summary>
	public sealed class NavigationBarLunaHomesteadDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarLunaHomesteadDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarLunaHomesteadDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarLunaHomesteadDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.LunaHomestead.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.LunaHomestead.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Luna Metallic color scheme.
	/// </summary>
	public sealed class NavigationBarLunaMetallicDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarLunaMetallicDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarLunaMetallicDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarLunaMetallicDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.LunaMetallic.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.LunaMetallic.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Luna NormalColor color scheme.
	/// </summary>
	public sealed class NavigationBarLunaNormalColorDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarLunaNormalColorDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarLunaNormalColorDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarLunaNormalColorDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.Luna.NormalColor.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.LunaNormalColor.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Classic color scheme.
	/// </summary>
	public sealed class NavigationBarClassicDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarClassicDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarClassicDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarClassicDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.Classic.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.Classic.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Office2007 Black color scheme.
	/// </summary>
	public sealed class NavigationBarOffice2007BlackDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarOffice2007BlackDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarOffice2007BlackDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarOffice2007BlackDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.Office2007.Black.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.Office2007Black.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Office2007 Blue color scheme.
	/// </summary>
	public sealed class NavigationBarOffice2007BlueDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarOffice2007BlueDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarOffice2007BlueDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarOffice2007BlueDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.Office2007.Blue.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.Office2007Blue.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Registers all assembly-provided resource dictionaries for this assembly with the ThemeManager.
	/// </summary>
	public class NavigationAssemblyThemedResourceDictionaryRegistrar : AssemblyThemedResourceDictionaryRegistrar
	{
		private static bool registered;		// Determines whether or not Register has already been called

		/// <summary>
		/// Registers all resource dictionaries provided by this assembly for automatic use by controls.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void Register()
		{
			// Avoid multiple registrations
			if (registered)
				return;
			registered = true;

			// Register themed dictionaries
			ThemeManager.Register(CommonThemeName.AeroNormalColor.ToString(), @"Themes/Breadcrumb/Breadcrumb.Aero.NormalColor.xaml", typeof(BreadcrumbAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.HighContrast.ToString(), @"Themes/Breadcrumb/Breadcrumb.Classic.xaml", typeof(BreadcrumbClassicDictionary));
			ThemeManager.Register(CommonThemeName.Classic.ToString(), @"Themes/Breadcrumb/Breadcrumb.Classic.xaml", typeof(BreadcrumbClassicDictionary));
			ThemeManager.Register(CommonThemeName.LunaHomestead.ToString(), @"Themes/Breadcrumb/Breadcrumb.LunaHomestead.xaml", typeof(BreadcrumbLunaHomesteadDictionary));
			ThemeManager.Register(CommonThemeName.LunaMetallic.ToString(), @"Themes/Breadcrumb/Breadcrumb.LunaMetallic.xaml", typeof(BreadcrumbLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.LunaNormalColor.ToString(), @"Themes/Breadcrumb/Breadcrumb.Luna.NormalColor.xaml", typeof(BreadcrumbLunaNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Black.ToString(), @"Themes/Breadcrumb/Breadcrumb.Office2007.Black.xaml", typeof(BreadcrumbAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Blue.ToString(), @"Themes/Breadcrumb/Breadcrumb.Office2007.Blue.xaml", typeof(BreadcrumbAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Silver.ToString(), @"Themes/Breadcrumb/Breadcrumb.Office2007.Silver.xaml", typeof(BreadcrumbAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Royale.ToString(), @"Themes/Breadcrumb/Breadcrumb.Royale.NormalColor.xaml", typeof(BreadcrumbRoyaleNormalColorDictionary));

			ThemeManager.Register(CommonThemeName.AeroNormalColor.ToString(), @"Themes/ExplorerBar/ExplorerBar.Aero.NormalColor.xaml", typeof(ExplorerBarAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Classic.ToString(), @"Themes/ExplorerBar/ExplorerBar.Classic.xaml", typeof(ExplorerBarClassicDictionary));
			ThemeManager.Register(CommonThemeName.HighContrast.ToString(), @"Themes/ExplorerBar/ExplorerBar.Classic.xaml", typeof(ExplorerBarClassicDictionary));
			ThemeManager.Register(CommonThemeName.LunaHomestead.ToString(), @"Themes/ExplorerBar/ExplorerBar.LunaHomestead.xaml", typeof(ExplorerBarLunaHomesteadDictionary));
			ThemeManager.Register(CommonThemeName.LunaMetallic.ToString(), @"Themes/ExplorerBar/ExplorerBar.LunaMetallic.xaml", typeof(ExplorerBarLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.LunaNormalColor.ToString(), @"Themes/ExplorerBar/ExplorerBar.Luna.NormalColor.xaml", typeof(ExplorerBarLunaNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Black.ToString(), @"Themes/ExplorerBar/ExplorerBar.LunaMetallic.xaml", typeof(ExplorerBarLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Blue.ToString(), @"Themes/ExplorerBar/ExplorerBar.Luna.NormalColor.xaml", typeof(ExplorerBarLunaNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Silver.ToString(), @"Themes/ExplorerBar/ExplorerBar.LunaMetallic.xaml", typeof(ExplorerBarLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.Royale.ToString(), @"Themes/ExplorerBar/ExplorerBar.Royale.NormalColor.xaml", typeof(ExplorerBarRoyaleNormalColorDictionary));

			ThemeManager.Register(CommonThemeName.AeroNormalColor.ToString(), @"Themes/NavigationBar/NavigationBar.Aero.NormalColor.xaml", typeof(NavigationBarAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Classic.ToString(), @"Themes/NavigationBar/NavigationBar.Classic.xaml", typeof(NavigationBarClassicDictionary));
			ThemeManager.Register(CommonThemeName.HighContrast.ToString(), @"Themes/NavigationBar/NavigationBar.HighContrast.xaml", typeof(NavigationBarHighContrastDictionary));
			ThemeManager.Register(CommonThemeName.LunaHomestead.ToString(), @"Themes/NavigationBar/NavigationBar.LunaHomestead.xaml", typeof(NavigationBarLunaHomesteadDictionary));
			ThemeManager.Register(CommonThemeName.LunaMetallic.ToString(), @"Themes/NavigationBar/NavigationBar.LunaMetallic.xaml", typeof(NavigationBarLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.LunaNormalColor.ToString(), @"Themes/NavigationBar/NavigationBar.Luna.NormalColor.xaml", typeof(NavigationBarLunaNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Black.ToString(), @"Themes/NavigationBar/NavigationBar.Office2007.Black.xaml", typeof(NavigationBarOffice2007BlackDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Blue.ToString(), @"Themes/NavigationBar/NavigationBar.Office2007.Blue.xaml", typeof(NavigationBarOffice2007BlueDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Silver.ToString(), @"Themes/NavigationBar/NavigationBar.Office2007.Silver.xaml", typeof(NavigationBarOffice2007SilverDictionary));
			ThemeManager.Register(CommonThemeName.Royale.ToString(), @"Themes/NavigationBar/NavigationBar.Classic.xaml", typeof(NavigationBarClassicDictionary));

			ThemeManager.Register(CommonThemeName.AeroNormalColor.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Aero.NormalColor.xaml", typeof(ZoomContentControlAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Classic.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Classic.xaml", typeof(ZoomContentControlClassicDictionary));
			ThemeManager.Register(CommonThemeName.HighContrast.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Classic.xaml", typeof(ZoomContentControlClassicDictionary));
			ThemeManager.Register(CommonThemeName.LunaHomestead.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.LunaHomestead.xaml", typeof(ZoomContentControlLunaHomesteadDictionary));
			ThemeManager.Register(CommonThemeName.LunaMetallic.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.LunaMetallic.xaml", typeof(ZoomContentControlLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.LunaNormalColor.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Luna.NormalColor.xaml", typeof(ZoomContentControlLunaNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Black.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Office2007.Black.xaml", typeof(ZoomContentControlOffice2007BlackDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Blue.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Office2007.Blue.xaml", typeof(ZoomContentControlOffice2007BlueDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Silver.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Office2007.Silver.xaml", typeof(ZoomContentControlOffice2007SilverDictionary));
			ThemeManager.Register(CommonThemeName.Royale.ToString(), @"Themes/ZoomContentControl/ZoomContentControl.Royale.NormalColor.xaml", typeof(ZoomContentControlRoyaleNormalColorDictionary));
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a ResourceDictionary that contains NavigationBar definitions for a Office2007 Silver color scheme.
	/// </summary>
	public sealed class NavigationBarOffice2007SilverDictionary : NavigationBarCommonDictionary
	{
		// Singleton holder

		private static NavigationBarOffice2007SilverDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this dictionary type.
		/// </summary>
		public static NavigationBarOffice2007SilverDictionary Instance
		{
			get
			{
				if (instance == null)
					instance = new NavigationBarOffice2007SilverDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Overridden to return the location of the themed resource dictionary.
		/// </summary>
		/// <returns>
		/// The location of the themed resource dictionary.
		/// </returns>
		public override Uri LocationUri
		{
			get { return GetLocationUri(Assembly.GetExecutingAssembly(), @"Themes/NavigationBar/NavigationBar.Office2007.Silver.xaml"); }
		}

		/// <summary>
		/// Gets the name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </summary>
		/// <returns>
		/// The name of the theme that this <see cref="ThemedResourceDictionary"/> is meant to be used with.
		/// </returns>
		public override string Theme
		{
			get { return CommonThemeName.Office2007Silver.ToString(); }
		}
	}

	/////////////////////////////////////////////////////////////////////////
}
