using System;
using System.Windows.Input;

namespace Daltemex.Controls
{
    /// <summary>
    /// Provides access to a set of <see cref="ICommand">commands</see>.
    /// </summary>
    public class CustomMetadataCommands
    {
        #region CommandId enum
        /// <summary>
        /// Values double as array indices, so they must stay contiguous from zero; byte limits them
        /// to 256.
        /// </summary>
        enum CommandId : byte
        {
            Rename,
            Modify,
            OK,
            Up,
            Down,
            Delete,
            Add
        }
        #endregion CommandId enum

        static RoutedUICommand[] _InternalCommands;

        /// <summary>
        /// Initializes static members of the <see cref="CustomMetadataCommands"/> class.
        /// Static constructors are not required for most types, because static fields return null or zero when they are queried.A static constructor is required if a static field requires some nondefault initialization.
        /// </summary>
        static CustomMetadataCommands()
        {
            //// Now create the array with the correct number of elements

            Type designCommand = typeof(CommandId);
            // GetFields on an enum type also returns the underlying value__ field, so the array
            // gets one slot more than there are commands.
            int numberOfDesignCommands = designCommand.GetFields().Length;
            _InternalCommands = new RoutedUICommand[numberOfDesignCommands];
        }

        /// <summary>
        /// Gets the rename.
        /// </summary>
        /// <value>The rename.</value>
        public static RoutedUICommand Rename { get { return GetCommand(CommandId.Rename); } }

        /// <summary>
        /// Gets the modify.
        /// </summary>
        /// <value>The modify.</value>
        public static RoutedUICommand Modify { get { return GetCommand(CommandId.Modify); } }

        /// <summary>
        /// Gets the OK.
        /// </summary>
        /// <value>The OK.</value>
        public static RoutedUICommand OK { get { return GetCommand(CommandId.OK); } }

        /// <summary>
        /// Gets the Up.
        /// </summary>
        /// <value>The Up.</value>
        public static RoutedUICommand Up { get { return GetCommand(CommandId.Up); } }

        /// <summary>
        /// Gets the Down.
        /// </summary>
        /// <value>The Down.</value>
        public static RoutedUICommand Down { get { return GetCommand(CommandId.Down); } }

        /// <summary>
        /// Gets the Delete.
        /// </summary>
        /// <value>The Delete.</value>
        public static RoutedUICommand Delete { get { return GetCommand(CommandId.Delete); } }

        /// <summary>
        /// Gets the Add.
        /// </summary>
        /// <value>The Add.</value>
        public static RoutedUICommand Add { get { return GetCommand(CommandId.Add); } }

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <param name="designCommandId">The graph command id.</param>
        /// <returns>Command for design command id</returns>
        static RoutedUICommand GetCommand(CommandId designCommandId)
        {
            int index = (byte)designCommandId;
            // Commands are created lazily under a lock, so each id gets exactly one shared
            // instance even with concurrent first access.
            lock (_InternalCommands.SyncRoot)
            {
                RoutedUICommand command = _InternalCommands[index];
                if (command == null)
                {
                    string commandName = designCommandId.ToString();
                    // The enum name serves as both the text and the name of the command.
                    command = new RoutedUICommand(commandName, commandName, typeof(CustomMetadataCommands));
                    _InternalCommands[index] = command;
                }
                return command;
            }
        }
    }
}
