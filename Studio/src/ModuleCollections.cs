/*
 * Three ObservableCollection<ModuleItem> subclasses each fill themselves in their constructor with
 * a fixed, ordered list of tiles: help links, "new" authoring modules, and "view" or management
 * modules. Each entry pairs a localized name and description with an image and with either a
 * simplified-UI command or a module name. ModuleItem computes ButtonVisibility once, at
 * construction, from Profile.Current, so each collection reflects the profile as it was when the
 * collection was created. The order of the Add calls is the order any bound view shows.
 */
using System.Collections.ObjectModel;
using Daltemex.Studio.SimplifiedUi;
using Daltemex.Moxie.ImageResources;
using Daltemex.Studio.Properties;

namespace Daltemex.Studio
{
    /// <summary>
    /// Help tiles use the ImageSource-and-CommandId constructor with an empty module string, so
    /// each of these seven tiles is always Visible whatever the profile holds.
    /// </summary>
    public class HelpPageTemplate : ObservableCollection<ModuleItem>
    {
        public HelpPageTemplate()
        {
            // The image is resolved here rather than passed as a path, so ModuleItem.ImageSource
            // stays null for these entries and only Image is set.
            this.Add(new ModuleItem(Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.WebHelp,
                Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.WebPageInfo,
                ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/HomePage_Medium"),
                SimplifiedUiCommands.DaltemexWebSite, ""));

            this.Add(new ModuleItem(Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.KnowledgeBase,
                Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.KnowledgeBaseInfo,
                ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/KnowledgeBase_Medium"),
               SimplifiedUiCommands.KnowledgeBase, ""));

            this.Add(new ModuleItem(Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.EmailDescription,
                Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.EmailInfo,
                ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/ContactUs_Medium"),
                SimplifiedUiCommands.EmailDaltemex, ""));

            this.Add(new ModuleItem(Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.OnlineVideos,
                Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.OnlineVideosInfo,
                ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/Video_Medium"),
                SimplifiedUiCommands.OnlineVideo, ""));

            this.Add(new ModuleItem(Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.ELearning,
                Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.ELearningInfo,
                ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/RegisterForELearning_Medium"),
                SimplifiedUiCommands.ELearning, ""));

            this.Add(new ModuleItem(Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.Help,
                Daltemex.Studio.SimplifiedUi.SimplifiedUiResource.HelpInfo,
                ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/Help_Medium"),
                SimplifiedUiCommands.GettingStarted, ""));

            // Unlike the other help entries, this one takes its text from Resources rather than
            // SimplifiedUiResource, and its image from the DataManager folder.
            this.Add(new ModuleItem(Resources.SampleWorkSpaces,
                Resources.SampleWorkSpacesInfo,
                ImageDpiHelper.GetImageResourse("Modules/DataManager/New/Workspace_Medium"),
                SimplifiedUiCommands.SampleContent, ""));
        }
    }
    /// <summary>
    /// Authoring tiles use the path-based constructor. It stores the path, resolves it into Image,
    /// and collapses the tile unless the profile lists the module named in the last argument.
    /// </summary>
    public class NewPageTemplate : ObservableCollection<ModuleItem>
    {
        public NewPageTemplate()
        {
            this.Add(new ModuleItem(Resources.Layout,
                Resources.LayoutInfo,
                "Common/ModuleImages/LayoutDesigner_Medium",
                Resources.Module_Layout));

            this.Add(new ModuleItem(Resources.Playlist,
                Resources.PlaylistInfo,
                "Common/ModuleImages/PlaylistBuilder_Medium",
                Resources.Module_Playlist));

            this.Add(new ModuleItem(Resources.Schedule,
                Resources.ScheduleInfo,
                "Common/ModuleImages/ScheduleBuilder_Medium",
                Resources.Module_Schedule));

            this.Add(new ModuleItem(Resources.Map,
                Resources.MapInfo,
                "Common/ModuleImages/MapBuilder_Medium",
                Resources.Module_Map));

            this.Add(new ModuleItem(Resources.Script,
                Resources.ScriptEditorInfo,
                "Common/ModuleImages/ScriptEditor_Medium",
                Resources.Module_ScriptEditor));
        }
    }
    /// <summary>
    /// Management tiles use the same path-based constructor, so each is Collapsed unless
    /// Profile.Current lists its module name.
    /// </summary>
    public class ViewPageTemplate : ObservableCollection<ModuleItem>
    {
        public ViewPageTemplate()
        {
            this.Add(new ModuleItem(Resources.Players,
                Resources.PlayersInfo,
                "Common/ModuleImages/Player_Medium",
                Resources.Module_PlayerManager));

            this.Add(new ModuleItem(Resources.DataManager,
                Resources.DataManagerInfo,
                "Common/ModuleImages/DataManager_Medium",
                Resources.Module_DataManager));

            this.Add(new ModuleItem(Resources.SystemManager,
                Resources.SystemManagerInfo,
                "Common/ModuleImages/SystemManager_Medium",
                Resources.Module_SystemManager));

            this.Add(new ModuleItem(Resources.Permissions,
                Resources.PermissionsInfo,
                "Common/ModuleImages/PermissionManager_Medium",
                Resources.Module_PermissionManager));

            // The display name and the module name here are the same resource,
            // Module_ScriptManager.
            this.Add(new ModuleItem(Resources.Module_ScriptManager,
                Resources.ScriptManagerInfo,
                "Common/ModuleImages/ScriptManager_Medium",
                Resources.Module_ScriptManager));

            // One resource, Resources.Sync, serves as both the displayed name and the visibility
            // lookup key, so its text must match the profile's module name for the tile to appear.
            this.Add(new ModuleItem(Resources.Sync,
                Resources.SyncInfo,
                "Common/ModuleImages/SyncManager_Medium",
                Resources.Sync));
        }

    }
}
