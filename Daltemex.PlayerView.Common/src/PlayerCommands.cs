/*
 * Supplies a fixed set of WPF routed commands for player views, one per member of a private id
 * enum. Each public property passes its id to GetCommand, which uses the id's integer value as an
 * index into a static array sized to the enum's member count. A command is created on the first
 * read of its property and cached there, so every later read returns the same instance. Because
 * WPF command bindings match commands by instance, a control that uses one of these properties
 * reaches the handler bound to the same property elsewhere.
 */
using System;
using System.Windows.Input;

namespace Daltemex.PlayerView.Common
{
    public static class PlayerCommands
    {
        /// <summary>
        /// Holds one slot per enum value; the enum here has 52 members, giving indexes 0 to 51.
        /// Slots start null and are filled only when GetCommand first runs for that id.
        /// </summary>
        private static readonly RoutedCommand[] _internalCommands = new RoutedCommand[Enum.GetValues(typeof(PlayerCommandId)).Length];
        /// <summary>
        /// Like every property below, this returns the cached command, creating it on the first
        /// read.
        /// </summary>
        public static RoutedCommand ActivateTask
        {
            get { return GetCommand(PlayerCommandId.ActivateTask); }
        }

        public static RoutedCommand AddCurrentViewToDefaults
        {
            get { return GetCommand(PlayerCommandId.AddCurrentViewToDefaults); }
        }

        public static RoutedCommand AddRemoveColumns
        {
            get { return GetCommand(PlayerCommandId.AddRemoveColumns); }
        }

        public static RoutedCommand AssignLayout
        {
            get { return GetCommand(PlayerCommandId.AssignLayout); }
        }

        public static RoutedCommand AssignMediaFile
        {
            get { return GetCommand(PlayerCommandId.AssignMediaFile); }
        }

        /// <summary>
        /// Passes the id AssignedMediaFolder, so the command's Name is "AssignedMediaFolder" rather
        /// than the property's name.
        /// </summary>
        public static RoutedCommand AssignMediaFolder
        {
            get { return GetCommand(PlayerCommandId.AssignedMediaFolder); }
        }

        public static RoutedCommand AssignPlaylist
        {
            get { return GetCommand(PlayerCommandId.AssignPlaylist); }
        }

        public static RoutedCommand AssignSchedule
        {
            get { return GetCommand(PlayerCommandId.AssignSchedule); }
        }

        public static RoutedCommand AssignTasks
        {
            get { return GetCommand(PlayerCommandId.AssignTasks); }
        }

        public static RoutedCommand BrowseToSelectDefaultViews
        {
            get { return GetCommand(PlayerCommandId.BrowseToSelectDefaultViews); }
        }

        public static RoutedCommand CancelPendingTransmissionSchedule
        {
            get { return GetCommand(PlayerCommandId.CancelPendingTransmissionSchedule); }
        }

        public static RoutedCommand Copy
        {
            get { return GetCommand(PlayerCommandId.Copy); }
        }

        public static RoutedCommand CopyPath
        {
            get { return GetCommand(PlayerCommandId.CopyPath); }
        }

        public static RoutedCommand CopyTasks
        {
            get { return GetCommand(PlayerCommandId.CopyTasks); }
        }

        public static RoutedCommand DeactivateTask
        {
            get { return GetCommand(PlayerCommandId.DeactivateTask); }
        }

        public static RoutedCommand DeleteFilter
        {
            get { return GetCommand(PlayerCommandId.DeleteFilter); }
        }

        public static RoutedCommand DeleteTask
        {
            get { return GetCommand(PlayerCommandId.DeleteTask); }
        }

        public static RoutedCommand Disable
        {
            get { return GetCommand(PlayerCommandId.Disable); }
        }

        public static RoutedCommand DisplayPlayerMissingContent
        {
            get { return GetCommand(PlayerCommandId.DisplayPlayerMissingContent); }
        }

        public static RoutedCommand DisplayScriptLog
        {
            get { return GetCommand(PlayerCommandId.DisplayScriptLog); }
        }

        public static RoutedCommand EditFilter
        {
            get { return GetCommand(PlayerCommandId.EditFilter); }
        }

        public static RoutedCommand EditTask
        {
            get { return GetCommand(PlayerCommandId.EditTask); }
        }

        public static RoutedCommand Enable
        {
            get { return GetCommand(PlayerCommandId.Enable); }
        }

        public static RoutedCommand Filter
        {
            get { return GetCommand(PlayerCommandId.Filter); }
        }

        public static RoutedCommand Find
        {
            get { return GetCommand(PlayerCommandId.Find); }
        }

        public static RoutedCommand NewTask
        {
            get { return GetCommand(PlayerCommandId.NewTask); }
        }

        public static RoutedCommand OpenInModule
        {
            get { return GetCommand(PlayerCommandId.OpenInModule); }
        }

        public static RoutedCommand OpenInModuleDraft
        {
            get { return GetCommand(PlayerCommandId.OpenInModuleDraft); }
        }

        public static RoutedCommand OpenInModuleRelease
        {
            get { return GetCommand(PlayerCommandId.OpenInModuleRelease); }
        }

        public static RoutedCommand PlayerPreview
        {
            get { return GetCommand(PlayerCommandId.PlayerPreview); }
        }

        public static RoutedCommand ProofOfPlayStats
        {
            get { return GetCommand(PlayerCommandId.ProofOfPlayStats); }
        }

        public static RoutedCommand Properties
        {
            get { return GetCommand(PlayerCommandId.Properties); }
        }

        public static RoutedCommand PurgeCache
        {
            get { return GetCommand(PlayerCommandId.PurgeCache); }
        }

