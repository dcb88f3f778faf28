/*
 * Formats a metadata field for display. Creation and last-write dates become formatted local
 * dates, and file sizes are scaled to the first unit below 1024. Any other field passes through as
 * its raw value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Controls.Properties;
using Daltemex.Data;

namespace Daltemex.Controls
{
    public sealed class ConvertorUnitOfMeasure : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MetaDataField metadata = value as MetaDataField;
            if (metadata != null)
            {
                if (metadata.Name == "CreationDate" || metadata.Name == "LastWriteTime")
                {
                    if (metadata.Value is DateTime)
                    {
                        // The stored value is converted to local time before formatting; a value
                        // that is not a DateTime is returned untouched.
                        return DataUtil.GetFormatedDate(((DateTime)metadata.Value).ToLocalTime());

                    }
                    return metadata.Value;
                }
                else if (metadata.Name == "FileSize")
                {
                    long fileSize;

                    var suffix = Resources.SysMetadataFileSizeUOMBytes;
                    var text = string.Format("{0} {1}", "0", suffix);

                    // If parsing fails, the size stays 0, so an unreadable value is shown as zero
                    // bytes.
                    long.TryParse(metadata.Value.ToString(), out fileSize);

                    double number = fileSize;

                    // Each step divides by 1024 and stops at the first unit under 1024. For
                    // example, 1536 becomes 1.5, shown with N2 and the kilobyte suffix; plain
                    // bytes use N.
                    if (number < 1024)
                    {
                        text = string.Format("{0} {1}", DataUtil.GetFormatedDouble("N", number), suffix);
                        return text;
                    }
                    number = number / 1024;
                    if (number < 1024)
                    {

                        suffix = Resources.SysMetadataFileSizeUOMKBytes;
                        text = string.Format("{0} {1}", DataUtil.GetFormatedDouble("N2", number), suffix);
                        return text;
                    }
                    number = number / 1024;
                    if (number < 1024)
                    {

                        suffix = Resources.SysMetadataFileSizeUOMMBytes;
                        text = string.Format("{0} {1}", DataUtil.GetFormatedDouble("N2", number), suffix);
                        return text;
                    }
                    // Gigabytes are the last unit, so anything larger stays in GB and appears as,
                    // for example, 2048 GB.
                    number = number / 1024;

                    suffix = Resources.SysMetadataFileSizeUOMGBytes;
                    text = string.Format("{0} {1}", DataUtil.GetFormatedDouble("N2", number), suffix);
                    return text;
                }

                return metadata.Value;
            }
            // Input that is not a MetaDataField, including null, yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
