/*
 * Formats one column of a folder item for display in a multi-binding, only for items whose
 * ApplicationId is the player app. The first bound value must be a MoxieFolderItem, and the
 * parameter names a column, matched ignoring case against SystemViewColumnsEnum member names. Flag
 * columns become localized yes or no text and ports become invariant-culture numbers. Any other
 * item, application or column yields an empty string.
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
    public class PlayerLocalDataConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is read. Anything that is not a MoxieFolderItem gives the
            // empty string.
            MoxieFolderItem localDataRecord = values[0] as MoxieFolderItem;
            if (localDataRecord != null)
            {
                // Items of any other application skip every column check and return the empty
                // string.
                if (localDataRecord.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Player)
                {
                    // Branches are tested in order and the first name match returns. For example,
                    // the parameter "usedatapipelocaldata" picks the UseDataPipeLocalData branch.
                    if (string.Compare(SystemViewColumnsEnum.ScriptTaskExecutionEnabled.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return YesNo(localDataRecord.ScriptTaskExecutionEnabled);
                    }
                    if (string.Compare(SystemViewColumnsEnum.UseDataPipeLocalData.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // LocalActive uses dedicated PlayerViewResources text, while the other
                        // flags go through YesNo's generic localized words.
                        return LocalActive(localDataRecord.UseDataPipeLocalData);
                    }
                    if (string.Compare(SystemViewColumnsEnum.ClientIdentifier.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return localDataRecord.ClientIdentifier;
                    }
                    if (string.Compare(SystemViewColumnsEnum.UseSecondaryDataPipeServer.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return YesNo(localDataRecord.UseSecondaryDataPipeServer);
                    }
                    if (string.Compare(SystemViewColumnsEnum.PrimaryDataPipeServerIp.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return localDataRecord.PrimaryDataPipeServerIp;
                    }
                    if (string.Compare(SystemViewColumnsEnum.PrimaryDataPipePort.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Invariant culture keeps the port text the same whatever culture the
                        // binding passes.
                        return localDataRecord.PrimaryDataPipePort.ToString(CultureInfo.InvariantCulture); ;
                    }
                    if (string.Compare(SystemViewColumnsEnum.SecondaryDataPipeServerIp.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return localDataRecord.SecondaryDataPipeServerIp;
                    }
                    if (string.Compare(SystemViewColumnsEnum.SecondaryDataPipePort.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return localDataRecord.SecondaryDataPipePort.ToString(CultureInfo.InvariantCulture); ;
                    }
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
