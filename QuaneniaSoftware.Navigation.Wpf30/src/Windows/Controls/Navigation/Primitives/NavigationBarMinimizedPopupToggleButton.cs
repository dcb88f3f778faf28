/*
 * Declares a toggle button whose only code is a static constructor. It overrides default property
 * metadata for this type: a translated accessible name, no tab stop, no focus, its own default
 * style key, and device-pixel snapping.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {

  /// <summary>A toggle button that shows the minimized item popup when clicked.</summary>
  [DesignTimeVisible(false)]
  public class NavigationBarMinimizedPopupToggleButton : ToggleButton {

    /// <summary>
    /// Runs once per type, so the translated name is fixed when the class is first used.
    /// </summary>
    static NavigationBarMinimizedPopupToggleButton() {

      // Set attributes
      AutomationProperties.NameProperty.OverrideMetadata(typeof(NavigationBarMinimizedPopupToggleButton), new FrameworkPropertyMetadata(LanguageDictionary.Current.Translate<string>("Key.MinimizedPopupToggleButton", LanguageDictionary.Current.NavigationBar)));
      // With tab stop and focus both off, the button cannot take keyboard focus, by tabbing or by
      // clicking.
      IsTabStopProperty.OverrideMetadata(typeof(NavigationBarMinimizedPopupToggleButton), new FrameworkPropertyMetadata(false));
      // Keys the default style to this type, so a theme style targeting it applies instead of the
      // ToggleButton style.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBarMinimizedPopupToggleButton), new FrameworkPropertyMetadata(typeof(NavigationBarMinimizedPopupToggleButton)));
      FocusableProperty.OverrideMetadata(typeof(NavigationBarMinimizedPopupToggleButton), new FrameworkPropertyMetadata(false));
      SnapsToDevicePixelsProperty.OverrideMetadata(typeof(NavigationBarMinimizedPopupToggleButton), new FrameworkPropertyMetadata(true));
    }
  }
}
