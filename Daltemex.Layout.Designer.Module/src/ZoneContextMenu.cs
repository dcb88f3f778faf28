/*
 * Builds the right-click menu for a layout zone, with clipboard, delete, z-order and grouping
 * entries, a thumbnail submenu, then properties, open-source and select-all, with separators
 * between the sections. Each item takes its header from localized resources and its command from
 * the supplied ICommandList, except the two thumbnail entries, which use the static
 * DesignCommands. The two CreateMenuItem overloads attach a 16 pixel icon whenever an image path
 * is given.
 */
using System.Windows.Controls;
using System.Windows.Input;

using static Daltemex.Controls.Localized;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Properties;

namespace Daltemex.Presentation.Design
{
    public static class ZoneContextMenu
    {
        /// <summary>
        /// A new menu and new items are built on every call, so separate menus never share MenuItem
        /// instances. WPF enables or disables each item from its command's CanExecute.
        /// </summary>
        public static ContextMenu GetContextMenu(ICommandList commandList)
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateMenuItem(MoxieCommon.Cut, commandList.CutCommand, @"Common/Edit/Cut_Small"));
            contextMenu.Items.Add(CreateMenuItem(MoxieCommon.Copy, commandList.CopyCommand, @"Common/Edit/Copy_Small"));
            contextMenu.Items.Add(CreateMenuItem(MoxieCommon.Paste, commandList.PasteCommand, @"Common/Edit/Paste_Small"));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(MoxieCommon.Delete, commandList.DeleteCommand, @"Common/Edit/Delete_Small"));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.SendBackward, commandList.SendBackwardsCommand, @"Modules/LayoutDesigner/Arrange/SendBackward_small"));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.BringForward, commandList.BringForwardCommand, @"Modules/LayoutDesigner/Arrange/BringForward_small"));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Group, commandList.GroupCommand, @"Modules/LayoutDesigner/Arrange/Group_Small"));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Ungroup, commandList.UngroupCommand, @"Modules/LayoutDesigner/Arrange/Ungroup_Small"));

            // The submenu parent has a header but no command, so it only opens its two child
            // items.
            MenuItem groupThumb = new MenuItem();
            groupThumb.Header = Properties.Resources.GroupThumnails;
            contextMenu.Items.Add(groupThumb);
            groupThumb.Items.Add(CreateMenuItem(Properties.Resources.LayoutThumbnail, DesignCommands.LayoutThumbnail, @"Modules/LayoutDesigner/Thumbnails/ThumbnailLayout_small"));
            groupThumb.Items.Add(CreateMenuItem(Properties.Resources.ZoneThumbnail, DesignCommands.ZoneThumbnail, @"Modules/LayoutDesigner/Thumbnails/ThumbnailZone_small"));

            contextMenu.Items.Add(new Separator());

            MenuItem properties = CreateMenuItem(MoxieCommon.Properties, commandList.PropertiesCommand, @"Common/Edit/Properties_Small");
            // InputGestureText only shows the shortcut text beside the header; it does not bind
            // the key itself.
            properties.InputGestureText = "Alt+Enter";
            contextMenu.Items.Add(properties);

            MenuItem openSource = CreateMenuItem(Properties.Resources.OpenSource, commandList.OpenSource, @"Common/HeaderToolbar/Open_Small");
            contextMenu.Items.Add(openSource);

            contextMenu.Items.Add(new Separator());
            // A null image path makes CreateMenuItem skip the icon, so this entry shows text only.
            var selectAll = CreateMenuItem(Properties.Resources.SelectAll, commandList.SelectAllCommand, null);
            selectAll.InputGestureText = "Ctrl+A";
            contextMenu.Items.Add(selectAll);
            return contextMenu;
        }

        /// <summary>
        /// Turns the shared enum value into localized text through GetCommonString and passes it to
        /// the string overload.
        /// </summary>
        private static MenuItem CreateMenuItem(MoxieCommon moxieCommon, ICommand command, string imagePath)
        {
            return CreateMenuItem(GetCommonString(moxieCommon), command, imagePath);
        }

        private static MenuItem CreateMenuItem(string header, ICommand command, string imagePath)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Header = header;
            menuItem.Command = command;
            // A null or empty path leaves Icon unset instead of adding an empty Image.
            if (!string.IsNullOrEmpty(imagePath))
            {
                Image image = new Image();
                // Only the height is fixed. With the Image control's default uniform stretch, the
                // width follows the source's aspect ratio.
                image.Height = 16;
                image.Source = ImageDpiHelper.GetImageResourse(imagePath);
                menuItem.Icon = image;
            }
            return menuItem;
        }
    }
}
