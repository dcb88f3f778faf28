/*
 * Exposes the module's routed commands as static properties. Each command is created on first read
 * and cached, so every caller and binding gets the same RoutedCommand instance for a given
 * CommandId. The command's name is its CommandId text and its owner type is ModuleCommands.
 */
using System.Windows.Input;

namespace Daltemex.Permission.Manager
{
    public class ModuleCommands
    {
        /// <summary>
        /// One slot per CommandId member. Each slot stays null until GetCommand fills it the first
        /// time the matching property is read.
        /// </summary>
        private static System.Windows.Input.RoutedCommand[] _InternalCommands = new RoutedCommand[System.Enum.GetValues(typeof(CommandId)).Length];

        #region Public Methods

        public static System.Windows.Input.RoutedCommand Properties
        {
            get { return GetCommand(CommandId.Properties); }
        }

        public static System.Windows.Input.RoutedCommand AddPermission
        {
            get { return GetCommand(CommandId.AddPermission); }
        }

        public static System.Windows.Input.RoutedCommand DeletePermission
        {
            get { return GetCommand(CommandId.DeletePermission); }
        }

        public static System.Windows.Input.RoutedCommand ViewPermissionsByContent
        {
            get { return GetCommand(CommandId.ViewPermissionsByContent); }
        }

        public static System.Windows.Input.RoutedCommand ViewPermissionsByGroup
        {
            get { return GetCommand(CommandId.ViewPermissionsByGroup); }
        }

        public static System.Windows.Input.RoutedCommand ViewDefaultPlayerPermGroups
        {
            get { return GetCommand(CommandId.ViewDefaultPlayerPermGroups); }
        }

        public static System.Windows.Input.RoutedCommand Copy
        {
            get { return GetCommand(CommandId.Copy); }
        }

        private static System.Windows.Input.RoutedCommand GetCommand(CommandId commandId)
        {
            // The enum's numeric value is the array index, so CommandId members must run from zero
            // up to one less than the member count. For example, three members valued 0, 1 and 2
            // fill slots 0 to 2.
            int index = (int)commandId;
            System.Windows.Input.RoutedCommand command = _InternalCommands[index];
            if (command == null)
            {
                command = new System.Windows.Input.RoutedCommand(commandId.ToString(), typeof(ModuleCommands));
                _InternalCommands[index] = command;
            }
            return command;
        }

        #endregion Public Methods
    }
}
