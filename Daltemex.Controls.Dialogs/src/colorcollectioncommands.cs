using System.Windows.Input;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Commands used by the color collection editor controls
    /// </summary>
    public class ColorCollectionCommands
    {
        /// <summary>
        /// Enumeration keep track of commands
        /// </summary>
        private enum CommandId : byte
        {
            AddAction, MoveDown, MoveUp, EditAction, UseEyeDropper,
        }

        /// <summary>
        /// Private collection of internal cached commands
        /// </summary>
        private static RoutedUICommand[] _InternalCommands;

        /// <summary>
        /// Initialize the shared static resources.
        /// </summary>
        static ColorCollectionCommands()
        {
            // One slot per enum member, counted through its public static fields, so adding a
            // CommandId value grows the array without further edits.
            _InternalCommands = new RoutedUICommand[typeof(CommandId).GetFields().Length];
        }

        /// <summary>
        /// Add a new action
        /// </summary>
        public static RoutedUICommand AddAction
        {
            get { return GetCommand(CommandId.AddAction); }
        }

        /// <summary>
        /// Edit an existing action
        /// </summary>
        public static RoutedUICommand EditAction
        {
            get { return GetCommand(CommandId.EditAction); }
        }

        /// <summary>
        /// Move the action item up
        /// </summary>
        public static RoutedUICommand MoveUp
        {
            get { return GetCommand(CommandId.MoveUp); }
        }
        /// <summary>
        /// Move the action down
        /// </summary>
        public static RoutedUICommand MoveDown
        {
            get { return GetCommand(CommandId.MoveDown); }
        }
        public static RoutedUICommand UseEyeDropper
        {
            get { return GetCommand(CommandId.UseEyeDropper); }
        }

        /// <summary>
        /// Acquire the command given the id
        /// </summary>
        /// <param name="designCommandId">command id </param>
        private static RoutedUICommand GetCommand(CommandId designCommandId)
        {
            // The byte value doubles as the array index; this holds only while the enum values
            // stay contiguous from zero.
            int idAsInt = (byte)designCommandId;

            // Commands are created lazily on first use and cached, so every caller and XAML
            // binding gets the same instance; the lock keeps two threads from creating duplicates.
            lock (_InternalCommands.SyncRoot)
            {
                RoutedUICommand routedCommand = _InternalCommands[idAsInt];

                if (routedCommand == null)
                {
                    string commandName = designCommandId.ToString();
                    // Name and text are both the enum member name, so renaming a member changes
                    // the command's visible text.
                    routedCommand = new RoutedUICommand(commandName, commandName, typeof(ColorCollectionCommands));
                    _InternalCommands[idAsInt] = routedCommand;
                }
                return routedCommand;
            }
        }

    }
}
