/*
 * Maps a view option to the user control that shows it, and maps a control back to its option by
 * exact runtime type. Most options get a new control on every conversion. The
 * retrieve-configuration view is the exception: one instance is created with the converter and
 * reused, so its state lasts as long as this converter instance. Options without a case fall back
 * to the logging server communication view, and unknown control types map back to that same
 * option.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Views;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    public class ViewEnumToControlValueConverter : IValueConverter
    {
        #region private fields
        /// <summary>
        /// Built once per converter instance; every RetrieveLogServerConfiguration conversion hands
        /// out this same object.
        /// </summary>
        private RetrieveLogConfigFromDSView _RetrieveLogConfigFromDSViewCached = new RetrieveLogConfigFromDSView();
        #endregion
        #region Public Methods

        /// <summary>
        /// Converts a view option to its view control.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            UserControl userControl = null;
            // A null value skips the switch, so the binding target receives null.
            if (value != null)
            {
                ViewOption databaseType = (ViewOption)value;
                // LoggingServerCacheDisk has no case here and takes the default view, unlike in
                // GetViewControl.GetView.
                switch (databaseType)
                {
                    case ViewOption.LoggingServerCommunication:
                        userControl = new LoggingServerCommunication();
                        break;
                    case ViewOption.SqlModificationWarning:
                        userControl = new SqlModificationWarning();
                        break;
                    case ViewOption.SqlInfoAndStructure:
                        userControl = new SqlInfoAndStructure();
                        break;
                    case ViewOption.SqlGeneralOperation:
                        userControl = new SqlGeneralOptionView();
                        break;
                    case ViewOption.CreateOrUpdateSqlDb:
                        userControl = new CreateOrUpdateSqlDb();
                        break;
                    case ViewOption.LoggingConfiguration:
                        userControl = new LoggingConfigurationSummary();
                        break;
                    case ViewOption.RetrieveLogServerConfiguration:
                        userControl = _RetrieveLogConfigFromDSViewCached;
                        break;
                    default:
                        userControl = new LoggingServerCommunication();
                        break;
                }
            }
            return userControl;
        }

        /// <summary>
        /// Converts a view control to its view option.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike Convert, a null here throws instead of passing through.
            if (value == null)
                throw new ArgumentNullException("value");

            // Matching uses the exact runtime type, so a subclass of any listed view falls into
            // the final else.
            Type valueType = value.GetType();
            // Every branch below replaces this initial value.
            ViewOption result = ViewOption.ConnectToDataServer;
            if (valueType == typeof(LoggingServerCommunication))
                result = ViewOption.LoggingServerCommunication;
            else if (valueType == typeof(SqlModificationWarning))
                result = ViewOption.SqlModificationWarning;
            else if (valueType == typeof(SqlInfoAndStructure))
                result = ViewOption.SqlInfoAndStructure;
            else if (valueType == typeof(SqlGeneralOptionView))
                result = ViewOption.SqlGeneralOperation;
            else if (valueType == typeof(CreateOrUpdateSqlDb))
                result = ViewOption.CreateOrUpdateSqlDb;
            else if (valueType == typeof(LoggingConfigurationSummary))
                result = ViewOption.LoggingConfiguration;
            else if (valueType == typeof(RetrieveLogConfigFromDSView))
                result = ViewOption.RetrieveLogServerConfiguration;
            else
                result = ViewOption.LoggingServerCommunication;
            // Example: the cached RetrieveLogConfigFromDSView maps back to
            // RetrieveLogServerConfiguration, while a LoggingServerCacheDisk control maps to
            // LoggingServerCommunication.
            return result;
        }
        #endregion
    }
}
