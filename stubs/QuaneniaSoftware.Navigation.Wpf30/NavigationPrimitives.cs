// Stand-in for helper classes of the vendor's Navigation assembly that 002's files call and that 002 does not hold,
// written from their callers: the commands of the navigation bar's customize menu (bound on the navigation bar to its
// own members), the explorer bar's expander, and the accessors of the navigation texts (002's SR strings).
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaneniaSoftware.Products.Navigation;

namespace QuaneniaSoftware.Windows.Controls.Navigation {

	/// <summary>The commands of a navigation bar's customize menu, executed on the bar.</summary>
	public static class NavigationBarCommands {

		public static readonly RoutedUICommand SelectPane = new RoutedUICommand("Select Pane", "SelectPane", typeof(NavigationBarCommands));
		public static readonly RoutedUICommand ShowFewerPanes = new RoutedUICommand(SR.GetString(SRName.UINavigationBarCustomizeMenuItemShowFewerButtonsText), "ShowFewerPanes", typeof(NavigationBarCommands));
		public static readonly RoutedUICommand ShowMorePanes = new RoutedUICommand(SR.GetString(SRName.UINavigationBarCustomizeMenuItemShowMoreButtonsText), "ShowMorePanes", typeof(NavigationBarCommands));
		public static readonly RoutedUICommand ShowOptionsWindow = new RoutedUICommand(SR.GetString(SRName.UINavigationBarCustomizeMenuItemOptionsText), "ShowOptionsWindow", typeof(NavigationBarCommands));
		public static readonly RoutedUICommand TogglePaneVisibility = new RoutedUICommand("Toggle Pane Visibility", "TogglePaneVisibility", typeof(NavigationBarCommands));

		static NavigationBarCommands() {
			CommandManager.RegisterClassCommandBinding(typeof(NavigationBar), new CommandBinding(SelectPane, OnSelectPane, CanExecuteOnPane));
			CommandManager.RegisterClassCommandBinding(typeof(NavigationBar), new CommandBinding(ShowFewerPanes, OnShowFewerPanes, CanShowFewerPanes));
			CommandManager.RegisterClassCommandBinding(typeof(NavigationBar), new CommandBinding(ShowMorePanes, OnShowMorePanes));
			CommandManager.RegisterClassCommandBinding(typeof(NavigationBar), new CommandBinding(ShowOptionsWindow, OnShowOptionsWindow));
			CommandManager.RegisterClassCommandBinding(typeof(NavigationBar), new CommandBinding(TogglePaneVisibility, OnTogglePaneVisibility, CanExecuteOnPane));
		}

		private static void CanExecuteOnPane(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = e.Parameter is NavigationPane;
			e.Handled = true;
		}

		private static void CanShowFewerPanes(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = ((NavigationBar)sender).MaxLargePaneCount > 0;
			e.Handled = true;
		}

		/// <summary>Selects the pane given as the parameter.</summary>
		private static void OnSelectPane(object sender, ExecutedRoutedEventArgs e) {
			NavigationBar bar = (NavigationBar)sender;
			NavigationPane pane = (NavigationPane)e.Parameter;
			int index = bar.ItemContainerGenerator.IndexFromContainer(pane);
			if (index != -1)
				bar.SelectedIndex = index;
			e.Handled = true;
		}

		/// <summary>Shows one large pane less.</summary>
		private static void OnShowFewerPanes(object sender, ExecutedRoutedEventArgs e) {
			NavigationBar bar = (NavigationBar)sender;
			bar.MaxLargePaneCount = Math.Max(0, bar.MaxLargePaneCount - 1);
			e.Handled = true;
		}

		/// <summary>Shows one large pane more.</summary>
		private static void OnShowMorePanes(object sender, ExecutedRoutedEventArgs e) {
			NavigationBar bar = (NavigationBar)sender;
			bar.MaxLargePaneCount = bar.MaxLargePaneCount + 1;
			e.Handled = true;
		}

		private static void OnShowOptionsWindow(object sender, ExecutedRoutedEventArgs e) {
			((NavigationBar)sender).ShowOptionsWindow();
			e.Handled = true;
		}

		/// <summary>Shows the pane given as the parameter when it is hidden, hides it when it is shown.</summary>
		private static void OnTogglePaneVisibility(object sender, ExecutedRoutedEventArgs e) {
			NavigationPane pane = (NavigationPane)e.Parameter;
			pane.Visibility = pane.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
			e.Handled = true;
		}
	}

	/// <summary>The expander of an explorer bar's items.</summary>
	public class AnimatedExpander : Expander {
	}
}

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {

	/// <summary>The texts of the navigation controls, by key and control group.</summary>
	public sealed class LanguageDictionary {

		private static readonly LanguageDictionary current = new LanguageDictionary();

		public static LanguageDictionary Current {
			get { return current; }
		}

		/// <summary>Gets the name of the breadcrumb's group of texts.</summary>
		public string Breadcrumb {
			get { return "Breadcrumb"; }
		}

		/// <summary>Gets the name of the navigation bar's group of texts.</summary>
		public string NavigationBar {
			get { return "NavigationBar"; }
		}

		/// <summary>Returns the text of <paramref name="key"/> in <paramref name="group"/> (the SR string "group.key").</summary>
		public T Translate<T>(string key, string group) {
			return (T)(object)SR.GetString(group + "." + key);
		}
	}
}

namespace QuaneniaSoftware.ComponentModel {

	/// <summary>The texts of the navigation controls' automation names (002's SR strings).</summary>
	public sealed class ResourceManager {

		private static readonly ResourceManager instance = new ResourceManager();

		public static ResourceManager Instance {
			get { return instance; }
		}

		public string GetString(string name) {
			return SR.GetString(name);
		}
	}
}

namespace QuaneniaSoftware.Products.Navigation {

	/// <summary>The resources of the navigation texts.</summary>
	internal static class SRSatelliteManager {

		private static System.Resources.ResourceManager resources;

		public static System.Resources.ResourceManager Resources {
			get { return resources ?? (resources = new System.Resources.ResourceManager("QuaneniaSoftware.Products.Navigation.Resources", typeof(SRSatelliteManager).Assembly)); }
		}
	}
}
