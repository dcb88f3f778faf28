/*
 * Turns each start-page command id into one shared definition (caption, description, image
 * resource path, routed command and module name). From that definition it builds either a
 * start-page button or an options list item, so both show the same text and picture. GetDefinition
 * builds a fresh definition on every call. BuildSimplifiedUiButton also sets the button's
 * visibility from the definition's module name, while SimplifiedUIAllButtons walks ButtonCommands
 * in order and adds one list item per command.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Daltemex.Moxie.ImageResources;
using Daltemex.Studio.Properties;
using CommandId = Daltemex.Studio.SimplifiedUi.SimplifiedUiCommands.CommandId;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// The buttons of the start page's pages: for each command its caption, description, picture, the command
    /// it raises and the module it launches (a module button shows only while that module is loaded).
    /// </summary>
    public static class ImageButtonWithCaptionFactory
    {
        /// <summary>
        /// Holds the five values that a command's button and list item are built from. Module is
        /// null for commands that launch no module, and IsAvailable treats those as always
        /// available.
        /// </summary>
        private sealed class ButtonDefinition
        {
            public string Caption;
            public string Description;
            /// <summary>
            /// A resource path such as "Studio/SimplifiedUi/Help_Medium", which
            /// ImageDpiHelper.GetImageResourse turns into an image when a button or list item is
            /// built; it is null only in the default case.
            /// </summary>
            public string Image;
            public RoutedUICommand Command;
            public string Module;
        }

        /// <summary>
        /// Fills a definition in the order caption, description, image, command, module, which
        /// every case of GetDefinition follows.
        /// </summary>
        private static ButtonDefinition Define(string caption, string description, string image, RoutedUICommand command, string module)
        {
            return new ButtonDefinition { Caption = caption, Description = description, Image = image, Command = command, Module = module };
        }

        /// <summary>The buttons a page can hold, in the order the options list them (the navigation commands have none).</summary>
        internal static readonly CommandId[] ButtonCommands =
        {
            CommandId.LaunchLayoutDesigner, CommandId.LaunchPlaylistEditor, CommandId.LaunchDataManager, CommandId.LaunchSchedules,
            CommandId.LaunchWayFinding, CommandId.LaunchScriptEditor, CommandId.LaunchScriptManager, CommandId.LaunchSyncManager,
            CommandId.LaunchPermissions, CommandId.LaunchPlayerManager, CommandId.LaunchSystemManager, CommandId.StudioOptions,
            CommandId.DataPipeStatus, CommandId.NewsAndAnnoucements, CommandId.RecentItems, CommandId.DaltemexWebSite,
            CommandId.KnowledgeBase, CommandId.EmailDaltemex, CommandId.OnlineVideo, CommandId.ELearning, CommandId.SampleContent,
            CommandId.MoxieHelpFile
        };

        /// <summary>
        /// Picks the definition by command id. The eleven launch commands carry their module's
        /// name, the other eleven listed commands carry null, and the image string is a resource
        /// path that the builders hand to ImageDpiHelper.GetImageResourse.
        /// </summary>
        private static ButtonDefinition GetDefinition(CommandId commandId)
        {
            switch (commandId)
            {
                // The last argument is the name passed to ModuleItem.ModuleVisibility and to the
                // button's constructor; for example, the Layout Designer button is built visible
                // only when ModuleVisibility("Layout Designer") returns Visible.
                case CommandId.LaunchLayoutDesigner:
                    return Define(Resources.Module_Layout, SimplifiedUiResource.LayoutDescription, "Common/ModuleImages/LayoutDesigner_Medium", SimplifiedUiCommands.LaunchLayoutDesigner, "Layout Designer");
                case CommandId.LaunchPlaylistEditor:
                    return Define(Resources.Module_Playlist, SimplifiedUiResource.PlaylistDescription, "Common/ModuleImages/PlaylistBuilder_Medium", SimplifiedUiCommands.LaunchPlaylistEditor, "Playlist Builder");
                case CommandId.LaunchDataManager:
                    return Define(Resources.Module_DataManager, SimplifiedUiResource.DataManagerDescription, "Common/ModuleImages/DataManager_Medium", SimplifiedUiCommands.LaunchDataManager, "Data Manager");
                case CommandId.LaunchSchedules:
                    return Define(Resources.Module_Schedule, SimplifiedUiResource.SchedulesDescription, "Common/ModuleImages/ScheduleBuilder_Medium", SimplifiedUiCommands.LaunchSchedules, "Schedule Builder");
                case CommandId.LaunchWayFinding:
                    return Define(Resources.Module_Map, SimplifiedUiResource.WayfindingDescription, "Common/ModuleImages/MapBuilder_Medium", SimplifiedUiCommands.LaunchWayfinding, "Map Builder");
                case CommandId.LaunchScriptEditor:
                    return Define(Resources.Module_ScriptEditor, SimplifiedUiResource.ScriptsDescription, "Common/ModuleImages/ScriptEditor_Medium", SimplifiedUiCommands.LaunchScriptEditor, "Script Editor");
                case CommandId.LaunchScriptManager:
                    return Define(Resources.Module_ScriptManager, SimplifiedUiResource.ScriptManagerDescription, "Common/ModuleImages/ScriptManager_Medium", SimplifiedUiCommands.LaunchScriptManager, "Script Manager");
                case CommandId.LaunchSyncManager:
                    return Define(Resources.Sync, SimplifiedUiResource.SyncManagerDescription, "Common/ModuleImages/SyncManager_Medium", SimplifiedUiCommands.LaunchSyncManager, "Sync Manager");
                case CommandId.LaunchPermissions:
                    return Define(Resources.Module_PermissionManager, SimplifiedUiResource.PermissionDescription, "Common/ModuleImages/PermissionManager_Medium", SimplifiedUiCommands.LaunchPermissions, "Permission Manager");
                case CommandId.LaunchPlayerManager:
                    return Define(Resources.Module_PlayerManager, SimplifiedUiResource.PlayerManagerDescription, "Common/ModuleImages/Player_Medium", SimplifiedUiCommands.LaunchPlayerManager, "Player Manager");
                case CommandId.LaunchSystemManager:
                    return Define(Resources.SystemManager, SimplifiedUiResource.SystemManagerDescription, "Common/ModuleImages/SystemManager_Medium", SimplifiedUiCommands.LaunchSystemManager, "System Manager");
                // From here on the module is null, so IsAvailable returns true without asking
                // ModuleItem and these buttons are always built visible.
                case CommandId.StudioOptions:
                    return Define(Resources.StudioOptions, SimplifiedUiResource.StudioOptionsDescription, "Studio/SimplifiedUi/Options_Medium", SimplifiedUiCommands.StudioOptions, null);
                case CommandId.DataPipeStatus:
                    return Define(Resources.DataServerStatus, SimplifiedUiResource.ServerDescription, "Studio/SimplifiedUi/DataServer_Medium", SimplifiedUiCommands.DataPipeStatus, null);
                case CommandId.NewsAndAnnoucements:
                    return Define(Resources.News, SimplifiedUiResource.NewsDescription, "Studio/SimplifiedUi/News_Medium", SimplifiedUiCommands.NewsAndAnnoucements, null);
                case CommandId.RecentItems:
                    return Define(Resources.RecentItems, SimplifiedUiResource.RecentItemsDescription, "Studio/SimplifiedUi/RecentItems_Medium", SimplifiedUiCommands.RecentItems, null);
                case CommandId.DaltemexWebSite:
                    return Define(SimplifiedUiResource.WebHelp, SimplifiedUiResource.WebPageInfo, "Studio/SimplifiedUi/HomePage_Medium", SimplifiedUiCommands.DaltemexWebSite, null);
                case CommandId.KnowledgeBase:
                    return Define(SimplifiedUiResource.KnowledgeBase, SimplifiedUiResource.KnowledgeBaseInfo, "Studio/SimplifiedUi/KnowledgeBase_Medium", SimplifiedUiCommands.KnowledgeBase, null);
                case CommandId.EmailDaltemex:
                    return Define(Resources.ContactUs, SimplifiedUiResource.EmailInfo, "Studio/SimplifiedUi/ContactUs_Medium", SimplifiedUiCommands.EmailDaltemex, null);
                case CommandId.OnlineVideo:
                    return Define(SimplifiedUiResource.OnlineVideos, SimplifiedUiResource.OnlineVideosInfo, "Studio/SimplifiedUi/Video_Medium", SimplifiedUiCommands.OnlineVideo, null);
                case CommandId.ELearning:
                    return Define(SimplifiedUiResource.ELearning, SimplifiedUiResource.ELearningInfo, "Studio/SimplifiedUi/RegisterForELearning_Medium", SimplifiedUiCommands.ELearning, null);
                // Sample Content uses an image path under the Data Manager module but has a null
                // module, so its button does not depend on Data Manager being loaded.
                case CommandId.SampleContent:
                    return Define(SimplifiedUiResource.SampleContent, SimplifiedUiResource.SampleContentDescription, "Modules/DataManager/New/Workspace_Medium", SimplifiedUiCommands.SampleContent, null);
                case CommandId.MoxieHelpFile:
                    return Define(SimplifiedUiResource.Help, SimplifiedUiResource.MoxieHelpDescription, "Studio/SimplifiedUi/Help_Medium", SimplifiedUiCommands.MoxieHelpFile, null);
                // Any id without a case, such as the navigation command Home, gets its enum name
                // as caption, an empty description, no image and the Home command. Every entry of
                // ButtonCommands has its own case, so SimplifiedUIAllButtons never reaches this
                // branch.
                default:
                    return Define(commandId.ToString(), string.Empty, null, SimplifiedUiCommands.Home, null);
            }
        }

        /// <summary>The button of the command on the page; a module's button is visible while the module is loaded.</summary>
        public static ImageButtonWithCaption BuildSimplifiedUiButton(SimplifiedUiPageId page, CommandId commandId)
        {
            // The definition's Module goes both to the constructor and to IsAvailable, so a button
            // for a module command starts hidden when that module is not Visible. For example,
            // PlayerManager with ModuleVisibility("Player Manager") returning Collapsed gives
            // IsVisible false.
            var definition = GetDefinition(commandId);
            return new ImageButtonWithCaption(definition.Module)
            {
                AssignedPage = page,
                ButtonCaption = definition.Caption,
                ButtonDescription = definition.Description,
                ButtonImage = ImageDpiHelper.GetImageResourse(definition.Image),
                ButtonCommand = definition.Command,
                IsVisible = IsAvailable(definition.Module)
            };
        }

        /// <summary>The options' list item of the command.</summary>
        internal static ModuleItem BuildModuleItem(CommandId commandId)
        {
            // Unlike the button, the list item gets the command id rather than the routed command,
            // and no visibility is set here.
            var definition = GetDefinition(commandId);
            return new ModuleItem(definition.Caption, definition.Description, ImageDpiHelper.GetImageResourse(definition.Image), commandId, definition.Module);
        }

        /// <summary>
        /// Returns true for a null or empty module name. Otherwise it returns true only when
        /// ModuleVisibility returns exactly Visible, so Hidden and Collapsed both count as
        /// unavailable.
        /// </summary>
        private static bool IsAvailable(string module)
        {
            return string.IsNullOrEmpty(module) || ModuleItem.ModuleVisibility(module) == Visibility.Visible;
        }
    }

    /// <summary>Every button the start page's home page can show (the options' list of available buttons).</summary>
    public class SimplifiedUIAllButtons : ObservableCollection<ModuleItem>
    {
        /// <summary>
        /// Adds one item per ButtonCommands entry in array order, 22 in all, each built through
        /// GetDefinition so that the options list and the start-page buttons show the same caption,
        /// description and picture.
        /// </summary>
        public SimplifiedUIAllButtons()
        {
            foreach (var commandId in ImageButtonWithCaptionFactory.ButtonCommands)
            {
                Add(ImageButtonWithCaptionFactory.BuildModuleItem(commandId));
            }
        }
    }
}
