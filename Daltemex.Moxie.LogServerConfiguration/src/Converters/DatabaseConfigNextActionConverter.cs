/*
 * Turns a planned database action into its localized next-step text for display. There is no
 * reverse conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    /// <summary>
    /// this converter return the next action message for a given <see cref="DatabaseAction"/>
    /// </summary>
    public class DatabaseConfigNextActionConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string message = null;

            // A null or non-action value skips the switch, and the final line returns it
            // unchanged.
            if (value is DatabaseAction)
            {
                DatabaseAction nextAction = (DatabaseAction)value;
                switch (nextAction)
                {
                    // None still maps to its own message rather than falling through to the raw
                    // value.
                    case DatabaseAction.None:
                        message = Resources.DatabaseActionNextStepNoAction;
                        break;

                    case DatabaseAction.CreateDbAndSchema:
                        message = Resources.DatabaseActionNextStepCreationRequired;
                        break;

                    case DatabaseAction.CreateSchema:
                        message = Resources.DatabaseActionNextStepApplySchemaRequired;
                        break;

                    case DatabaseAction.UpgradeSchema:
                        message = Resources.DatabaseActionNextStepUpgradeRequired;
                        break;

                    case DatabaseAction.NotCompleted:
                        message = Resources.DatabaseActionNotCompleted;
                        break;

                    case DatabaseAction.NoFurtherActionIsAllowed:
                        message = Resources.DatabaseActionNoFurtherActionIsAllowed;
                        break;
                }
            }

            // Actions with no case here, such as the job-creation actions, arrive with message
            // null and are shown as the enum value itself.
            return message == null ? value : message;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion
    }
}
