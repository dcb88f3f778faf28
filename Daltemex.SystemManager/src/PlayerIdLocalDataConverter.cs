/*
 * Formats one column of a player ID record for display in a multi-binding. The first bound value
 * must be a PlayerIDRecord, and the converter parameter names the column, matched ignoring case
 * against PlayerIdColumnsEnum member names. Flags become localized yes or no strings, ports become
 * invariant-culture numbers, and anything unmatched gives an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Daltemex.Data;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.PlayerView.Common;

namespace Daltemex.SystemManager
{
    public class PlayerIdLocalDataConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is read. A value of another type falls through to the
            // empty string.
            PlayerIDRecord localDataRecord = values[0] as PlayerIDRecord;
            if (localDataRecord != null)
            {
                // Each check compares the parameter with an enum member's name, so
                // "clientidentifier" selects the ClientIdentifier branch. A null or unknown
                // parameter matches none of the branches.
                if(string.Compare(PlayerIdColumnsEnum.UseDataPipeLocalData.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This flag uses its own table text from PlayerViewResources instead of the
                    // shared yes/no words.
                    return LocalActive(localDataRecord.UseDataPipeLocalData); 
                }
                if(string.Compare(PlayerIdColumnsEnum.ClientIdentifier.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return localDataRecord.ClientIdentifier;
                }
                if(string.Compare(PlayerIdColumnsEnum.UseSecondaryDataPipeServer.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return YesNo(localDataRecord.UseSecondaryDataPipeServer);
                }
               if(string.Compare(PlayerIdColumnsEnum.ScriptTaskExecutionEnabled.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return YesNo(localDataRecord.ScriptTaskExecutionEnabled);
                }
                if(string.Compare(PlayerIdColumnsEnum.PrimaryDataPipeServerIp.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return localDataRecord.PrimaryDataPipeServerIp;
                }
                if (string.Compare(PlayerIdColumnsEnum.PrimaryDataPipePort.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Invariant culture keeps the port text independent of the culture passed in,
                    // so 8080 always prints as "8080".
                    return localDataRecord.PrimaryDataPipePort.ToString(CultureInfo.InvariantCulture); ;
                }
                if(string.Compare(PlayerIdColumnsEnum.SecondaryDataPipeServerIp.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return localDataRecord.SecondaryDataPipeServerIp;
                }
               if (string.Compare(PlayerIdColumnsEnum.SecondaryDataPipePort.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
               {
                    return localDataRecord.SecondaryDataPipePort.ToString(CultureInfo.InvariantCulture); ;
                }
            }
            return string.Empty;
        }

        private object LocalActive(bool enabled)
        {
            if (!enabled)
            {
                return PlayerViewResources.PrimaryDPServerNo;
            }
            else
            {
                return PlayerViewResources.PrimaryDPServerYesTable;
            }
        }

        private string YesNo(bool enabled)
        {
            if (!enabled)
            {
                return Localized.GetStringFromEnum(Controls.Localized.YesNoEnum.No);
            }
            else
            {
                return Localized.GetStringFromEnum(Controls.Localized.YesNoEnum.Yes);
            }
        }

        /// <summary>
        /// Conversion is one way, and nothing is pushed back to the sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
