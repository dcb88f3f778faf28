/*
 * Shows a modal window for editing the ordered list of actions attached to one event of the
 * selected EventManager. Setting SelectedEventManager rebuilds the Events view from the events
 * allowed for the manager owner's type and reloads the action list, and setting SelectedEvent
 * reloads the list for that event. Each command handler makes its change through the
 * IActionManager in Manager, usually wrapped in BeginUpdate/EndUpdate. It then re-fetches the
 * actions into a new List for ActionsListBox.ItemsSource and restores the selection. Copy and
 * paste move actions through the clipboard as XML text written and read by ActionSerializer.
 * Manager must be set before any editing or paste command runs, because the handlers use it
 * without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Presentation.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Daltemex.Presentation.Actions;

namespace Daltemex.Presentation.Controls
{
    public partial class ActionListDialog : Window
    {
        #region Actions ClipBoard Format

        const string ActionsPasteFormat = "Daltemex.Presentation.Actions";

        #endregion Actions ClipBoard Format

        #region EventManager

        public EventManager SelectedEventManager
        {
            get
            {
                return (EventManager)GetValue(SelectedEventManagerProperty);
            }
            set
            {
                SetValue(SelectedEventManagerProperty, value);
            }
        }
        /// <summary>
        /// Changing this property runs SelectedEventManagerPropertyChanged, which rebuilds Events
        /// and reloads the action list.
        /// </summary>
        public static readonly DependencyProperty SelectedEventManagerProperty =
                DependencyProperty.Register(
                "SelectedEventManager",
                typeof(EventManager),
                typeof(ActionListDialog),
                new UIPropertyMetadata(null, SelectedEventManagerPropertyChanged));

        #endregion EventManager

        #region Events

        /// <summary>
        /// Registered read-only, so only code holding this private key can set Events, while
        /// bindings read it through EventsProperty.
        /// </summary>
        private static readonly DependencyPropertyKey EventsPropertyKey =
                            DependencyProperty.RegisterReadOnly(
                            "Events",
                            typeof(IEnumerable),
                            typeof(ActionListDialog),
                            new UIPropertyMetadata(null));
        public static readonly DependencyProperty EventsProperty = EventsPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <value>The events.</value>
        public IEnumerable Events
        {
            get
            {
                return (IEnumerable)GetValue(EventsProperty);
            }
            private set
            {
                SetValue(EventsPropertyKey, value);
            }
        }

        #endregion Events

        #region SelectedEvent

        /// <summary>
        /// Changing the selected event reloads ActionsListBox through SelectedEventPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedEventProperty =
                DependencyProperty.Register(
                "SelectedEvent",
                typeof(PresentationEvent),
                typeof(ActionListDialog),
                new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedEventPropertyChanged)));

        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        /// <value>The event.</value>
        public PresentationEvent SelectedEvent
        {
            get
            {
                return (PresentationEvent)GetValue(SelectedEventProperty);
            }
            set
            {
                SetValue(SelectedEventProperty, value);
            }
        }

        #endregion SelectedEvent

        #region EventManagers

        public static readonly DependencyProperty EventManagersProperty =
            DependencyProperty.Register(
            "EventManagers",
            typeof(IEnumerable<EventManager>),
            typeof(ActionListDialog),
            new UIPropertyMetadata(null));

        public IEnumerable<EventManager> EventManagers
        {
            get
            {
                return (IEnumerable<EventManager>)GetValue(EventManagersProperty);
            }
            set
            {
                SetValue(EventManagersProperty, value);
            }
        }

        #endregion EventManagers

        #region EventSorter

        /// <summary>
        /// Gets or sets the event sorter.
        /// </summary>
        /// <value>The event sorter.</value>
        public IComparer EventSorter { get; set; }

        #endregion EventSorter

        #region Manager

        /// <summary>
        /// Gets or sets the manager.
        /// </summary>
        /// <value>The manager.</value>
        public IActionManager Manager { get; set; }

        #endregion Manager

        #region EventTemplate

        public static readonly DependencyProperty EventTemplateProperty =
                DependencyProperty.Register("EventTemplate", typeof(DataTemplate), typeof(ActionListDialog), new UIPropertyMetadata(null));

        public DataTemplate EventTemplate
        {
            get { return (DataTemplate)GetValue(EventTemplateProperty); }
            set { SetValue(EventTemplateProperty, value); }
        }

        #endregion EventTemplate

        #region Ctor

        /// <summary>
        /// Wires each routed command to its Executed and CanExecute handlers on the window, so
        /// commands raised inside it, including the standard Delete, Copy and Paste shortcuts,
        /// resolve here. Close is bound with an Executed handler only, which WPF treats as always
        /// executable.
        /// </summary>
        public ActionListDialog()
        {
            // InitializeComponent must run first so that ActionsListBox and the other named XAML
            // elements exist before any handler can touch them.
            InitializeComponent();
    
            this.CommandBindings.Add(new CommandBinding(
              ActionCommands.AddAction, ExecuteAddAction, CanExecuteAddAction));

            this.CommandBindings.Add(new CommandBinding(
              System.Windows.Input.ApplicationCommands.Delete, ExecuteRemoveAction, CanExecuteRemoveAction));

            this.CommandBindings.Add(new CommandBinding(
              ActionCommands.EditAction, ExecuteEditAction, CanExecuteEditAction));

            this.CommandBindings.Add(new CommandBinding(
              ActionCommands.MoveUp, ExecuteMoveActionUp, CanExecuteMoveActionUp));

            this.CommandBindings.Add(new CommandBinding(
              ActionCommands.MoveDown, ExecuteMoveActionDown, CanExecuteMoveActionDown));

            this.CommandBindings.Add(new CommandBinding(
              System.Windows.Input.ApplicationCommands.Copy, ExecuteCopy, CanExecuteCopy));

            this.CommandBindings.Add(new CommandBinding(
              System.Windows.Input.ApplicationCommands.Paste, ExecutePaste, CanExecutePaste));

            this.CommandBindings.Add(new CommandBinding(
              System.Windows.Input.ApplicationCommands.Close, ExecuteClose));
        }

        /// <summary>
        /// Static callback for SelectedEvent changes. With both an event and SelectedEventManager
        /// present, it copies that manager's actions for the event into a new List, so the list box
        /// holds a snapshot rather than the live ActionCollection. If either is missing, it clears
        /// the list.
        /// </summary>
        private static void SelectedEventPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActionListDialog self = d as ActionListDialog;
            PresentationEvent newSelectedEvent = e.NewValue as PresentationEvent;
            EventManager selectedEventManager = self.SelectedEventManager;

            if (newSelectedEvent != null && selectedEventManager != null)
            {
                self.ActionsListBox.ItemsSource =
                    selectedEventManager.GetActions(newSelectedEvent).ToList<Action>();
            }
            else
            {
                self.ActionsListBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// Static callback for SelectedEventManager changes. A non-null manager gets a fresh
        /// ListCollectionView over the events allowed for its Owner's runtime type, and the action
        /// list is reloaded for the current SelectedEvent. A null manager clears both Events and
        /// the list.
        /// </summary>
        private static void SelectedEventManagerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActionListDialog self = d as ActionListDialog;
            EventManager newEventManager = e.NewValue as EventManager;

            if (newEventManager != null)
            {
                // create new collection for allowable events
                ListCollectionView view = new ListCollectionView(
                    EventManager.GetPresentationEventsForOwner(newEventManager.Owner.GetType()));
                // EventSorter is read only at this point, so changing it later does not re-sort an
                // existing view until the manager changes again; a null sorter keeps the source
                // order.
                view.CustomSort = self.EventSorter;
                self.Events = view;

                // SelectedEvent survives a manager switch, so the same event is looked up on the
                // new manager.
                if (self.SelectedEvent != null)
                {
                    self.ActionsListBox.ItemsSource =
                        newEventManager.GetActions(self.SelectedEvent).ToList<Action>();
                }
                else
                {
                    self.ActionsListBox.ItemsSource = null;
                }
            }
            // we must be switching containers so clear the dialog and reset accordingly
            else
            {
                // Only the event list and the actions are cleared; SelectedEvent keeps its value.
                self.Events = null;
                self.ActionsListBox.ItemsSource = null;
            }
        }

        #endregion Ctor

        #region Command Execution

        /// <summary>
        /// Adding needs both a manager and an event because ExecuteAddAction passes both to
        /// Manager.
        /// </summary>
        private void CanExecuteAddAction(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedEventManager != null && SelectedEvent != null);
        }

        /// <summary>
        /// Asks Manager.Dialogs for a new action for the current event. On confirmation it inserts
        /// the action after the selected row, or at the end when nothing is selected, then reloads
        /// the list and selects the inserted row.
        /// </summary>
        private void ExecuteAddAction(object sender, ExecutedRoutedEventArgs e)
        {
            Action newAction;

            // A false return, such as a cancelled dialog, leaves the list unchanged.
            if (Manager.Dialogs.SelectNewAction(this.SelectedEvent, out newAction))
            {
                // With five rows and row 2 selected the index is 3; with no selection
                // SelectedIndex is -1, so the index is Items.Count, 5, and the action is appended.
                int index = ActionsListBox.SelectedIndex >= 0 ?
                            ActionsListBox.SelectedIndex + 1 : ActionsListBox.Items.Count;

                this.Manager.InsertAction(this.SelectedEventManager, this.SelectedEvent, newAction, index);                
                // The list is rebuilt from the manager rather than edited in place, because
                // ItemsSource holds a copied List that InsertAction does not touch.
                this.ActionsListBox.ItemsSource =
                    this.SelectedEventManager.GetActions(this.SelectedEvent).ToList<Action>();
                // ensure we have selected the new action as it will have moved
                this.ActionsListBox.SelectedIndex = index;
            }
        }

        private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Delete depends only on there being a selection, not on the current manager or event.
        /// </summary>
        private void CanExecuteRemoveAction(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ActionsListBox.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Removes every selected action from the current event's ActionCollection in one
        /// BeginUpdate/EndUpdate batch, then reloads and reselects near the old position.
        /// </summary>
        private void ExecuteRemoveAction(object sender, ExecutedRoutedEventArgs e)
        {
            // SelectedIndex, the first selected row, is captured before removal so the selection
            // can return to about the same place.
            int index = ActionsListBox.SelectedIndex;
            EventManager mgr = this.SelectedEventManager;
            ActionCollection allActions = mgr.GetActions(this.SelectedEvent);

            this.Manager.BeginUpdate();
            foreach (Action selectedAction in ActionsListBox.SelectedItems)
            {
                for (int i = 0; i < allActions.Count; i++)
                {
                    Action action = allActions[i];
                    // Every entry equal to a selected action is removed, not just the first match.
                    if (action.Equals(selectedAction))
                    {
                        this.Manager.RemoveAction(mgr, this.SelectedEvent, action);
                        // The index steps back after a removal so that, when RemoveAction shrinks
                        // allActions, the element moved into slot i is tested next.
                        i--;
                    }
                }
            }
            this.Manager.EndUpdate();

            this.ActionsListBox.ItemsSource =
                this.SelectedEventManager.GetActions(this.SelectedEvent).ToList<Action>();

            // Selection is restored only when rows remain, and Math.Min clamps it. For example,
            // removing rows 3 and 4 of five gives min(3, 2) = 2.
            if (ActionsListBox.Items.Count > 0)
            {
                ActionsListBox.SelectedIndex = Math.Min(index, ActionsListBox.Items.Count - 1);
            }
        }

        private void CanExecuteEditAction(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit needs a single selected item, which ExecuteEditAction passes to the dialog as
            // the original.
            e.CanExecute = ActionsListBox.SelectedItem != null;
        }

        /// <summary>
        /// Opens Manager.Dialogs to edit the selected action. On confirmation it swaps the original
        /// for the returned action through Manager, reloads the list and selects the new action.
        /// </summary>
        private void ExecuteEditAction(object sender, ExecutedRoutedEventArgs e)
        {
            Action origAction = ActionsListBox.SelectedItem as Action;
            Action newAction;

            if (this.Manager.Dialogs.EditAction(this.SelectedEvent, origAction, out newAction))
            {
                EventManager mgr = this.SelectedEventManager;
                this.Manager.ReplaceAction(mgr, this.SelectedEvent, origAction, newAction);
                this.ActionsListBox.ItemsSource = mgr.GetActions(this.SelectedEvent).ToList<Action>();
                // Selecting by item relies on newAction being found in the freshly built list by
                // equality.
                this.ActionsListBox.SelectedItem = newAction;                               
            }
        }

        private void CanExecuteMoveActionUp(object sender, CanExecuteRoutedEventArgs e)
        {
            // Up is disabled when SelectedIndex, the first selected row, is 0, since nothing can
            // move above it.
            e.CanExecute = (this.SelectedEventManager != null && ActionsListBox.SelectedIndex > 0);
        }

        /// <summary>
        /// Moves each selected action one slot up by removing it and reinserting it at i - 1, all
        /// inside one update batch.
        /// </summary>
        private void ExecuteMoveActionUp(object sender, ExecutedRoutedEventArgs e)
        {
            EventManager mgr = this.SelectedEventManager;
            ActionCollection allActions = mgr.GetActions(this.SelectedEvent);
            // Selected actions are gathered in collection order, top first, so an upper item moves
            // before the one below it. For example, with rows 2 and 3 selected, row 2 moves to 1
            // and then row 3 moves to 2, and the pair stays together.
            List<Action> selectedActions = allActions.Where(a => ActionsListBox.SelectedItems.Contains(a)).ToList();

            this.Manager.BeginUpdate();
            foreach (Action selectedAction in selectedActions)
            {
                // The loop starts at 1 because an action at index 0 cannot move up, and break
                // stops after the first match so each action moves at most one slot.
                for (int i = 1; i < allActions.Count; i++)
                {
                    Action action = allActions[i];

                    if (action.Equals(selectedAction))
                    {
                        this.Manager.RemoveAction(mgr, this.SelectedEvent, action);
                        this.Manager.InsertAction(mgr, this.SelectedEvent, action, i - 1);
                        break;
                    }
                }
            }
            this.Manager.EndUpdate();

            this.ActionsListBox.ItemsSource =
                this.SelectedEventManager.GetActions(this.SelectedEvent).ToList<Action>();

            // The selection is rebuilt after the reload because assigning a new ItemsSource drops
            // the old selection.
            foreach (Action selectedAction in selectedActions)
            {
                this.ActionsListBox.SelectedItems.Add(selectedAction);
            }
        }

        /// <summary>
        /// Mirrors the move up: selected actions are taken bottom first and the search runs from
        /// the end, so the lowest item moves first. For example, with rows 2 and 3 of five
        /// selected, row 3 goes to 4 and then row 2 goes to 3.
        /// </summary>
        private void ExecuteMoveActionDown(object sender, ExecutedRoutedEventArgs e)
        {
            EventManager mgr = this.SelectedEventManager;
            ActionCollection allActions = mgr.GetActions(this.SelectedEvent);
            List<Action> selectedActions = allActions.Where(a => ActionsListBox.SelectedItems.Contains(a)).Reverse().ToList();

            this.Manager.BeginUpdate();
            foreach (Action selectedAction in selectedActions)
            {
                for (int i = allActions.Count - 1; i >= 0; i--)
                {
                    Action action = allActions[i];

                    if (action.Equals(selectedAction))
                    {
                        this.Manager.RemoveAction(mgr, this.SelectedEvent, action);
                        // Reinserting at i + 1 after removing at i places the action one slot
                        // lower. CanExecuteMoveActionDown disables the command whenever the last
                        // row is among the selection.
                        this.Manager.InsertAction(mgr, this.SelectedEvent, action, i + 1);
                        break;
                    }
                }
            }
            this.Manager.EndUpdate();

            ActionsListBox.ItemsSource =
                this.SelectedEventManager.GetActions(this.SelectedEvent).ToList<Action>();

            foreach (Action selectedAction in selectedActions)
            {
               ActionsListBox.SelectedItems.Add(selectedAction);
            }
        }

        private void CanExecuteMoveActionDown(object sender, CanExecuteRoutedEventArgs e)
        {
            // Down is enabled only when the lowest selected action, found as the largest IndexOf
            // among SelectedItems, is above the last row. For example, with five actions and rows
            // 1 and 3 selected the maximum is 3, which is below 4, so the command is enabled.
            if ((this.SelectedEventManager != null) && (ActionsListBox.SelectedIndex != -1))
            {
                ActionCollection allActions = this.SelectedEventManager.GetActions(this.SelectedEvent);
                int firstSelectedIndex = ActionsListBox.SelectedItems.Cast<Action>().Max(a => allActions.IndexOf(a));
                e.CanExecute = firstSelectedIndex < allActions.Count - 1;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Copies the selected actions into a new ActionCollection and places its serialized XML on
        /// the clipboard.
        /// </summary>
        private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            EventManager mgr = this.SelectedEventManager;
            ActionCollection allActions = mgr.GetActions(this.SelectedEvent);
            // Filtering allActions, rather than reading SelectedItems directly, keeps the copied
            // order equal to the list order rather than the click order.
            IEnumerable<Action> selectedActions = allActions.Where(a => ActionsListBox.SelectedItems.Contains(a));
            ActionCollection actions = new ActionCollection();

            foreach (Action action in selectedActions)
            {
                actions.Add(action);
            }

            this.CopyToClipboard(actions);
        }

        private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedEventManager != null && ActionsListBox.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Deserializes actions from the clipboard text and adds each to the current event through
        /// Manager.AddAction in one update batch, then reloads the list and selects the pasted
        /// actions.
        /// </summary>
        private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            EventManager mgr = this.SelectedEventManager;
            ActionCollection allActions = mgr.GetActions(this.SelectedEvent);
            ActionCollection actions = this.PasteFromClipboard();

            // A null result means the clipboard text could not be read or turned into an
            // ActionCollection, and nothing changes.
            if (actions != null)
            {

                this.Manager.BeginUpdate();
                foreach (Action action in actions)
                {
                    this.Manager.AddAction(this.SelectedEventManager, this.SelectedEvent, action);
                }
                this.Manager.EndUpdate();

                this.ActionsListBox.ItemsSource =
                    this.SelectedEventManager.GetActions(this.SelectedEvent).ToList<Action>();

                // The existing selection is cleared first so that only the pasted actions end up
                // selected, matched in the reloaded list by equality.
                this.ActionsListBox.SelectedItems.Clear();
                foreach (Action action in actions)
                {
                    this.ActionsListBox.SelectedItems.Add(action);
                }
            }
        }

        /// <summary>
        /// Paste is enabled when a manager is set and the clipboard text passes IsValidXml.
        /// Clipboard access can throw, for example while another process holds the clipboard, so
        /// any exception disables the command.
        /// </summary>
        private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool valid = false;

                if (this.SelectedEventManager != null && Clipboard.ContainsText())
                {
                    string text = Clipboard.GetText();
                    valid = this.IsValidXml(text);                        
                }

                e.CanExecute = valid;
            }
            catch (Exception)
            {
                e.CanExecute = false;
            }
        }        

        #endregion Command Execution
                
        #region Clip Board Handling

        /// <summary>
        /// Checks if xml in clipboard contains any valid action string name
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        private bool IsValidXml(string xml)
        {
            try
            {
                bool valid = false;
                // Parse throws on malformed text, and the catch turns that into false.
                XDocument document = XDocument.Parse(xml);

                // Only the root name and the presence of a direct ActionCollection child are
                // checked; the actions themselves are left for ActionSerializer to read at paste
                // time.
                if ((document.Root.Name.LocalName.Equals("Data")) &&
                    ((document.Root.Elements("ActionCollection").FirstOrDefault() != null) ))
                {
                   valid = true;
                }
                return valid;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Pastes action from the clip board if possible.
        /// </summary>
        /// <returns>The paste actions.</returns>
        public ActionCollection PasteFromClipboard()
        {
            // Any exception from the clipboard or the serializer yields null, as does a
            // deserialized object that is not an ActionCollection.
            try
            {
                string xml = Clipboard.GetText();

                if (xml != null)
                {
                    // Manager.DataProvider is passed to the serializer, so Manager must be set
                    // before pasting.
                    return ActionSerializer.Deserialize(xml, Manager.DataProvider) as ActionCollection;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the specified actions to the clip board.
        /// </summary>
        /// <param name="actions">The actions.</param>
        private void CopyToClipboard(ActionCollection actions)
        {
            // clipboard requires us to store a string so lets serialize these actions
            string xml = ActionSerializer.Serialize(actions);

            try
            {
                // The second argument asks the clipboard to keep the data after the application
                // exits. An ExternalException, raised when the clipboard cannot be opened, is
                // swallowed, so the copy then has no effect.
                Clipboard.SetDataObject(xml, true);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
            }
        }

        #endregion Clip Board Handling

        #region Event Handlers

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on a row (ClickCount above 1) raises EditAction with this window as
            // target, so it reaches ExecuteEditAction through the window's binding.
            if (e.ClickCount > 1)
            {
                ActionCommands.EditAction.Execute(null, this);
            }
        }
        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the shared modal-dialog window style once the window has loaded.
            Daltemex.Common.WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        #endregion Event Handlers
    }
}
