/*
 * Maps each kind of destination to the data server folder where it is kept by default, and splits
 * a locator into its folder and its name at the last "|". DefaultDataServerPath is a plain switch
 * with no state. Several kinds share one folder, and any value without a case falls back to
 * "||Data". The two locator helpers work on the text alone and never look anything up on the
 * server, so the locator does not have to point at anything that exists.
 */
using System;

namespace Daltemex.Data
{
    /// <summary>
    /// Paths of the data server's tree: the folder each kind of item is kept in by default, and the parts of a
    /// locator ("||Data|Media|Intro.mp4": folder "||Data|Media", name "Intro.mp4").
    /// </summary>
    public static class DataPathUtils
    {
        /// <summary>The kinds of items (and places) that have a default folder.</summary>
        public enum DestinationType
        {
            /// <summary>
            /// Many members are different names for the same place: the singular, plural and "Path"
            /// or "Folder" forms of a kind return the same folder in DefaultDataServerPath.
            /// </summary>
            ActiveContent,
            AllApplications,
            ApplicationConfiguration,
            Content,
            ConversionDataObject,
            Ctrl,
            Ctrl_Local,
            Data,
            DataItem,
            DataItems,
            DataManager,
            DataServer,
            DataSystem,
            Deployment,
            Deployments,
            DriverCab,
            DriverCache,
            Folder,
            Image,
            ImageServer,
            Images,
            InputConfigPath,
            Layout,
            LayoutPath,
            Layouts,
            Local,
            LocalSystem,
            LogFileCache,
            Map,
            MapDefinition,
            Media,
            MediaFiles,
            MediaFolder,
            MediaPath,
            Metadata,
            MoxieScriptsFolder,
            MoxieTasksFolder,
            Multimedia,
            PageTicker,
            PlayerView,
            PlayerViews,
            Playlist,
            PlaylistPath,
            Playlists,
            Root,
            RootDataFolder,
            Schedule,
            SchedulePath,
            Schedules,
            ScriptEngineLogs,
            ScriptPortable,
            ScriptSource,
            ScriptTasks,
            Scripts,
            Server,
            SpotContent,
            SyncService,
            System,
            SystemItems,
            SystemViews,
            TransmissionSchedules,
            Views,
            WorkspaceDraftScripting
        }

