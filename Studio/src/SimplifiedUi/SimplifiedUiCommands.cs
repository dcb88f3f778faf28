/*
 * Provides lazily created, shared WPF routed commands for the simplified UI, one per CommandId
 * value, and maps a command back to its id. Every public property calls GetStudioTabCommand, which
 * builds a command on first request and caches it in an array indexed by the enum's byte value.
 * Repeated reads therefore return the same instance, so command bindings elsewhere match by
 * reference. GetSimplifiedUiCommandId searches that cache to reverse the mapping, and all access
 * to the cache is locked on the array's SyncRoot.
 */
using System.Linq;
using System.Windows.Input;

namespace Daltemex.Studio.SimplifiedUi
{
    public static class SimplifiedUiCommands
    {
        /// <summary>
        /// Values double as cache indexes; Home through MoxieHelpFile run 0 to 27, and
        /// SampleContent is set explicitly to 29, so no constant has the value 28.
        /// </summary>
        public enum CommandId : byte
        {
            Home,
            Advanced,
            MyResources,
            ClassicView,
            ModernView, 
            LaunchLayoutDesigner,
            LaunchPlaylistEditor,
            LaunchSchedules,
            LaunchDataManager,
            GettingStarted,
            LaunchWayFinding,
            LaunchScriptEditor,
            LaunchScriptManager,
            LaunchSyncManager,
            LaunchPermissions,
            LaunchPlayerManager,
            LaunchSystemManager,
            StudioOptions,
            DataPipeStatus,
            NewsAndAnnoucements,
            RecentItems,
            DaltemexWebSite,
            KnowledgeBase,
            EmailDaltemex,
            OnlineVideo,
            ELearning,
            HelpFile,
            MoxieHelpFile,
            SampleContent = 29
        }

        private static readonly RoutedUICommand[] _internalCommands;

        static SimplifiedUiCommands()
        {
            // GetFields on an enum type returns each named constant plus the enum's instance value
            // field, so this gives 30 slots, indices 0 to 29, enough for SampleContent at 29.
            // Slots stay null until first requested.
            _internalCommands = new RoutedUICommand[typeof(CommandId).GetFields().Length];
            
        }


        public static CommandId GetSimplifiedUiCommandId(RoutedUICommand command)
        {
            // Compares by reference against the cache, so only instances handed out by this class
            // match; any other command yields Home, the same result as Home itself. A null
            // argument matches the first slot not yet created.
            lock (_internalCommands.SyncRoot)
            {
                for (int i = 0; i < _internalCommands.Count(); i++)
                {
                    if (command == _internalCommands[i])
                        return (CommandId)(byte)i;
                }
                return CommandId.Home;
            }
            
        }

        private static RoutedUICommand GetStudioTabCommand(CommandId commandId)
        {
            // For example, Advanced becomes index 1; the first call finds null there, creates a
            // command named and labelled "Advanced" and owned by this class, and stores it, and
            // later calls return that stored instance.
            int index = (byte) commandId;
            lock (_internalCommands.SyncRoot)
            {
                var retVal = _internalCommands[index];
                if (retVal == null)
                {
                    var name = commandId.ToString();
                    retVal = new RoutedUICommand(name, name, typeof(SimplifiedUiCommands));
                    _internalCommands[index] = retVal;
                }
                return retVal;
            }

        }
       
        public static RoutedUICommand Advanced { get { return GetStudioTabCommand(CommandId.Advanced); } }
        
        public static RoutedUICommand ClassicView { get { return GetStudioTabCommand(CommandId.ClassicView); } }
        public static RoutedUICommand DataPipeStatus { get { return GetStudioTabCommand(CommandId.DataPipeStatus); } }

        public static RoutedUICommand ELearning { get { return GetStudioTabCommand(CommandId.ELearning); } }
        public static RoutedUICommand EmailDaltemex { get { return GetStudioTabCommand(CommandId.EmailDaltemex); } }

        public static RoutedUICommand GettingStarted { get { return GetStudioTabCommand(CommandId.GettingStarted); } }

        public static RoutedUICommand Home { get { return GetStudioTabCommand(CommandId.Home); } }

        public static RoutedUICommand KnowledgeBase { get { return GetStudioTabCommand(CommandId.KnowledgeBase); } }

        public static RoutedUICommand LaunchDataManager { get { return GetStudioTabCommand(CommandId.LaunchDataManager); } }

        public static RoutedUICommand LaunchLayoutDesigner { get { return GetStudioTabCommand(CommandId.LaunchLayoutDesigner); } }

        public static RoutedUICommand LaunchPermissions { get { return GetStudioTabCommand(CommandId.LaunchPermissions); } }

        public static RoutedUICommand LaunchPlayerManager { get { return GetStudioTabCommand(CommandId.LaunchPlayerManager); } }

        public static RoutedUICommand LaunchScriptManager { get { return GetStudioTabCommand(CommandId.LaunchScriptManager); } }

        public static RoutedUICommand LaunchPlaylistEditor { get { return GetStudioTabCommand(CommandId.LaunchPlaylistEditor); } }

        public static RoutedUICommand LaunchSchedules { get { return GetStudioTabCommand(CommandId.LaunchSchedules); } }

        public static RoutedUICommand LaunchScriptEditor { get { return GetStudioTabCommand(CommandId.LaunchScriptEditor); } }

        public static RoutedUICommand LaunchSyncManager { get { return GetStudioTabCommand(CommandId.LaunchSyncManager); } }

        public static RoutedUICommand LaunchSystemManager { get { return GetStudioTabCommand(CommandId.LaunchSystemManager); } }

        /// <summary>
        /// The property name differs in case from the enum member; the command's name and text come
        /// from the enum, so they read LaunchWayFinding.
        /// </summary>
        public static RoutedUICommand LaunchWayfinding { get { return GetStudioTabCommand(CommandId.LaunchWayFinding); } }

        public static RoutedUICommand ModernView { get { return GetStudioTabCommand(CommandId.ModernView); } }

        public static RoutedUICommand MoxieHelpFile { get { return GetStudioTabCommand(CommandId.MoxieHelpFile); } }

        public static RoutedUICommand MyResources { get { return GetStudioTabCommand(CommandId.MyResources); } }

        public static RoutedUICommand NewsAndAnnoucements { get { return GetStudioTabCommand(CommandId.NewsAndAnnoucements); } }

        public static RoutedUICommand DaltemexWebSite { get { return GetStudioTabCommand(CommandId.DaltemexWebSite); } }

        public static RoutedUICommand OnlineVideo { get { return GetStudioTabCommand(CommandId.OnlineVideo); } }

        public static RoutedUICommand RecentItems { get { return GetStudioTabCommand(CommandId.RecentItems); } }

        public static RoutedUICommand SampleContent { get { return GetStudioTabCommand(CommandId.SampleContent); } }

        public static RoutedUICommand StudioOptions { get { return GetStudioTabCommand(CommandId.StudioOptions); } }


    }
}
