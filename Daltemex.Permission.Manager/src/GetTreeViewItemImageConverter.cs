/*
 * Chooses a tree image for a bound folder or data item. The multi-value Convert expects the
 * expanded flag in values[0] and the node in values[1]. The single-value Convert wraps its value
 * with a false flag and calls the multi-value form. Folders are checked in a fixed order: no
 * parent, then a parent named WORKSPACES, then exact names, then bracketed tags, and finally an
 * open or closed folder. Items try their Extension metadata first, then their data type, and fall
 * back to the dataserver image. Both ConvertBack methods throw, so the converter only supports
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Module.Data;

namespace Daltemex.Permission.Manager
{
    public sealed class GetTreeViewItemImageConverter : IMultiValueConverter, IValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A first value that is not a bool gives no image, and values[1] is never read in that
            // case.
            if (!(values[0] is bool))
            {
                return null;
            }

            var isExpanded = (bool)values[0];
            var backboneDataFolder = values[1] as BackboneDataFolder;
            if (backboneDataFolder != null)
            {
                // The name is upper-cased so every later comparison ignores case; a folder named
                // "Network" matches "NETWORK".
                string folderName = backboneDataFolder.Name.ToUpper();
                // A root folder always gets the Computer image, whatever its name.
                if (backboneDataFolder.Parent == null)
                {
                    return TreeImages.Computer;
                }

                // This check runs before the name switch, so a folder named "USERS" directly under
                // WORKSPACES still gets the Workspace image.
                if (backboneDataFolder.Parent.Name.ToUpper() == "WORKSPACES")
                {
                    return TreeImages.Workspace;
                }

                switch (folderName)
                {
                    case "NETWORK":
                        return TreeImages.Network;
                    case "COMPUTERS":
                        return TreeImages.Computer;
                    case "GROUPS": // Permissions views
                        return TreeImages.UserGroups;
                    case "USERS": // Permissions views
                        return TreeImages.Users;
                }

                // Contains matches the tag anywhere in the name, so "X [WORKGROUP]" gets the
                // Domain image.
                if (folderName.Contains("[DOMAIN]") || folderName.Contains("[WORKGROUP]"))
                {
                    return TreeImages.Domain;
                }
                
                if (folderName.Contains("[FOREST]"))
                {
                    return TreeImages.Forest;
                }

                // isExpanded is used only here, for a folder that no earlier rule matched.
                return isExpanded ? TreeImages.FolderOpen : TreeImages.FolderClosed;
            }

            var backboneDataItem = values[1] as BackboneDataItem;
            if (backboneDataItem != null)
            {
                // First try to find image type dependant on metadata Extension.
                if (backboneDataItem.SystemMetadata.ContainsKey("Extension"))
                {
                    var sysData = backboneDataItem.SystemMetadata["Extension"];
                    BitmapImage retVal = TreeImages.GetImage((sysData.Value as string).ToUpper()); // This call can return null for unknown extensions
                    // A null result falls through to the data-type checks below.
                    if (retVal != null)
                    {
                        return retVal;
                    }
                }

                // if there is no metadata, then this should be a dataserver.
                if (backboneDataItem.DataType == BackboneDataType.DataSheetDataType)
                {
                    return TreeImages.DataPipeSheet;
                }
            
                return TreeImages.Dataserver;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false flag means a folder that reaches the last fallback always shows the
            // closed-folder image.
            object[] values = new[] { false, value };
            return this.Convert(values, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
