namespace Daltemex.Presentation.Controls
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// For radio buttons bound to one edit mode: the parameter is the mode a button stands for.
  /// Convert returns true when the current mode equals it.
  /// </summary>
  public class ConverterEditModeToRadioButtonOptions : IValueConverter
  {
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is ConverterEditMode && parameter is ConverterEditMode)
      {
        var mode = (ConverterEditMode)value;
        var testMode = (ConverterEditMode)parameter;

        return mode == testMode;
      }

      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (parameter is ConverterEditMode)
      {
        // Called when a radio button changes. Only the checked button writes the mode it stands
        // for; the button being unchecked leaves the source as it is.
        return Equals(value, true) ? parameter : Binding.DoNothing;
      }
      
      // Returned when the parameter is not an edit mode.
      return ConverterEditMode.None;
    }
    #endregion
  }
}
