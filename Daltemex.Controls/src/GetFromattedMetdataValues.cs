/*
 * Turns one metadata field of a backbone item into a KeyValuePair of a localized label and a
 * display value for the Inspector view. Convert expects the field first and the owning item second
 * in values, and the field name, matched case-insensitively, picks the label and formatting. Dates
 * and file size go through ConvertorUnitOfMeasure, and dimensions and resolution are combined with
 * sibling fields from the item's SystemMetadata. Frame rate and durations are parsed and
 * reformatted. Unknown names, inputs of the wrong types and missing companion values give null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Daltemex.Controls.Properties;
using System.Text;
using System.Collections.Generic;
using Daltemex.Data;
using Daltemex.Common;
namespace Daltemex.Controls
{
    /// <summary>
    /// GetFromattedMetdataValues Class
    /// implements IMultiValueConverter interface to format Meta Data to user needs.
    /// </summary>
    public class GetFromattedMetdataValues : IMultiValueConverter
    {
        /// <summary>
        /// This method formates the value by implementing standards and returns key value pair.
        /// </summary>
        /// <param name="values">Recieves two objects; first one is actual value of metadata field and second one is backbone item.</param>
        /// <param name="targetType">This parameter is not used here.</param>
        /// <param name="parameter">Passed on to the unit of measure converter.</param>
        /// <param name="culture">Passed on to the unit of measure converter.</param>
        /// <returns>KeyValuePair object with formated value</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both casts yield null for missing or wrong-typed bindings; if either is null, every
            // branch is skipped and the result is null.
            MetaDataField mdf = values[0] as MetaDataField;
            BackboneDataItem bbi = values[1] as BackboneDataItem;

            // Created up front, but only the two date branches and the file size branch use it.
            ConvertorUnitOfMeasure valueToString = new ConvertorUnitOfMeasure();
            if (mdf != null && bbi != null)
            {
                // The comparison is ordinal and ignores case, so "creationdate" matches as well.
                // The whole field, with parameter and culture, goes to the unit converter rather
                // than just its value.
                if (string.Compare(mdf.Name, "CreationDate", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This is shown as value in Inspector component, So it is formated to DateTime.

                    object value = valueToString.Convert(mdf, typeof(string), parameter, culture);
                    // The label comes from the localized resources, so the key follows the current
                    // UI culture while the value is formatted with the culture passed in.
                    string name = Resources.SysMetadataDateCreated;
                    return new KeyValuePair<string, object>(name, value);
                }
                else if (string.Compare(mdf.Name, "LastWriteTime", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This is shown as value in Inspector component, So it is formated to DateTime.
                    object value =  valueToString.Convert(mdf, typeof(string), parameter, culture);
                    string name = Resources.SysMetadataDataLastModified;
                    return new KeyValuePair<string, object>(name, value);
                }
                else if (string.Compare(mdf.Name, "ModifiedBy", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // ModifiedBy, Extension, Title, ColorSpace and BitDepth pass the stored value
                    // through unformatted; only the label is localized.
                    string name = Resources.SysMetadataLastModifiedBy;
                    return new KeyValuePair<string, object>(name, mdf.Value);
                }
                else if (string.Compare(mdf.Name, "Extension", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string name = Resources.SysMetadataExtension;
                    return new KeyValuePair<string, object>(name, mdf.Value);
                }
                else if (string.Compare(mdf.Name, "ItemType", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The value is turned into its string form here, while the neighbouring
                    // branches pass the raw value.
                    string value = mdf.Value.ToString();
                    string name = Resources.SysMetadataFileType;
                    return new KeyValuePair<string, object>(name, value);
                }
                else if (string.Compare(mdf.Name, "FileSize", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This is shown as value in Inspector component, So it is formated to number.
                    object value =  valueToString.Convert(mdf, typeof(string), parameter, culture);
                    string name = Resources.SysMetadataFileSize;
                    return new KeyValuePair<string, object>(name, value);
                }
                else if (string.Compare(mdf.Name, "Title", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string name = Resources.SysMetadataFileTitle;
                    return new KeyValuePair<string, object>(name, mdf.Value);
                }
                else if (string.Compare(mdf.Name, "ColorSpace", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string name = Resources.SysMetadataColorSpace;
                    object value = null;
                    if (mdf != null)
                    {
                        value = mdf.Value;
                    }
                    return new
                    KeyValuePair<string, object>(name, value);
                }
                else if (string.Compare(mdf.Name, "Width", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string strValue = string.Empty;
                    string height;
                    MetaDataField dm = null;

                    // Width and Height combine into one dimensions entry: Width 1920 and Height
                    // 1080 give "1920 x 1080" followed by the pixel unit text. Without a non-null
                    // Height the field yields null.
                    if (bbi.SystemMetadata.TryGetValue("Height", out dm) && dm != null && dm.Value != null)
                    {
                        height = dm.Value.  ToString();
                        strValue = string.Format("{0} x {1} {2}", mdf.Value, height , Resources.SysMetadataResUOMPixels);
                        string name = Resources.SysMetadataDimensions;
                        return new
                        KeyValuePair<string, object>(name, strValue);
                    }
                    return null;

                }
                else if (string.Compare(mdf.Name, "BitDepth", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string name = Resources.SysMetadataBitDepth;
                    return new
                    KeyValuePair<string, object>(name, mdf.Value);
                }
                else if (string.Compare(mdf.Name, "VerticalResolution", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string resolutionResult;

                    string value = string.Empty;
                    // A null vertical value becomes an empty string, which fails the double parse
                    // and falls back to the raw-value format.
                    if (mdf.Value != null)
                    {
                        value = mdf.Value.ToString();
                    }
                    string horizontalResolution;
                    double vDecimal, hDecimal;
                    MetaDataField dm = null;
                    // The entry appears only when HorizontalResolution also exists with a value.
                    // That value is parsed only as a check, and the text shows the vertical value
                    // alone.
                    if (bbi.SystemMetadata.TryGetValue("HorizontalResolution", out dm) && dm != null && dm.Value != null)
                    {
                        horizontalResolution = dm.Value.ToString();
                        if (double.TryParse(value, out vDecimal) && double.TryParse(horizontalResolution, out hDecimal))
                        {
                            // Both values parse as doubles, so the vertical one is rounded to a
                            // whole number with Math.Round's default to-even rule: "299.7" shows
                            // as 300, and "72.5" as 72.
                            resolutionResult = string.Format("{0} {1}", Math.Round(vDecimal), Resources.SysMetadataResUOMDPI);
                        }
                        else
                        {
                            // Unparsable values are shown as stored, with the DPI unit appended.
                            resolutionResult = string.Format("{0} {1}", mdf.Value, Resources.SysMetadataResUOMDPI);
                        }                    
                        string name = Resources.SysMetadataResolution;
                        return new KeyValuePair<string, object>(name, resolutionResult);
                    }
                    return null;
                }
                else if (string.Compare(mdf.Name, "FrameRate", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A null value falls out of this branch to the final return null.
                    if (mdf.Value != null)
                    {
                        string value = mdf.Value.ToString();
                        decimal frameRate = 0;
                        // A failed parse leaves frameRate at 0, so the entry reads as zero frames
                        // per second rather than being dropped.
                        decimal.TryParse(value, out frameRate);
                        try
                        {
                            // The stored rate is divided by 1000 and rounded to whole frames with
                            // banker's rounding: 29970 gives 29.97, then 30; 23500 gives 23.5,
                            // then 24.
                            frameRate = Math.Round(frameRate / 1000, 0, MidpointRounding.ToEven);
                        }
                        catch
                        {
                        }
                        string name = Resources.SysMetadataFrameRate;
                        // The rounded value is cast to double and formatted with the "F" pattern
                        // by DataUtil, then joined with the FPS unit.
                        return new
                            KeyValuePair<string, object>(name, string.Format("{0} {1}", DataUtil.GetFormatedDouble("F", (double)frameRate), Resources.SysMetadataFrameRateUOMFPS));
                    }
                }
                else if (string.Compare(mdf.Name, "VideoLength", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This is shown as value in Inspector component, So it is formated to time.
                    if (mdf.Value != null)
                    {
                        string value = mdf.Value.ToString();
                        TimeSpan dValue;
                        // The value must parse as a TimeSpan, and the hours part picks the
                        // pattern: "01:05:30" shows as "1:05:30" and "00:04:07" as "04:07".
                        // Unparsable or null values give null.
                        if (TimeSpan.TryParse(value, out dValue))
                        {
                            return new
                                    KeyValuePair<string, object>(Resources.SysMetadataVideoLength, dValue.ToString(dValue.Hours > 0 ? "h\\:mm\\:ss" : "mm\\:ss"));
                        }
                    }
                    return null;
                }
                else if (string.Compare(mdf.Name, "Width", true) == 0)
                {
                    string strValue,height;
                    MetaDataField dm = null;

                    if (bbi.SystemMetadata.TryGetValue("Height", out dm) && dm != null && dm.Value != null)
                    {
                        height = dm.Value.ToString();
                        strValue = string.Format("{0} x {1} {2}", mdf.Value, height, Resources.SysMetadataResUOMPixels);
                        string name = Resources.SysMetadataResolution;
                        return new
                        KeyValuePair<string, object>(name, strValue);
                    }
                    return null;
                }
                else if (string.Compare(mdf.Name, "TimelineLength", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This is shown as value in Inspector component, So it is formated to time.
                    if (mdf.Value != null)
                    {
                        string value = mdf.Value.ToString();
                        TimeSpan dValue;
                        // Same parsing and hour-dependent pattern as VideoLength, under the
                        // timeline length label.
                        if (TimeSpan.TryParse(value, out dValue))
                        {
                            return new
                                KeyValuePair<string, object>(Resources.SysMetadataTimelineLength, dValue.ToString(dValue.Hours > 0 ? "h\\:mm\\:ss" : "mm\\:ss"));
                        }
                    }
                    return null;
                }
                else if (string.Compare(mdf.Name, "LayoutDimensions", true) == 0)
                {
                    MetaDataField dm = null;

                    // The value is looked up again by name in the item's SystemMetadata rather
                    // than taken from the bound field, so the item's own entry decides what is
                    // shown.
                    if (bbi.SystemMetadata.TryGetValue("LayoutDimensions", out dm) && dm != null && dm.Value != null)
                    {
                        string name = Resources.SysMetadataLayoutDimensions;
                        return new
                            KeyValuePair<string, object>(name, dm.Value);
                    }                    
                    return null;
                }
               
            }
            // Reached when an input is missing, when the name matches no branch, or when the
            // FrameRate value is null.
            return null;
        }

        /// <summary>
        /// This method throughs NotImplementedException as this method is not in use here.
        /// </summary>
        /// <param name="value">This parameter is not used here.</param>
        /// <param name="targetTypes">This parameter is not used here.</param>
        /// <param name="parameter">This parameter is not used here.</param>
        /// <param name="culture">This parameter is not used here.</param>
        /// <returns>Throughs NotImplementedException as this method is not in use here</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
