using System;
using System.Windows.Data;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    /// <summary>
    /// this converts an instance of <see cref="DatabaseAction"/> to a boolean value
    /// depending on the parameter.
    /// <remarks>
    /// When the parameter is not provided this converter always return true.
    /// When the parameter is 'Create', this converter returns true when the <see cref="DatabaseAction"/> is <see cref="DatabaseAction.CreateDbAndSchema"/>
    /// else false.
    /// When the parameter is 'Upgrade', this converter returns true when the <see cref="DatabaseAction"/> is <see cref="DatabaseAction.UpgradeSchema"/>
    /// else false.
    /// </remarks>
    /// </summary>
    public class DatabaseRequirementConverter : IValueConverter
    {
        /// <summary>
        /// Any other parameter text, a missing parameter or a non-DatabaseAction value falls
        /// through to true. Parameter matching ignores case.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DatabaseAction)
            {
                DatabaseAction action = (DatabaseAction)value;
                string para = parameter as string;
                if (!string.IsNullOrEmpty(para))
                {
                    if (string.Compare(para, "Create", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return action == DatabaseAction.CreateDbAndSchema;
                    }
                    else if (string.Compare(para, "Upgrade", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return action == DatabaseAction.UpgradeSchema;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// One-way only: always answers false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
