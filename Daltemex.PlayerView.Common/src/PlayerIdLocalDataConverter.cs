/*
 * Turns one PlayerIDRecord into the text or resource shown in a single grid column, with the
 * binding parameter choosing the column. Convert tests the parameter against
 * ApplicationColumnsEnum names in a fixed order, and the first match returns that field. Flags
 * become localized Yes/No text or a PrimaryDPServer resource, ports become digit strings, and
 * identifiers and addresses pass through unchanged. ConvertBack gives nothing back.
 */
using System;
using System.Windows.Data;
using Daltemex.Data;
using System.Globalization;
using static Daltemex.Controls.Localized;
using Localized = Daltemex.Controls.Localized;

namespace Daltemex.PlayerView.Common
{
    public class PlayerIdLocalDataConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Only the first bound value is used. The parameter names a column, matched ignoring case;
        /// an unmatched name or a non-PlayerIDRecord value gives an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //localDataPIDRecord represents the localdata pid which is returned
            //when users select the 'Local Data' column
            PlayerIDRecord localDataPIDRecord = values[0] as PlayerIDRecord;
            // A value that is not a PlayerIDRecord, null included, skips every column test and
            // falls through to the empty string.
            if (localDataPIDRecord != null)
            {
                // The parameter is read with "as", so a non-string parameter becomes null;
                // String.Compare ranks null before any name, so no column matches and the result
                // is empty.
                if (String.Compare(ApplicationColumnsEnum.UseDataPipeLocalDataInfo.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This column yields a resource object from LocalActive rather than Yes/No
                    // text.
                    return LocalActive(localDataPIDRecord.UseDataPipeLocalData);
                }
                if (String.Compare(ApplicationColumnsEnum.ClientIdentifier.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // ClientIdentifier and both server addresses are returned as stored, so a null
                    // field reaches the binding as null, not as an empty string.
                    return localDataPIDRecord.ClientIdentifier;
                }
                if (String.Compare(ApplicationColumnsEnum.UseSecondaryDataPipeServer.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return YesNo(localDataPIDRecord.UseSecondaryDataPipeServer);
                }
                if (String.Compare(ApplicationColumnsEnum.PrimaryDataPipeServerIp.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return localDataPIDRecord.PrimaryDataPipeServerIp;
                }
                if (String.Compare(ApplicationColumnsEnum.PrimaryDataPipePort.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Invariant culture keeps the port as plain digits with no group separators.
                    int port = localDataPIDRecord.PrimaryDataPipePort;
                    return port.ToString(CultureInfo.InvariantCulture);

                }
                if (String.Compare(ApplicationColumnsEnum.SecondaryDataPipeServerIp.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return localDataPIDRecord.SecondaryDataPipeServerIp;
                }
                if (String.Compare(ApplicationColumnsEnum.SecondaryDataPipePort.ToString(), parameter as string,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Formatted like the primary port, so a port of 8080 displays as "8080".
                    return localDataPIDRecord.SecondaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// The folder-row converter returns a table variant for true but shares PrimaryDPServerNo
        /// for false.
        /// </summary>
        private object LocalActive(bool enabled)
        {
            if (enabled)
            {
                return PlayerViewResources.PrimaryDPServerYes;
            }
            else
            {
                return PlayerViewResources.PrimaryDPServerNo;
            }
        }

        /// <summary>
        /// No fallback text is passed, unlike LocalDataConnectionConverter.ToString, which supplies
        /// "Yes" and "No" defaults.
        /// </summary>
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

        /// <summary>
        /// Display only; no value is ever pushed back to the source.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion Converter Values
    }
}
