/*
 * Creates the user control for a navigation view option, building a new instance on every call.
 * Any option without its own case falls back to the logging server communication view.
 */
using System.Windows.Controls;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Views;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    public static class GetViewControl
    {
        #region Public Methods

        /// <summary>
        /// Creates the view control for the given view option.
        /// </summary>
        public static UserControl GetView(ViewOption option)
        {
            UserControl userControl = null;
            switch (option)
            {
                case ViewOption.LoggingServerCommunication:
                    userControl = new LoggingServerCommunication();
                    break;
                // ViewEnumToControlValueConverter has no case for this option and sends it to its
                // default view instead.
                case ViewOption.LoggingServerCacheDisk:
                    userControl = new LoggingServerCacheDisk();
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
                // A fresh view on each call, unlike ViewEnumToControlValueConverter, which returns
                // one cached instance for this option.
                case ViewOption.RetrieveLogServerConfiguration:
                    userControl = new RetrieveLogConfigFromDSView();
                    break;
                // ConnectToDataServer and any other option without a case land here, so this
                // method never returns null.
                default:
                    userControl = new LoggingServerCommunication();
                    break;
            }
            return userControl;
        }

        #endregion
    }
}
