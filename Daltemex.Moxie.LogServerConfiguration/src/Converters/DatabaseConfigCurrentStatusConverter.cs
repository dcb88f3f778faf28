/*
 * Builds the localized status line for a database from a two-value multi-binding. The second value
 * selects a resource format string by status, and the first value is inserted into it using the
 * binding culture. A status with no case, or a second value that is not a status, falls back to
 * showing the first value as it is.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    /// <summary>
    /// this converter returns the current status message of the database.
    /// The format for the StageCurrentStatusToMessage converter is expected to have 2 values: 
    /// [0] - StageDatabase (<see cref="DatabaseInfo"/>)
    /// [1] - CurrentStatus (<see cref="DatabaseStatusCheckResult"/>)
    /// </summary>
    public class DatabaseConfigCurrentStatusConverter : IMultiValueConverter
    {
        #region Public Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding with a missing or extra value yields null rather than a partial message.
            if (values == null || values.Count() != 2) return null;

            string message = null;
            // Only the status is type-checked. values[0] may be any object, and String.Format
            // renders it into whichever format string is chosen.
            object currentStatusObject = values[1];
            if (currentStatusObject is DatabaseStatusCheckResult)
            {
                DatabaseStatusCheckResult currentStatus = (DatabaseStatusCheckResult)currentStatusObject;
                switch (currentStatus)
                {
                    case DatabaseStatusCheckResult.Discovering:
                        message = System.String.Format(culture, Resources.DatabaseActionStageDiscovering, values[0]);
                        break;

                    case DatabaseStatusCheckResult.DatabaseFound:
                        message = System.String.Format(culture, Resources.DatabaseActionResultFoundDb, values[0]);
                        break;

                    case DatabaseStatusCheckResult.DatabaseNotFound:
                        message = System.String.Format(culture, Resources.DatabaseActionResultNotFoundDb, values[0]);
                        break;

                    case DatabaseStatusCheckResult.DatabaseFoundAndCurrent:
                        message = System.String.Format(culture, Resources.DatabaseActionResultFoundDbAndIsCurrent, values[0]);
                        break;

                    // A missing schema and an outdated schema share one message, so the user sees
                    // the same text for both.
                    case DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchema:
                    case DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchemaUpgrade:
                        message = System.String.Format(culture, Resources.DatabaseActionResultFoundDbNeedsSchema, values[0]);
                        break;

                    case DatabaseStatusCheckResult.DatabaseFoundAndNotCompatible:
                        message = System.String.Format(culture, Resources.DatabaseActionResultDatabaseFoundAndNotCompatible, values[0]);
                        break;

                    case DatabaseStatusCheckResult.DatabaseFoundAndIncompleteSchema:
                        message = System.String.Format(culture, Resources.DatabaseActionResultDatabaseFoundAndSchemaIncomplete, values[0]);
                        break;

                    case DatabaseStatusCheckResult.UnexpectedErrorStatusCheckFailed:
                        message = System.String.Format(culture, Daltemex.Moxie.ContentLogging.Configuration.Properties.Resources.DatabaseActionResultUnexpectedFailure, values[0]);
                        break;
                }
            }
            // Example: a status of None has no case, so message stays null and the first value
            // itself is returned unchanged.
            return message == null ? values[0] : message;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Display-only: any attempt to push a value back from the target throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
