using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

  /// <summary>
  /// Represents a combo box suited for inline editing.
  /// </summary>
  [DesignTimeVisible(false)]
  public class InlineComboBox : System.Windows.Controls.ComboBox {

    /// <summary>
    /// Identifies the IsDefaultUpDownHandlingEnabled dependency property.
    /// </summary>
    public static readonly DependencyProperty IsDefaultUpDownHandlingEnabledProperty;

    //============================================================
    //  STATIC CONSTRUCTORS
    //============================================================

    /// <summary>
    /// The static constructor.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static InlineComboBox() {
      IsDefaultUpDownHandlingEnabledProperty = DependencyProperty.Register("IsDefaultUpDownHandlingEnabled", typeof(Boolean), typeof(InlineComboBox), new FrameworkPropertyMetadata(false));

      // Define the DefaultStyleKey property
      DefaultStyleKeyProperty.OverrideMetadata(typeof(InlineComboBox), new FrameworkPropertyMetadata(typeof(InlineComboBox)));

      // Define the Focusable property
      FocusableProperty.OverrideMetadata(typeof(InlineComboBox), new FrameworkPropertyMetadata(false));
    }

    //============================================================
    //  INSTANCE PROPERTIES
    //============================================================

    /// <summary>
    /// Gets or sets a value indicating whether default up/down key handling is enabled.
    /// </summary>
    /// <value>
    /// <b>true</b> if default up/down key handling is enabled; otherwise, <b>false</b>.
    /// The default is <b>false</b>.
    /// </value>
    public Boolean IsDefaultUpDownHandlingEnabled {
      get { return (Boolean)base.GetValue(InlineComboBox.IsDefaultUpDownHandlingEnabledProperty); }
      set { base.SetValue(InlineComboBox.IsDefaultUpDownHandlingEnabledProperty, value); }
    }

    //============================================================
    //  INSTANCE METHODS
    //============================================================

    /// <summary>
    /// Raises the TextInput attached event reporting that text was entered by the user.
    /// </summary>
    /// <param name="e">Information about the event.</param>
    protected override void OnTextInput(TextCompositionEventArgs e) {
      TextCompositionEventArgs copiedArgs = new TextCompositionEventArgs(e.Device, e.TextComposition);
      copiedArgs.RoutedEvent = e.RoutedEvent;
      copiedArgs.Source = this;
      base.OnTextInput(copiedArgs);
      e.Handled = copiedArgs.Handled;
    }

    /// <summary>
    /// Raises the DropDownClosed event.
    /// </summary>
    /// <param name="e">The event args.</param>
    protected override void OnDropDownClosed(EventArgs e) {
      // Bug 290050: a focusable child may remain focused, resulting in keyboard input being lost to the ComboBox
      UIElement element = VisualTreeHelperExtended.GetFirstFocusableDescendant(this);
      if (element != null)
        element.Focus();

      base.OnDropDownClosed(e);
    }

    /// <summary>
    /// Is invoked when an unhandled <see cref="System.Windows.Input.Keyboard.KeyDownEvent"/> attached event reaches an element in its route that is derived from this class.
    /// </summary>
    /// <param name="e">The event data.</param>
    protected override void OnKeyDown(KeyEventArgs e) {
      if (!this.IsDefaultUpDownHandlingEnabled) {
        Key key = e.Key;
        if (key == Key.System)
          key = e.SystemKey;

        // Suppress base class Up/Down key handling unless Alt is pressed or the drop-down is open
        if (((key == Key.Down) || (key == Key.Up)) && ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt) && (!this.IsDropDownOpen))
          return;
      }

      base.OnKeyDown(e);
    }
  }
}
