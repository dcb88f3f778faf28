/*
 * Collects the metadata fields chosen for display on one item into a set. A multi-binding supplies
 * the item, then the user-chosen field names, then the system-chosen field names. User names are
 * looked up as they are in the item's user metadata, while system names are first translated by a
 * fixed table into keys of its system metadata. Names with no matching field are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Data;

namespace Daltemex.Controls
{
    public sealed class GetFileSystemMetadataFields : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply at least three values; a first value that is not a
            // BackboneDataItem yields null without reading the other two.
            var backboneDataItem = values[0] as BackboneDataItem;
            if (backboneDataItem == null)
            {
                return null;
            }


            // A missing array is treated as empty, so its loop below adds nothing.
            var userSelectedItms = values[1] as Array ?? new string[0];
            var systemSelectedItms = values[2] as Array ?? new string[0];

            // A set rather than a list keeps a field from appearing twice when several selections
            // lead to it.
            var metadataFields = new HashSet<MetaDataField>();

            // The out variables are overwritten by each lookup, so a match from an earlier name is
            // never reused.
            MetaDataField field;

            // Each element is cast to string, so the arrays are expected to hold names; a key that
            // is not found leaves field null and adds nothing.
            foreach (string item in userSelectedItms)
            {
                backboneDataItem.UserMetadata.TryGetValue(item, out field);
                if (field != null)
                {
                    metadataFields.Add(field);
                }
            }

            MetaDataField systemField;

            foreach (string item in systemSelectedItms)
            {
                var propName = string.Empty;
                // The switch turns a selection name into a metadata key; for example,
                // FileSizeMetaFieldName becomes FileSize. FrameWidthMetaFieldName and
                // WidthMetaFieldName both become Width, and their Height counterparts both become
                // Height.
                switch (item)
                {
                    case "TitleMetaFieldName":
                        propName = "Title";
                        break;
                    case "ItemTypeMetaFieldName":
                        propName = "ItemType";
                        break;
                    case "FileExtensionMetaFieldName":
                        propName = "Extension";
                        break;
                    case "LastWriteTimeMetaFieldName":
                        propName = "LastWriteTime";
                        break;
                    case "LastModifiedByMetaFieldName":
                        propName = "ModifiedBy";
                        break;
                    case "CreationDateMetaFieldName":
                        propName = "CreationDate";
                        break;
                    case "FileSizeMetaFieldName":
                        propName = "FileSize";
                        break;
                    case "FrameWidthMetaFieldName":
                        propName = "Width";
                        break;
                    case "FrameHeightMetaFieldName":
                        propName = "Height";
                        break;
                    case "FrameRateMetaFieldName":
                        propName = "FrameRate";
                        break;
                    case "WidthMetaFieldName":
                        propName = "Width";
                        break;
                    case "HeightMetaFieldName":
                        propName = "Height";
                        break;
                    case "ColorSpaceMetaFieldName":
                        propName = "ColorSpace";
                        break;
                    case "BitDepthMetaFieldName":
                        propName = "BitDepth";
                        break;
                    case "HorizontalResolutionMetaFieldName":
                        propName = "HorizontalResolution";
                        break;
                    case "VerticalResolutionMetaFieldName":
                        propName = "VerticalResolution";
                        break;
                    case "TimelineLengthMetaFieldName":
                        propName = "TimelineLength";
                        break;
                    case "LayoutDimensionsMetaFieldName":
                        propName = "LayoutDimensions";
                        break;
                    case "VideoLengthMetaFieldName":
                        propName = "VideoLength";
                        break;
                }
                // Because both names resolve to the same field, selecting both adds that field to
                // the set only once.
                backboneDataItem.SystemMetadata.TryGetValue(propName, out systemField);
                if (systemField != null)
                {
                    metadataFields.Add(systemField);
                }
            }

            // The result is a HashSet, so its enumeration order is not tied to the order of either
            // selection list.
            return metadataFields;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
