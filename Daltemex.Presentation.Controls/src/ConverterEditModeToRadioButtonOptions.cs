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
        // Called when a radio button changes, so the mode it stands for is returned whether the
        // button was checked or unchecked.
        return (ConverterEditMode)parameter;
      }
      
      // Returned when the parameter is not an edit mode.
      return ConverterEditMode.None;
    }
    #endregion
  }
}