        public static RoutedCommand PurgeScriptLogs
        {
            get { return GetCommand(PlayerCommandId.PurgeScriptLogs); }
        }

        public static RoutedCommand Relationships
        {
            get { return GetCommand(PlayerCommandId.Relationships); }
        }

        public static RoutedCommand RemoveTask
        {
            get { return GetCommand(PlayerCommandId.RemoveTask); }
        }

        public static RoutedCommand Restart
        {
            get { return GetCommand(PlayerCommandId.Restart); }
        }

        public static RoutedCommand RunScript
        {
            get { return GetCommand(PlayerCommandId.RunScript); }
        }

        public static RoutedCommand RunTaskOnce
        {
            get { return GetCommand(PlayerCommandId.RunTaskOnce); }
        }

        public static RoutedCommand ScreenOff
        {
            get { return GetCommand(PlayerCommandId.ScreenOff); }
        }

        public static RoutedCommand ScreenOn
        {
            get { return GetCommand(PlayerCommandId.ScreenOn); }
        }

        public static RoutedCommand SelectPlayerLocator
        {
            get { return GetCommand(PlayerCommandId.SelectPlayerLocator); }
        }

        public static RoutedCommand SpotAssignment
        {
            get { return GetCommand(PlayerCommandId.SpotAssignment); }
        }

        public static RoutedCommand SpotRemoval
        {
            get { return GetCommand(PlayerCommandId.SpotRemoval); }
        }

        public static RoutedCommand Stop
        {
            get { return GetCommand(PlayerCommandId.Stop); }
        }

        public static RoutedCommand TransmissionLog
        {
            get { return GetCommand(PlayerCommandId.TransmissionLog); }
        }

        public static RoutedCommand ViewPlayerAllTasks
        {
            get { return GetCommand(PlayerCommandId.ViewPlayerAllTasks); }
        }

        public static RoutedCommand ViewPlayerAssignedTasks
        {
            get { return GetCommand(PlayerCommandId.ViewPlayerAssignedTasks); }
        }

        public static RoutedCommand ViewPlayerManagerTasks
        {
            get { return GetCommand(PlayerCommandId.ViewPlayerManagerTasks); }
        }

        public static RoutedCommand ViewScript
        {
            get { return GetCommand(PlayerCommandId.ViewScript); } 
        }
        
        /// <summary>
        /// Uses the highest id, 51, which maps to the last slot of the array.
        /// </summary>
        public static RoutedCommand ViewLocalData
        {
            get { return GetCommand(PlayerCommandId.ViewLocalData); } 
        }

        /// <summary>
        /// Turns an id into an array index, returns the command stored there, and creates and
        /// stores it if the slot is empty. This only works while every enum value is below the
        /// array length. A value at or past that length makes the array access throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static RoutedCommand GetCommand(PlayerCommandId commandId)
        {
            // The cast gives the value declared in the enum, for example Copy gives 11 and
            // ViewLocalData gives 51.
            int commandIdKey = (int)commandId;

            RoutedCommand routedCommand = _internalCommands[commandIdKey];
            // A null slot means the command has not been requested yet. For example, the first
            // read of Find finds slot 44 empty and fills it, and later reads skip this branch and
            // return that same object.
            if (routedCommand == null)
            {
                // The enum member's name becomes the command's Name, and this class becomes its
                // owner type.
                routedCommand = new RoutedCommand(commandId.ToString(), typeof(PlayerCommands));
                _internalCommands[commandIdKey] = routedCommand;
            }

            return routedCommand;
        }

        /// <summary>
        /// Lists the private ids behind the command properties. Their values double as array
        /// indexes in GetCommand, so they run from 0 with no gaps and no duplicates. Adding a
        /// member with the next value grows the array, because its length comes from
        /// Enum.GetValues, and it needs a matching property to be reachable.
        /// </summary>
        private enum PlayerCommandId
        {
            AssignSchedule = 0,
            AssignLayout = 1,
            AssignPlaylist = 2,
            AssignMediaFile = 3,
            AssignedMediaFolder = 4,
            AssignTasks = 5,
            AddRemoveColumns = 6,
            Filter = 7,
            EditFilter = 8,
            DeleteFilter = 9,
            Properties = 10,
            Copy = 11,
            Stop = 12,
            PlayerPreview = 13,
            Restart = 14,
            SelectPlayerLocator = 15,
            OpenInModule = 16,
            OpenInModuleDraft = 17,
            OpenInModuleRelease = 18,
            PurgeCache = 19,
            TransmissionLog = 20,
            AddCurrentViewToDefaults = 21,
            BrowseToSelectDefaultViews = 22,
            ProofOfPlayStats = 23,
            DisplayPlayerMissingContent = 24,
            DisplayScriptLog = 25,
            PurgeScriptLogs = 26,
            ViewScript = 27,
            RunScript = 28,
            ViewPlayerAssignedTasks = 29,
            ViewPlayerAllTasks = 30,
            ViewPlayerManagerTasks = 31,
            RunTaskOnce = 32,
            EditTask = 33,
            DeleteTask = 34,
            NewTask = 35,
            RemoveTask = 36,
            ActivateTask = 37,
            DeactivateTask = 38,
            CopyTasks = 39,
            CancelPendingTransmissionSchedule = 40,
            SpotAssignment = 41,
            SpotRemoval = 42,
            CopyPath = 43,
            Find = 44,
            Relationships = 45,
            ScreenOn = 46,
            ScreenOff = 47,
            Enable = 48,
            Disable = 49,
            RestartScriptEngine = 50,
            ViewLocalData = 51
        }
    }
}
