/*
 * Exposes table editing commands as shared RoutedUICommand instances, each created on first access
 * and then reused. Each property maps to a CommandId member. GetCommand uses that member's byte
 * value as an index into a cache array and builds the command under a lock. The member name serves
 * as both the command's name and its text, with the design commands type as owner.
 */
using System.Windows.Input;

namespace Daltemex.Presentation.Design
{
    public static class TableCommands
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, and those numbers index the cache
        /// array; reordering members changes their slots but not their names.
        /// </summary>
        private enum CommandId : byte
        {
            DeleteColumns,
            DeleteRows,
            InsertAbove,
            InsertBelow,
            InsertLeft,
            InsertRight,
            MergeCells,
            SplitCells,
            DistributeRows,
            DistributeColumns
        }

        private static RoutedUICommand[] _InternalCommands;

        static TableCommands()
        {
            // Sizes the cache from the enum's reflected fields, so a new CommandId member gets a
            // slot without any other edits.
            _InternalCommands = new RoutedUICommand[typeof(CommandId).GetFields().Length];
        }

        public static RoutedUICommand DeleteColumns
        {
            get { return GetCommand(CommandId.DeleteColumns); }
        }

        public static RoutedUICommand DeleteRows
        {
            get { return GetCommand(CommandId.DeleteRows); }
        }

        public static RoutedUICommand InsertAbove
        {
            get { return GetCommand(CommandId.InsertAbove); }
        }

        public static RoutedUICommand InsertBelow
        {
            get { return GetCommand(CommandId.InsertBelow); }
        }

        public static RoutedUICommand InsertLeft
        {
            get { return GetCommand(CommandId.InsertLeft); }
        }

        public static RoutedUICommand InsertRight
        {
            get { return GetCommand(CommandId.InsertRight); }
        }

        public static RoutedUICommand MergeCells
        {
            get { return GetCommand(CommandId.MergeCells); }
        }

        public static RoutedUICommand SplitCells
        {
            get { return GetCommand(CommandId.SplitCells); }
        }

        public static RoutedUICommand DistributeRows
        {
            get { return GetCommand(CommandId.DistributeRows); }
        }

        public static RoutedUICommand DistributeColumns
        {
            get { return GetCommand(CommandId.DistributeColumns); }
        }

        private static RoutedUICommand GetCommand(CommandId designCommandId)
        {
            int commandId = (byte)designCommandId;
            // Locking the array's SyncRoot makes concurrent first requests for one id create a
            // single command. Every caller therefore gets the same instance, which is what command
            // bindings match against.
            lock (_InternalCommands.SyncRoot)
            {
                var command = _InternalCommands[commandId];
                if (command == null)
                {
                    string name = designCommandId.ToString();
                    command = new RoutedUICommand(name, name, typeof(Daltemex.Presentation.Controls.DesignCommands));
                    _InternalCommands[commandId] = command;
                }
                return command;
            }
        }
    }

}
