/*
 * Exposes routed UI commands for zone editing. Each command is created on first access and cached,
 * so every read of a property returns the same instance.
 */
using System.Windows.Input;
using System.Windows;

namespace Daltemex.Presentation.Design
{
    public static class ZoneCommands
    {
        enum CommandId : byte
        {
            SetZoneBackground,
        }

        static RoutedUICommand[] _InternalCommands;

        static ZoneCommands()
        {
            // Sized from the enum's reflected public fields so every CommandId value has a slot.
            _InternalCommands = new RoutedUICommand[typeof(CommandId).GetFields().Length];
        }

        public static RoutedUICommand SetZoneBackground
        {
            get { return GetCommand(CommandId.SetZoneBackground); }
        }

        private static RoutedUICommand GetCommand(CommandId commandId)
        {
            int index = (int)commandId;
            // The lock ensures that concurrent first reads create only one command per id.
            lock (_InternalCommands.SyncRoot)
            {
                var uicommand = _InternalCommands[index];
                if (uicommand == null)
                {
                    var name = commandId.ToString();
                    // The enum member name serves as both the command's text and its name.
                    uicommand = new RoutedUICommand(name, name, typeof(ZoneCommands));
                    _InternalCommands[index] = uicommand;
                }

                return uicommand;
            }
        }
    }
}
