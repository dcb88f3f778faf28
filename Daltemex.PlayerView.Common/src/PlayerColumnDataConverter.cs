/*
 * Supplies a multi-binding for the local-data columns of a player grid. The first bound value must
 * be a PlayerFolder, and the converter parameter names the column. The parameter is matched
 * against ApplicationColumnsEnum names, ignoring case. The local-data column yields a
 * PlayerViewResources value, and the other three columns yield localized Yes or No text. A
 * non-PlayerFolder value or an unmatched column yields an empty string. Converting back is not
 * supported and returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using static Daltemex.Controls.Localized;
using Localized = Daltemex.Controls.Localized;

namespace Daltemex.PlayerView.Common
{
    public class PlayerColumnDataConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //localDataPIDRecord represents the localdata pid which is returned
            //when users select the 'Local Data' column
            PlayerFolder localDataPIDRecord = values[0] as PlayerFolder;
            // values[0] is read without a length check, so the binding must supply at least one
            // value. A first value of another type leaves this null and goes straight to the empty
            // result.
            if (localDataPIDRecord != null)
            {
                // A null or non-string parameter matches none of the names, so the result is an
                // empty string.
                if (String.Compare(ApplicationColumnsEnum.UseDataPipeLocalDataInfo.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This column returns a resource value from PlayerViewResources, not localized
                    // text like the other columns.
                    return LocalActive(localDataPIDRecord.UseDataPipeLocalDataInfo);
                }
                if (String.Compare(ApplicationColumnsEnum.UseSecondaryDataPipeServer.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return YesNo(localDataPIDRecord.UseSecondaryDataPipeServer);
                }
                if (String.Compare(ApplicationColumnsEnum.ScriptTaskExecutionEnabled.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return YesNo(localDataPIDRecord.ScriptTaskExecutionEnabled);
                }
                if (String.Compare(ApplicationColumnsEnum.DisconnectedIndicator.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    //True if disconnected else false
                    return YesNo(localDataPIDRecord.DisconnectedIndicator);
                }
            }

            return String.Empty;
        }

        private object LocalActive(bool enabled)
        {
            if (enabled)
            {
                return PlayerViewResources.PrimaryDPServerYesTable;
            }
            else
            {
                return PlayerViewResources.PrimaryDPServerNo;
            }
        }

        private string YesNo(bool enabled)
        {
            if (enabled)
            {
                return Localized.GetStringFromEnum(YesNoEnum.Yes);
            }
            else
            {
                return Localized.GetStringFromEnum(YesNoEnum.No);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion Converter Values
    }
}
