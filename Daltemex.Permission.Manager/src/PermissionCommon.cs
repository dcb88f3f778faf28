/*
 * Static helpers for the permission views. They build the right-click context menu, convert
 * between enum values and strings through the type's TypeDescriptor converter, and load an image
 * packed in this assembly. None of them keeps state.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Daltemex.Controls;
using Daltemex.Module.Commands;
using System.Windows.Input;
using Daltemex.Module;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Shared helpers for the permission views.
    /// </summary>
    public class PermissionCommon
    {
        /// <summary>
        /// Builds a new menu on each call with, in order, add user, copy, delete, a separator and
        /// assign permissions. The items carry only routed commands, so the command bindings in the
        /// element tree where the menu opens decide whether each item is enabled and what it does.
        /// Each icon is 16 pixels high.
        /// </summary>
        public static ContextMenu CreateRightClickContentMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            MenuItem menuItemUpgradeGuid = new MenuItem();
            menuItemUpgradeGuid.Header = Localized.GetCommonString(Daltemex.Controls.Localized.MoxieCommon.AddUser);
            menuItemUpgradeGuid.Command = ModuleCommands.AddPermission;

            var menuItemImageAdd = new System.Windows.Controls.Image
            {
                Height = 16,
                Source = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Tree/Users_Small")
            };
            menuItemUpgradeGuid.Icon = menuItemImageAdd;
            contextMenu.Items.Add(menuItemUpgradeGuid);

            var menuItemCopyClip = new MenuItem();
            menuItemCopyClip.Header = Localized.GetCommonString(Controls.Localized.MoxieCommon.Copy);
            menuItemCopyClip.Command = ModuleCommands.Copy;
            // InputGestureText only shows the shortcut text in the menu; it does not bind any key.
            menuItemCopyClip.InputGestureText = Properties.Resources.CopyCmdInputText;

            var menuItemImageCopy = new System.Windows.Controls.Image
            {
                Height = 16,
                SnapsToDevicePixels = true,
                Source = Moxie.ImageResources.ImageDpiConverter.GetImageResourse("Common/Edit/Copy_Small")
            };

            menuItemCopyClip.Icon = menuItemImageCopy;
            contextMenu.Items.Add(menuItemCopyClip);

            MenuItem menuItemDelete = new MenuItem();
            menuItemDelete.Header = Localized.GetCommonString(Daltemex.Controls.Localized.MoxieCommon.Delete);
            menuItemDelete.Command = ApplicationCommands.Delete;

            var menuItemImageDelete = new System.Windows.Controls.Image
            {
                Height = 16,
                Source = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Edit/Delete_Small")
            };

            menuItemDelete.Icon = menuItemImageDelete;
            contextMenu.Items.Add(menuItemDelete);

            contextMenu.Items.Add(new Separator());

            var menuItemProps = new MenuItem();
            menuItemProps.Header = Properties.Resources.AssignPermissions;
            menuItemProps.Command = ModuleCommands.Properties;
            menuItemProps.InputGestureText = Properties.Resources.PropertiesCmdInputTxt;

            var menuItemImagerProp= new System.Windows.Controls.Image
            {
                Height = 16,
                Source = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Edit/Properties_Small")
            };

            menuItemProps.Icon = menuItemImagerProp;
            contextMenu.Items.Add(menuItemProps);

            return contextMenu;
        }

        /// <summary>
        /// Null or empty input returns defaultValue without trying the converter; any exception
        /// from the converter, such as for an unknown name, also yields defaultValue.
        /// </summary>
        public static T GetEnumFromString<T>(string value, T defaultValue) where T:struct
        {
            var enumTC = TypeDescriptor.GetConverter(typeof(T));

            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            try
            {
                var result = enumTC.ConvertFromString(value);
                return (T)result;
            }
            catch (Exception)
            {
                return defaultValue;
            }
            
        }

        /// <summary>
        /// Builds a relative resource URI from the text before the first comma of the assembly's
        /// full name; for example, a full name "Views, ..." with "a.png" gives
        /// "/Views;Component/a.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            string[] dllName = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (dllName.Length > 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", dllName[0], imageFileName), UriKind.Relative));
            }
            return null;
        }

        /// <summary>
        /// Uses the value's own ToString() text as the fallback when the converter yields nothing.
        /// </summary>
        public static string GetStringFromEnum<T>(T value) where T : struct
        {
            return GetStringFromEnum<T>(value, value.ToString());
        }

        /// <summary>
        /// Returns defaultValue when conversion throws or gives null or empty text; any exception
        /// is swallowed.
        /// </summary>
        public static string GetStringFromEnum<T>(T value, string defaultValue) where T : struct
        {
            var enumTC = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                var result = enumTC.ConvertToString(value);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            catch (Exception)
            {

            }
            return defaultValue;
        }
    }
}
