/*
 * Picks a tree icon for a BackboneDataFolder. The root folder, workspace folders, four fixed names
 * and names carrying domain, workgroup or forest markers each get their own image, and any other
 * folder gets an open or closed folder image from the expansion flag. The multi-value form takes
 * the flag and the folder; the single-value form wraps a folder with the flag set to false. Both
 * ConvertBack forms throw, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Moxie.ImageResources;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.Controls
{
    public sealed class GetTreeViewItemImageConverter : IMultiValueConverter, IValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // First Argument is IsExpanded boolean
            if (!(values[0] is bool))
            {
                // A missing or non-bool flag, including a null, yields no image rather than an
                // exception.
                return null;
            }

            bool isExpanded = (bool)values[0];
            // A value that is not a folder skips every check and reaches the null at the end.
            BackboneDataFolder folder = values[1] as BackboneDataFolder;
            if (folder != null)
            {
                // Upper-casing makes the switch and the marker checks ignore case; for example
                // "Users" matches "USERS" and "Corp [Domain]" contains "[DOMAIN]".
                string name = folder.Name.ToUpper();

                // The root test comes first, so a parentless folder gets the root image even if
                // its name would match a case below; the workspace test also runs before any name
                // check.
                if (folder.Parent == null)
                {
                    return ImageDpiConverter.GetImageResourse("Common/ModuleImages/DataManager_Small_96.png");
                }

                if (IsWorkspace(folder))
                {
                    return ImageDpiConverter.GetImageResourse("Modules/DataManager/New/Workspace_Small_96.png");
                }

                switch (name)
                {
                    case "NETWORK":
                        return ImageDpiConverter.GetImageResourse("Common/Tree/Network_Small_96.png");
                    case "COMPUTERS":
                        return ImageDpiConverter.GetImageResourse("Common/Tree/Computer_Small_96.png");
                    case "GROUPS":
                        return ImageDpiConverter.GetImageResourse("Common/Tree/Users_Small_96.png");
                    case "USERS":
                        return ImageDpiConverter.GetImageResourse("Common/Tree/User_Small_96.png");
                    default:
                        // Domain and workgroup markers are tested before the forest marker, so a
                        // name containing both kinds gets the domain image.
                        if (name.Contains("[DOMAIN]") || name.Contains("[WORKGROUP]"))
                        {
                            return ImageDpiHelper.GetImageResourse("Common/Tree/Domain_Small_96.png");
                        }
                        if (name.Contains("[FOREST]"))
                        {
                            return ImageDpiHelper.GetImageResourse("Common/Tree/Forest_Small_96.png");
                        }
                        if (isExpanded)
                        {
                            return ImageDpiHelper.GetImageResourse("Common/Tree/FolderOpen_Small_96.png");
                        }
                        else
                        {
                            return ImageDpiHelper.GetImageResourse("Common/Tree/FolderClose_Small_96.png");
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// A folder counts as a workspace only when its parent's name equals Workspaces, ignoring
        /// case, and it either has a folderType entry in its system metadata or is itself named
        /// Workspace 1, ignoring case.
        /// </summary>
        public static bool IsWorkspace(BackboneDataFolder folder)
        {
            if (folder == null)
            {
                return false;
            }

            if (folder.Parent != null && string.Compare(folder.Parent.Name, "Workspaces", true) == 0)
            {
                MetaDataField value = null;

                if (folder.SystemMetadata.TryGetValue("folderType", out value) || string.Compare(folder.Name, "Workspace 1", true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lets a plain binding on a folder reuse the multi-value logic; with the flag fixed at
        /// false an ordinary folder always gets the closed icon.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object[] values = new object[2];
            values[0] = false;
            values[1] = value;
            return Convert(values, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
