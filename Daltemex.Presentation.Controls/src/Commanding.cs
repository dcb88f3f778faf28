/*
 * Lets XAML bind an ICommand to an element's GotKeyboardFocus or LostKeyboardFocus event through
 * attached properties. Setting a property runs its change callback, which chooses add, modify or
 * remove from whether the old and new values are commands. Each subscription is a
 * CommandConnection kept in a static list shared by all elements, with one list per event. A
 * connection holds its element only weakly, and each list is pruned of collected elements before
 * it is read or changed. When the event fires, the connection runs its current command with a null
 * parameter if CanExecute allows.
 */
namespace Daltemex.Presentation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class Commanding
    {
        public static readonly DependencyProperty GotKeyboardFocusProperty;
        public static readonly DependencyProperty LostKeyboardFocusProperty;
        /// <summary>
        /// One entry per subscribed handler; entries are found again by comparing their element
        /// with the target.
        /// </summary>
        private static List<CommandConnection> _LostKeyboardFocusConnections;
        private static List<CommandConnection> _GotKeyboardFocusConnections;

        static Commanding()
        {
            GotKeyboardFocusProperty = DependencyProperty.RegisterAttached("GotKeyboardFocus", typeof(ICommand), typeof(Commanding), new UIPropertyMetadata(null, GotKeyboardFocusPropertyChanged));
            LostKeyboardFocusProperty = DependencyProperty.RegisterAttached("LostKeyboardFocus", typeof(ICommand), typeof(Commanding), new UIPropertyMetadata(null, LostKeyboardFocusPropertyChanged));
            _LostKeyboardFocusConnections = new List<CommandConnection>();
            _GotKeyboardFocusConnections = new List<CommandConnection>();
        }

        public static ICommand GetGotKeyboardFocus(UIElement obj)
        {
            return (ICommand)obj.GetValue(GotKeyboardFocusProperty);
        }

        public static void SetGotKeyboardFocus(UIElement obj, ICommand value)
        {
            obj.SetValue(GotKeyboardFocusProperty, value);
        }

        public static ICommand GetLostKeyboardFocus(UIElement obj)
        {
            return (ICommand)obj.GetValue(LostKeyboardFocusProperty);
        }

        public static void SetLostKeyboardFocus(UIElement obj, ICommand value)
        {
            obj.SetValue(LostKeyboardFocusProperty, value);
        }

        /// <summary>
        /// Going from null to a command subscribes. Going from one command to another swaps the
        /// command on the existing connection and leaves the handler attached. Going from a command
        /// to null unsubscribes, and null to null does nothing.
        /// </summary>
        private static void LostKeyboardFocusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;
            if (oldCommand != null)
            {
                if (newCommand != null)
                    ModifyLostKeyboardFocus(uiElement, newCommand);
                else
                    RemoveLostKeyboardFocus(uiElement, oldCommand);
            }
            else if (newCommand != null)
                AddLostKeyboardFocus(uiElement, newCommand);
        }

        private static void RemoveLostKeyboardFocus(UIElement target, ICommand command)
        {
            TrimConnections(_LostKeyboardFocusConnections);
            // Detaches the handler of each remaining connection whose element is the target.
            foreach (CommandConnection commandConnection in _LostKeyboardFocusConnections.Where(c => c.Source == target))
                target.LostKeyboardFocus -= commandConnection.EventHandler;
        }

        private static void AddLostKeyboardFocus(UIElement target, ICommand command)
        {
            TrimConnections(_LostKeyboardFocusConnections);
            var commandConnection = new CommandConnection(target, command);
            // The handler is a method of the connection, so the element's event keeps the
            // connection alive for as long as the element lives, while the connection points back
            // only weakly.
            target.LostKeyboardFocus += commandConnection.EventHandler;
            _LostKeyboardFocusConnections.Add(commandConnection);
        }

        private static void ModifyLostKeyboardFocus(UIElement target, ICommand command)
        {
            TrimConnections(_LostKeyboardFocusConnections);
            // Every connection for this element gets the new command, so the next focus change
            // runs it without resubscribing.
            foreach (CommandConnection commandConnection in _LostKeyboardFocusConnections.Where(c => c.Source == target))
                commandConnection.Command = command;
        }

        /// <summary>
        /// Applies the same dispatch as the lost-focus callback, but to the got-focus list and
        /// event.
        /// </summary>
        private static void GotKeyboardFocusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;
            if (oldCommand != null)
            {
                if (newCommand != null)
                    ModifyGotKeyboardFocus(uiElement, newCommand);
                else
                    RemoveGotKeyboardFocus(uiElement, oldCommand);
            }
            else if (newCommand != null)
                AddGotKeyboardFocus(uiElement, newCommand);
        }

        private static void RemoveGotKeyboardFocus(UIElement target, ICommand command)
        {
            TrimConnections(_GotKeyboardFocusConnections);
            foreach (CommandConnection commandConnection in _GotKeyboardFocusConnections.Where(c => c.Source == target))
                target.GotKeyboardFocus -= commandConnection.EventHandler;
        }

        private static void AddGotKeyboardFocus(UIElement target, ICommand command)
        {
            TrimConnections(_GotKeyboardFocusConnections);
            var commandConnection = new CommandConnection(target, command);
            target.GotKeyboardFocus += commandConnection.EventHandler;
            _GotKeyboardFocusConnections.Add(commandConnection);
        }

        private static void ModifyGotKeyboardFocus(UIElement target, ICommand command)
        {
            TrimConnections(_GotKeyboardFocusConnections);
            foreach (CommandConnection commandConnection in _GotKeyboardFocusConnections.Where(c => c.Source == target))
                commandConnection.Command = command;
        }

        /// <summary>
        /// Drops connections whose element has been garbage-collected, because their weak reference
        /// then yields null.
        /// </summary>
        private static void TrimConnections(List<CommandConnection> connections)
        {
            connections.RemoveAll(c => c.Source == null);
        }

        /// <summary>
        /// Pairs an element with the command to run. The element is held by a weak reference so
        /// that the static lists do not keep it alive.
        /// </summary>
        private sealed class CommandConnection
        {
            // Fields...
            private readonly WeakReference _Source;

            // Constructors...
            public CommandConnection(UIElement source, ICommand command)
            {
                _Source = new WeakReference(source);
                Command = command;
            }

            // Properties...
            public UIElement Source => _Source.Target as UIElement;

            public ICommand Command { get; set; }

            // Methods...
            public void EventHandler(object sender, KeyboardFocusChangedEventArgs e)
            {
                InvokeCommand();
            }

            /// <summary>
            /// A null command is ignored. Otherwise the command runs only when CanExecute(null)
            /// returns true, and the focus event details are not passed on.
            /// </summary>
            private void InvokeCommand()
            {
                if (Command == null)
                    return;

                if (Command.CanExecute(null))
                    Command.Execute(null);
            }
        }
    }
}
