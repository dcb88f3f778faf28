/*
 * Three WPF binding converters for an automation dialog: two turn a WebAutomationAction into a
 * column Visibility or a row Thickness, and one reads the Value of a WebAutomationTask. Each is
 * stateless. The first two catch any exception from a bad value or parameter and fall back to
 * Collapsed or a zero margin.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Daltemex.Presentation.Zones.Resources.Web.Automation;

namespace Daltemex.Presentation.Controls
{
    public class AutomationDialogColumnVisibility: System.Windows.Data.IValueConverter
    {
      #region IValueConverter Members
      /// <summary>
      /// Both the FindBy and FindByValue columns show only for Click, Check, Uncheck and Select.
      /// Any other column name, a null or non-string parameter, or a value that is not a
      /// WebAutomationAction ends in Collapsed.
      /// </summary>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        try
        {
          WebAutomationAction action = (WebAutomationAction)value;

          bool actionHasSubElements = (action == WebAutomationAction.Click || action == WebAutomationAction.Check || action == WebAutomationAction.Uncheck || action == WebAutomationAction.Select);

          string col = parameter as string;
          if (col.Equals("FindBy", StringComparison.OrdinalIgnoreCase))
          {
            return (actionHasSubElements)? Visibility.Visible: Visibility.Collapsed;
          }

          if (col.Equals("FindByValue", StringComparison.OrdinalIgnoreCase))
          {
            return (actionHasSubElements) ? Visibility.Visible : Visibility.Collapsed;
          }

        }
        catch (Exception)
        {
          // nothing
        }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
        #endregion
    }

    public class AutomationDialogRowMargin : System.Windows.Data.IValueConverter
    {

        #region IValueConverter Members
        /// <summary>
        /// EnterText rows get no margin and every other action is indented 15 units on the left. A
        /// null or wrong-typed value throws in the cast, is caught and gives the zero margin.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
          try
          {
            WebAutomationAction action = (WebAutomationAction)value;
            bool actionHasSubElements = (action == WebAutomationAction.EnterText);
                       
           if (!actionHasSubElements)
           {
            return new Thickness(15, 0, 0, 0);
           }

          return new Thickness(0, 0, 0, 0);
        }
        catch (Exception)
        {
          // nothing
        }
        return new Thickness(0, 0, 0, 0);
        }
     
     
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
        #endregion
    }

  public class ActionValueConverter : System.Windows.Data.IValueConverter
  {
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Anything that is not a WebAutomationTask, including null, shows as an empty string.
      var wta = value as WebAutomationTask;
      if (wta != null)
      {
        return wta.Value;
      }
      return string.Empty;
    }


    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return true;
    }
    #endregion
  }
}
