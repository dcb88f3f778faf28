/*
 * Maps a ReferenceItem's LocatorType to a localized type name from the project resources. The ids
 * match those used for icons in ItemReferenceModel. Non-ReferenceItem input, and items with an
 * empty locator, give null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Controls.RelationshipLookup
{
    public class ReferenceTypeToTypeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is ReferenceItem)
            {
                ReferenceItem item = value as ReferenceItem;
                // An item with an empty locator gets null, so no type name is shown for it.
                if (item != null && !string.IsNullOrEmpty(item.Locator))
                {
                    switch (item.LocatorType)
                    {   // these are based on the backbonedatatype
                        case 26: // Media
                            return Properties.Resources.TypeMedia;

                        case 37: // Gallery
                        // Gallery and Tag share one display name.
                        case 38: // Tag
                            return Properties.Resources.TypeGallery;

                        case 39: // Playlist
                            return Properties.Resources.TypePlaylist;

                        case 21: // Layout
                            return Properties.Resources.TypeLayout;

                        case 64: // Script
                            return Properties.Resources.TypeScript;

                        case 22: // Schedule
                            return Properties.Resources.TypeSchedule;

                        case 29: // Sheet
                            return Properties.Resources.TypeSheet;

                        case 65: // Map
                            return Properties.Resources.TypeMap;

                        case 69: // Player Task
                            return Properties.Resources.TypeTask;
                            
                        case 73: // Data Converter
                            return Properties.Resources.TypeDataConverter;

                        // Unlisted types, including type 0, end up here.
                        default:
                            {
                                // Take an unlisted type: it shows Missing only when the item is
                                // missing and viewable. A missing item without permission, or an
                                // existing item of an unlisted type, shows as access denied.
                                if (item.ItemMissing && item.HasViewPermission)
                                    return Properties.Resources.TypeMissing;
                                else
                                    return Properties.Resources.TypeAccessDenied;
                            }
                    }                                    
                }
                else
                {
                    return null;
                }
            }
            // I am not able to resolve the data type
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; ConvertBack always returns null.
            return null;
        }

    }
}
