/*
 * Exposes the tab commands as shared RoutedCommand objects. Each command is created the first time
 * its property is read, and the same object is returned after that, so every binding and handler
 * refers to one instance.
 */
using System.Windows.Input;

namespace Daltemex.Controls
{
    public static class TabCommands
    {
        /// <summary>
        /// There is one slot per command, indexed by the TabCommandId value, so each TabCommandId
        /// used here must cast to an index from 0 to 6.
        /// </summary>
        private static readonly RoutedCommand[] _InternalCommands = new RoutedCommand[7];

        public static RoutedCommand TabClose => GetCommand(TabCommandId.TabClose);

        public static RoutedCommand TabCloseAll => GetCommand(TabCommandId.TabCloseAll);

        public static RoutedCommand TabCloseToRight => GetCommand(TabCommandId.TabCloseToRight);

        public static RoutedCommand TabLeft => GetCommand(TabCommandId.TabLeft);

        public static RoutedCommand TabNew => GetCommand(TabCommandId.TabNew);

        public static RoutedCommand TabRight => GetCommand(TabCommandId.TabRight);

        public static RoutedCommand TabWindow => GetCommand(TabCommandId.TabWindow);

        private static RoutedCommand GetCommand(TabCommandId commandId)
        {
            var id = (int)commandId;
            var command = _InternalCommands[id];
            if (command != null) return command;
            // The command's name is the enum member's name, and TabCommands is its owner type.
            command = new RoutedCommand(commandId.ToString(), typeof(TabCommands));
            _InternalCommands[id] = command;
            return command;
        }
    }
}
