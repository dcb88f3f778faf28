/*
 * Two WPF value converters that turn format strings into localized texts. Each picks chart or
 * gauge resources by a ChartingLabelFormat converter parameter. LocalizedFormatCodeConverter maps
 * the standard numeric format codes N0, P0 and C0, trying gauge texts first for Gauge, and its
 * ConvertBack passes values through. LocalizedFormatDisplayConverter maps the names Number,
 * Percent, Currency and one literal custom pattern to chart texts for both kinds, and has no
 * reverse conversion. An unmatched string comes back as given.
 */
namespace Daltemex.Presentation.Controls.ChartControls
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  using Daltemex.Presentation.ChartElements;
  using Daltemex.Presentation.Controls.Dialogs.Charting;

  public class LocalizedFormatCodeConverter : IValueConverter
  {
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A parameter that is not a ChartingLabelFormat skips conversion, for example a plain string
      // written as ConverterParameter in XAML. An enum value other than Chart or Gauge also falls
      // through to return value.
      if (parameter is ChartingLabelFormat)
      {
        var lfParam = (ChartingLabelFormat)parameter;
        // A non-string value becomes null here. When the parameter is Chart or Gauge, the internal
        // methods then return null rather than the original object.
        var stringValue = value as string;

        switch (lfParam)
        {
          case ChartingLabelFormat.Chart:
            return ConvertChartInternal(stringValue, targetType, culture);
          case ChartingLabelFormat.Gauge:
            return ConvertGaugeInternal(stringValue, targetType, culture);
        }
      }

      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (parameter is ChartingLabelFormat)
      {
        var lfParam = (ChartingLabelFormat)parameter;

        switch (lfParam)
        {
          case ChartingLabelFormat.Chart:
            return ConvertBackChartInternal(value, targetType, culture);
          case ChartingLabelFormat.Gauge:
            return ConvertBackGaugeInternal(value, targetType, culture);
        }
      }

      return value;
    }
    #endregion 

    #region Private Conversion methods
    //-------------------------------------------------------
    private object ConvertChartInternal(string stringValue, Type targetType, CultureInfo culture)
    {
      // The comparison is ordinal and ignores case, so "n0" maps as well. A null stringValue
      // matches none of the codes and is returned as null.
      if (string.Compare(stringValue, "N0", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Number;
      else if (string.Compare(stringValue, "P0", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Percent;
      else if (string.Compare(stringValue, "C0", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Currency;

      return stringValue;
    }

    //-------------------------------------------------------
    private object ConvertGaugeInternal(string stringValue, Type targetType, CultureInfo culture)
    {
      if (string.Compare(stringValue, "N0", StringComparison.OrdinalIgnoreCase) == 0)
        return GaugeControlResources.ScaleNumericFormat_Number;
      else if (string.Compare(stringValue, "P0", StringComparison.OrdinalIgnoreCase) == 0)
        return GaugeControlResources.ScaleNumericFormat_Percent;
      else if (string.Compare(stringValue, "C0", StringComparison.OrdinalIgnoreCase) == 0)
        return GaugeControlResources.ScaleNumericFormat_Currency;

      // Only reached when the value is none of N0, P0 and C0. The chart mapping therefore matches
      // nothing either and returns the string unchanged.
      return ConvertChartInternal(stringValue, targetType, culture);
    }

    //-------------------------------------------------------
    private object ConvertBackChartInternal(object value, Type targetType, CultureInfo culture)
    {
      // Texts are not mapped back to format codes: the value from the target is handed to the
      // source as is.
      return value;
    }

    //-------------------------------------------------------
    private object ConvertBackGaugeInternal(object value, Type targetType, CultureInfo culture)
    {
      return value;
    }
    #endregion
  }

  public class LocalizedFormatDisplayConverter : IValueConverter
  {
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (parameter is ChartingLabelFormat)
      {
        var lfParam = (ChartingLabelFormat)parameter;
        var stringValue = value as string;

        switch (lfParam)
        {
          case ChartingLabelFormat.Chart:
            return ConvertChartInternal(stringValue, targetType, culture);
          case ChartingLabelFormat.Gauge:
            return ConvertGaugeInternal(stringValue, targetType, culture);
        }
      }

      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Throws for any TwoWay or OneWayToSource binding, so this converter only suits one-way
      // display bindings.
      throw new NotImplementedException();
    }
    #endregion

    #region Private Conversion methods
    //-------------------------------------------------------
    private object ConvertChartInternal(string stringValue, Type targetType, CultureInfo culture)
    {
      // Matches names rather than codes, so "percent" gives AxisFormattingString_Percent. The
      // fourth case compares against the whole literal pattern, quotes and spaces included.
      if (string.Compare(stringValue, "Number", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Number;
      else if (string.Compare(stringValue, "Percent", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Percent;
      else if (string.Compare(stringValue, "Currency", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Currency;
      else if (string.Compare(stringValue, "\"text\" ##,#.00 \"text\"", StringComparison.OrdinalIgnoreCase) == 0)
        return ChartControlsResources.AxisFormattingString_Custom;

      return stringValue;
    }

    //-------------------------------------------------------
    private object ConvertGaugeInternal(string stringValue, Type targetType, CultureInfo culture)
    {
      return ConvertChartInternal(stringValue, targetType, culture);  // Chart and Gauge resources are the same
    }
    #endregion
  }
}
