/*
 * Carries a requested navigation command and the object that raised it to NavigateEvent
 * subscribers; both values are fixed at construction.
 */
using System;

namespace Daltemex.Studio.SimplifiedUi
{
    public class NavigationPanelEventArgs : EventArgs
    {
        public SimplifiedUiCommands.CommandId RequestedCommand { get; private set; }
        public object Source { get; private set; }

        public NavigationPanelEventArgs(object source, SimplifiedUiCommands.CommandId requestedCommand)
        {
            Source = source;
            RequestedCommand = requestedCommand;
        }
    }
}
