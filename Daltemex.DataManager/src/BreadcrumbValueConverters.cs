/*
 * Converters that turn data objects and metadata into display values for bindings.
 * CellOffsetFormatter builds a "!"-prefixed cell or range reference with "^" marks for the chosen
 * offset. GetMetadataFieldValue reads one named field from a metadata dictionary and formats dates
 * and booleans. GetDataContentConverter maps a folder or item to the content to display, loading
 * text files from disk. FileSizeConverter scales the length of a local file into bytes, KB, MB or
 * GB, and FileItemTransCompletedStatusConverter turns a transfer result into a localized status
 * message. Every ConvertBack throws, so all of them are one-way.
 */
using Daltemex.Controls.Converters;
using Daltemex.Data;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Data;
using Daltemex.Controls;


namespace Daltemex.DataManager
{
    public class CellOffsetFormatter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string newString = "!";
            // The converter parameter must be an OffsetType value and the bound value a
            // BackboneData; any other type makes the cast or the Name read throw.
            OffsetType ot = (OffsetType)parameter;
            string name = (value as BackboneData).Name;
            if (value is BackboneDataCell)
            {
                // For a one-cell name "A1", ColumnOffset gives "!A^1" and RowOffset gives "!A1^".
                switch (ot)
                {
                    case OffsetType.RowOffset:
                        // A "^" is inserted after the column or row part it marks. Positions assume
                        // a one-letter column and a one-digit row: "A1" with RowColumnOffset gives
                        // "!A^1^". Longer names put the marks in the wrong places, and a name that
                        // is too short throws.
                        name = name.Insert(2, "^");
                        break;
                    case OffsetType.ColumnOffset:
                        name = name.Insert(1, "^");
                        break;
                    case OffsetType.RowColumnOffset:
                        name = name.Insert(2, "^");
                        name = name.Insert(1, "^");
                        break;
                    case OffsetType.None:
                    default:
                        break;
                }
                return newString + name;
            }
            // A range name is assumed to be "A1:B2" (five characters). The later insert comes
            // first so the earlier index stays valid. In the row-and-column case, the indices 7
            // and 3 count the two marks already inserted: "A1:B2" becomes "!A^1^:B^2^".
            if (value is BackboneDataSheetRange)
            {
                switch (ot)
                {
                    case OffsetType.None:
                        break;
                    // For example, "A1:B2" becomes "A1:B2^" and then "A1^:B2^", so the result is
                    // "!A1^:B2^"; ColumnOffset likewise gives "!A^1:B^2".
                    case OffsetType.RowOffset:
                        name = name.Insert(5, "^");
                        name = name.Insert(2, "^");
                        break;
                    case OffsetType.ColumnOffset:
                        name = name.Insert(4, "^");
                        name = name.Insert(1, "^");
                        break;
                    case OffsetType.RowColumnOffset:
                        name = name.Insert(4, "^");
                        name = name.Insert(1, "^");
                        name = name.Insert(7, "^");
                        name = name.Insert(3, "^");
                        break;
                }
            }
            // A BackboneData value that is neither a cell nor a range is returned as "!" followed
            // by its unchanged name.
            return newString + name;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class GetMetadataFieldValue : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The converter parameter names the field to read. A null value, a missing name,
                // or a value that is not a MetaDataDictionary all give an empty string.
                string metaDataFieldName = parameter as string;
                if (value != null && !string.IsNullOrEmpty(metaDataFieldName))
                {
                    MetaDataDictionary metaDataDictionary = value as MetaDataDictionary;
                    if (metaDataDictionary == null)
                    {
                        if (metaDataDictionary == null)
                        {
                            return string.Empty;
                        }
                    }
                    MetaDataField metaDataField = new MetaDataField(metaDataFieldName, string.Empty);
                    // The preset field is overwritten, because the callee must assign an out
                    // argument. A field left null, or one holding a null value, yields an empty
                    // string.
                    metaDataDictionary.TryGetValue(metaDataFieldName, out metaDataField);
                    if (metaDataField == null || metaDataField.Value == null)
                    {
                        return string.Empty;
                    }
                    if (metaDataField != null)
                    {
                        if (metaDataField.DataType == BackboneDataType.DateTimeDataType)
                        {
                            DateTime result = DateTime.Now;
                            try
                            {
                                // The value is first cast directly to DateTime. When it holds
                                // something else, such as text, the cast throws and the catch
                                // parses its text in the exact pattern yyyy-MM-dd HH:mm:ss with
                                // the invariant culture, returning an empty string if that fails.
                                // Either way only the date part is shown, in the short date format
                                // of the current culture.
                                result = (DateTime)metaDataField.Value;
                                return result.ToShortDateString();
                            }
                            catch (Exception ex)
                            {
                                if (DateTime.TryParseExact(metaDataField.Value.ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
                                {
                                    return result.ToShortDateString();
                                }
                                return string.Empty;
                            }
                        }
                        else if (metaDataField.DataType == BackboneDataType.BooleanDataType && _BoolConv != null)
                        {
                            // Booleans go through the shared BooleanToStringConverter with no
                            // parameter; other field types return the stored value unchanged, not
                            // as text.
                            return _BoolConv.Convert(metaDataField.Value, targetType, null, culture);
                        }
                        else
                        {
                            return metaDataField.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Any exception thrown above is swallowed by the empty catch, so a failing lookup or
            // conversion also shows as an empty string.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the first bound value is used; a null or empty array gives an empty string.
            if(values != null && values.Length > 0)
            {
                return Convert(values[0], targetType, parameter, culture);
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// One converter instance is created for each GetMetadataFieldValue object and is shared by
        /// every boolean conversion that object makes.
        /// </summary>
        private Daltemex.Controls.Converters.BooleanToStringConverter _BoolConv = new Daltemex.Controls.Converters.BooleanToStringConverter();
    }

    public sealed class GetDataContentConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If it is a folder with no specific content, then lets just 'reflect' our table contents. 
            var folder = value as BackboneDataFolder;
            if (folder != null)
            {
                // A folder is always shown as the DataList built from it, whatever its own value.
                return DataList.GetDataList(folder);
            }
            else
            {
                var item = value as BackboneDataItem;
                if(item != null && item.SystemMetadata.ContainsKey("Extension"))
                {
                    MetaDataField mdf = item.SystemMetadata["Extension"];
                    string ext = mdf.Value.ToString();
                    if (!String.IsNullOrEmpty(ext))
                    {
                        // These extensions are compared ignoring case, unlike the case-sensitive
                        // "play", "sched" and "layout" tests in the detail-panel template
                        // selector, and the item itself is returned.
                        if (ext.Equals("play", StringComparison.OrdinalIgnoreCase) || ext.Equals("layout", StringComparison.OrdinalIgnoreCase) || ext.Equals("sched", StringComparison.OrdinalIgnoreCase))
                        {
                            return item;
                        }
                        if (ext.Equals("txt", StringComparison.OrdinalIgnoreCase) || ext.Equals("xml", StringComparison.OrdinalIgnoreCase) || ext.Equals("log", StringComparison.OrdinalIgnoreCase) || ext.Equals("html", StringComparison.OrdinalIgnoreCase))
                        {
                            // For text-like files, the Value of the item is expected to be a local
                            // file Uri. A Value that is not a Uri, a missing file, or a read error
                            // all end in the checks below, because failures are swallowed by the
                            // empty catch.
                            if (item.Value != null && !String.IsNullOrEmpty(item.Value.ToString()))
                            {
                                try
                                {
                                    Uri local = item.Value as Uri;
                                    if (File.Exists(local.LocalPath))
                                    {
                                        string text = File.ReadAllText(local.LocalPath);
                                        // The whole file is read into memory and wrapped in a new
                                        // item named "viewer" whose value is the text; the
                                        // original item is left unchanged.
                                        BackboneDataItem viewer = new BackboneDataItem("viewer", text);
                                        return viewer;
                                    }
                                }
                                catch(Exception x)
                                {
                                    
                                }
                            }
                        }
                    }
                }

                // Both remaining branches return any BackboneData unchanged, data sheets included,
                // and a value of any other type is also returned as is.
                var bpValue = value as BackboneData;
                if (bpValue != null && bpValue.DataType == BackboneDataType.DataSheetDataType)
                {
                    return bpValue;
                }
                else
                {
                    BackboneData data = value as BackboneData;
                    if (data != null)
                    {
                        return data; 
                    }
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike the metadata converter, this expects at least one value and uses only the
            // first.
            return Convert(values[0], targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class FileSizeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Uri uri = value as Uri;
            // Only an absolute file Uri that points to an existing file gets a size; anything else
            // returns null.
            if (uri != null && uri.IsAbsoluteUri && uri.IsFile)
            {
                FileInfo fi = new FileInfo(uri.LocalPath);
                if (fi.Exists)
                {
                    double size = fi.Length;
                    string metric = Daltemex.DataManager.Properties.Resources.SysMetadataFileSizeUOMBytes;
                    string fileSize = String.Format("{0} {1}", "0", metric);
                    // Sizes under 1024 bytes use the byte unit and the "N" format. Larger sizes
                    // are divided by 1024 until they fall under 1024, and then use two decimals.
                    // For example, 1536 bytes becomes 1.5 with the KB unit, and 3145728 bytes
                    // becomes 3072 and then 3 with the MB unit.
                    if (size < 1024.0f)
                    {
                        fileSize = String.Format("{0} {1}", DataUtil.GetFormatedDouble("N", size), metric);
                        return fileSize;
                    }
                    else
                    {
                        size /= 1024.0;
                        if (size < 1024.0)
                        {
                            metric = Daltemex.DataManager.Properties.Resources.SysMetadataFileSizeUOMKBytes;
                            fileSize = String.Format("{0} {1}", DataUtil.GetFormatedDouble("N2", size), metric);
                            return fileSize;
                        }

                        size /= 1024.0;
                        if (size < 1024.0)
                        {
                            metric = Daltemex.DataManager.Properties.Resources.SysMetadataFileSizeUOMMBytes;
                            fileSize = String.Format("{0} {1}", DataUtil.GetFormatedDouble("N2", size), metric);
                            return fileSize;
                        }

                        // GB is the largest unit and has no upper limit here, so a file of 2048 GB
                        // is shown as 2048 with the GB unit.
                        size /= 1024.0;
                        metric = Daltemex.DataManager.Properties.Resources.SysMetadataFileSizeUOMGBytes;
                        fileSize = String.Format("{0} {1}", DataUtil.GetFormatedDouble("N2", size), metric);
                        return fileSize;
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    public class FileItemTransCompletedStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only TransmissionCompletedEventArgs are converted; any other value gives null.
            if (value is Daltemex.Data.TransmissionCompletedEventArgs)
            {
                var tx = value as Daltemex.Data.TransmissionCompletedEventArgs;
                // A successful transfer ignores the error code and returns the completed text.
                if (tx.Succeeded) return Daltemex.DataManager.Properties.Resources.FileItemTransferResultCompleted;
                else
                {
                    // The "None" text is the starting value, so an error code not listed in the
                    // switch keeps it. The chosen text is then placed into the localized error
                    // template.
                    string error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_None;
                    switch (tx.Error)
                    {
                        case Common.TransportError.Copy:
                            error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_Copy;
                            break;
                        case Common.TransportError.CouldNotWriteToFile:
                            error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_CouldNotWriteToFile;
                            break;
                        case Common.TransportError.Crc:
                            error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_Crc;
                            break;
                        case Common.TransportError.FileLocked:
                            error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_FileLocked;
                            break;
                        case Common.TransportError.FileNotFound:
                            error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_FileNotFound;
                            break;
                        case Common.TransportError.TimedOut:
                            error = Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportError_TimedOut;
                            break;
                    }
                    return string.Format(Daltemex.DataManager.Properties.Resources.FileItemTransferResultTransportErrorTemplate, error);
                }
            }
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