        /// <summary>The default folder of the kind.</summary>
        public static string DefaultDataServerPath(DestinationType destination)
        {
            switch (destination)
            {
                // Active and Spot content are both subfolders of the Content folder that the
                // Content kind returns.
                case DestinationType.ActiveContent:
                    return "||Data|Content|Active";
                case DestinationType.AllApplications:
                    return "||Data|Applications";
                case DestinationType.ApplicationConfiguration:
                    return "||System|Global Defaults";
                case DestinationType.Content:
                    return "||Data|Content";
                case DestinationType.ConversionDataObject:
                    return "||Data|Sources";
                // Ctrl_Local is the Local subfolder of the Ctrl folder.
                case DestinationType.Ctrl:
                    return "||Data|Control";
                case DestinationType.Ctrl_Local:
                    return "||Data|Control|Local";
                // Data, DataItem, DataItems, DataServer, Folder and RootDataFolder all give the
                // top data folder, the same value the default case returns.
                case DestinationType.Data:
                    return "||Data";
                case DestinationType.DataItem:
                    return "||Data";
                case DestinationType.DataItems:
                    return "||Data";
                // Each application's saved views live under that application's own folder in
                // "||Data|Applications"; see also PlayerView and SystemViews.
                case DestinationType.DataManager:
                    return "||Data|Applications|Data Manager|Views";
                case DestinationType.DataServer:
                    return "||Data";
                case DestinationType.DataSystem:
                    return "||System";
                case DestinationType.Deployment:
                    return "||Data|Deployments";
                case DestinationType.Deployments:
                    return "||Data|Deployments";
                // DriverCache is the Cache subfolder of the DriverCab folder.
                case DestinationType.DriverCab:
                    return "||Data|Drivers";
                case DestinationType.DriverCache:
                    return "||Data|Drivers|Cache";
                // Image, ImageServer and Images share one folder, which is a subfolder of the
                // media folder.
                case DestinationType.Folder:
                    return "||Data";
                case DestinationType.Image:
                    return "||Data|Media|Images";
                case DestinationType.ImageServer:
                    return "||Data|Media|Images";
                case DestinationType.Images:
                    return "||Data|Media|Images";
                case DestinationType.InputConfigPath:
                    return "||Data|Input";
                case DestinationType.Layout:
                    return "||Data|Layouts";
                case DestinationType.LayoutPath:
                    return "||Data|Layouts";
                case DestinationType.Layouts:
                    return "||Data|Layouts";
                // Local is the Local subfolder of the sources folder that ConversionDataObject
                // gives; Server is the DataPipe subfolder of the same folder.
                case DestinationType.Local:
                    return "||Data|Sources|Local";
                // LocalSystem and DataSystem both give the system tree, not a folder under
                // "||Data"; ApplicationConfiguration, Metadata and SystemItems also sit in the
                // system tree.
                case DestinationType.LocalSystem:
                    return "||System";
                case DestinationType.LogFileCache:
                    return "||Data|Logs";
                case DestinationType.Map:
                    return "||Data|Maps";
                case DestinationType.MapDefinition:
                    return "||Data|Maps";
                // Media, MediaFiles, MediaFolder, MediaPath and Multimedia all give the same media
                // folder.
                case DestinationType.Media:
                    return "||Data|Media";
                case DestinationType.MediaFiles:
                    return "||Data|Media";
                case DestinationType.MediaFolder:
                    return "||Data|Media";
                case DestinationType.MediaPath:
                    return "||Data|Media";
                case DestinationType.Metadata:
                    return "||System|Metadata";
                // MoxieScriptsFolder, ScriptSource and Scripts share the Script Builder's Scripts
                // folder; ScriptPortable is its sibling Portable folder.
                case DestinationType.MoxieScriptsFolder:
                    return "||Data|Applications|Script Builder|Scripts";
                // MoxieTasksFolder and ScriptTasks share the tasks folder, and ScriptEngineLogs is
                // its Logs subfolder.
                case DestinationType.MoxieTasksFolder:
                    return "||Data|Tasks";
                case DestinationType.Multimedia:
                    return "||Data|Media";
                // PageTicker is the Tickers subfolder of the layouts folder.
                case DestinationType.PageTicker:
                    return "||Data|Layouts|Tickers";
                case DestinationType.PlayerView:
                    return "||Data|Applications|Player Manager|Views";
                case DestinationType.PlayerViews:
                    return "||Data|Applications|Player Manager|Views";
                case DestinationType.Playlist:
                    return "||Data|Playlists";
                case DestinationType.PlaylistPath:
                    return "||Data|Playlists";
                case DestinationType.Playlists:
                    return "||Data|Playlists";
                // Root gives just the root marker, which every other path here begins with.
                case DestinationType.Root:
                    return "||";
                case DestinationType.RootDataFolder:
                    return "||Data";
                case DestinationType.Schedule:
                    return "||Data|Schedules";
                case DestinationType.SchedulePath:
                    return "||Data|Schedules";
                case DestinationType.Schedules:
                    return "||Data|Schedules";
                case DestinationType.ScriptEngineLogs:
                    return "||Data|Tasks|Logs";
                case DestinationType.ScriptPortable:
                    return "||Data|Applications|Script Builder|Portable";
                case DestinationType.ScriptSource:
                    return "||Data|Applications|Script Builder|Scripts";
                case DestinationType.ScriptTasks:
                    return "||Data|Tasks";
                case DestinationType.Scripts:
                    return "||Data|Applications|Script Builder|Scripts";
                case DestinationType.Server:
                    return "||Data|Sources|DataPipe";
                case DestinationType.SpotContent:
                    return "||Data|Content|Spot";
                case DestinationType.SyncService:
                    return "||Data|Deployments|Sync";
                case DestinationType.System:
                    return "||Data|";
                // The same "||System|Installed" folder that CommonMoxieDataItems puts in front of
                // a bare application name.
                case DestinationType.SystemItems:
                    return "||System|Installed";
                case DestinationType.SystemViews:
                    return "||Data|Applications|System Manager|Views";
                case DestinationType.TransmissionSchedules:
                    return "||Data|Transmission Schedules";
                case DestinationType.Views:
                    return "||Data|Views";
                // A fixed path into the first workspace's draft scripts; no other kind points into
                // a workspace.
                case DestinationType.WorkspaceDraftScripting:
                    return "||Data|Workspaces|Workspace 1|Draft|Scripting|Scripts";
                // Any value without a case, such as an integer cast to DestinationType, gets the
                // top data folder.
                default:
                    return "||Data";
            }
        }

        /// <summary>The folder part of a locator (before its last "|"); empty for none.</summary>
        public static string GetDirectoryPathFromLocator(string locator)
        {
            // Null and empty both give an empty string, not null.
            if (string.IsNullOrEmpty(locator))
            {
                return string.Empty;
            }
            int last = locator.LastIndexOf('|');
            // "||Data|Media|Intro.mp4" has its last "|" at index 12, which gives "||Data|Media".
            // For "||Data" the last "|" is at index 1, and a locator with no "|" gives -1; in both
            // cases the whole locator comes back unchanged, so the root marker is never cut off.
            return last > 1 ? locator.Substring(0, last) : locator;
        }

        /// <summary>The name part of a locator (after its last "|").</summary>
        public static string GetFileNameFromLocator(string locator)
        {
            if (string.IsNullOrEmpty(locator))
            {
                return string.Empty;
            }
            // With no "|", LastIndexOf gives -1, so the substring starts at 0 and the whole
            // locator is returned. For "||Data" the result is "Data", and for "||" it is empty.
            return locator.Substring(locator.LastIndexOf('|') + 1);
        }
    }
}
