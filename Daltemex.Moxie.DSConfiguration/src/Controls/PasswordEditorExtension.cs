/*
 * Adds an attached Password property that lets a PasswordBox's password take part in binding in
 * both directions: property changes are written into the box, and the box's PasswordChanged event
 * writes back into the property. Coercion and the change callback both detach before attaching, so
 * each box ends up subscribed once.
 */
namespace Daltemex.Moxie.DSConfiguration.Controls
{
  using System.Windows;
  using System.Windows.Controls;

  public class PasswordEditorExtension
  {
    public static readonly DependencyProperty PasswordProperty =
    DependencyProperty.RegisterAttached(
    "Password", typeof (string), typeof (PasswordEditorExtension),
    new FrameworkPropertyMetadata(null, OnPasswordPropertyChanged, OnCoercePassword));

    /// <summary>
    /// Static and shared by all boxes. It is true only while a box pushes its own text into the
    /// property, so OnPasswordPropertyChanged does not write that same value back into the box.
    /// </summary>
    private static bool IsUpdating;

    public static string GetPassword(DependencyObject targetObject)
    {
      return targetObject.GetValue(PasswordProperty) as string;
    }

    public static void SetPassword(DependencyObject targetObject, string value)
    {
      targetObject.SetValue(PasswordProperty, value);
    }

    private static void PasswordChangeNotification(object sender, RoutedEventArgs e)
    {
      var control = sender as PasswordBox;

      if (control != null)
      {
        IsUpdating = true;
        SetPassword(control, control.Password);
        IsUpdating = false;
      }
    }

    /// <summary>
    /// Runs on every set, also when a binding brings a value equal to the current one and the
    /// change callback does not run, so every bound box is subscribed.
    /// </summary>
    private static object OnCoercePassword(DependencyObject sender, object value)
    {
      var control = sender as PasswordBox;

      if (control != null)
      {
        control.PasswordChanged -= PasswordChangeNotification;
        control.PasswordChanged += PasswordChangeNotification;
      }

      return value;
    }

    /// <summary>
    /// Detaches the handler while assigning control.Password, because that assignment raises
    /// PasswordChanged and would otherwise re-enter PasswordChangeNotification, then reattaches it.
    /// </summary>
    private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var control = sender as PasswordBox;

      if (control != null)
      {
        control.PasswordChanged -= PasswordChangeNotification;

        if (!IsUpdating)
        {
          control.Password = (string) e.NewValue;
        }

        control.PasswordChanged += PasswordChangeNotification;
      }
    }
  }
}
