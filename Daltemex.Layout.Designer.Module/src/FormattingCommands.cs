/*
 * Creates each formatting RoutedCommand on first read and caches it in a static array, so every
 * later read returns the same instance. The array is sized from the enum type's public fields by
 * reflection, and each command is named after its enum member and owned by DesignCommands.
 */
using Daltemex.Presentation.Design;
using Daltemex.Presentation.Controls;
using System.Windows.Input;
using System.Windows;

namespace Daltemex.Presentation.Design
{
    public static class FormattingCommands
    {
        static RoutedCommand[] _InternalCommands = new RoutedCommand[typeof(CommandId).GetFields().Length];

        /// <summary>
        /// Identify the command associated with each zone level operation.
        /// </summary>
        public static RoutedCommand SetFontFamily
        {
            get { return GetCommand(CommandId.SetFontFamily); }
        }

        public static RoutedCommand SetFontSize
        {
            get { return GetCommand(CommandId.SetFontSize); }
        }

        private enum CommandId
        {
            SetFontFamily, 
            SetFontSize,
        }

        /// <summary>
        /// Example: SetFontSize maps to index 1; the first read creates a command named
        /// "SetFontSize" and stores it there.
        /// </summary>
        static RoutedCommand GetCommand(CommandId designCommandId)
        {
            int index = (int)designCommandId;
            RoutedCommand command = _InternalCommands[index];
            if (command == null)
            {
                command = new RoutedCommand(designCommandId.ToString(), typeof(DesignCommands));
                _InternalCommands[index] = command;
            }
            return command;
        }
    }
}
