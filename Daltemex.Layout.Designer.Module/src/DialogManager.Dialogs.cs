using System.Collections.Generic;
using Daltemex.Controls.Dialogs;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Effects;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources.Web.Automation;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// The dialogs of the designer's action, effect, web automation and script variable settings (the members of
    /// ILayoutDialogManager, IActionDialogManager and IEffectDialogManager the other pieces call), each shown over the
    /// window on top of the window stack.
    /// </summary>
    internal sealed partial class DialogManager
    {
        /// <summary>The action wizard for a new action of the event; false when it is cancelled.</summary>
        public bool SelectNewAction(PresentationEvent eventType, out Action newAction)
        {
            var wizard = new AddActionWizard(CurrentConnection);
            wizard.RootZone = GetRootZone();
            wizard.Dialogs = this;
            newAction = null;
            if (wizard.ShowWizard(WindowStack.Peek()) != true)
                return false;
            newAction = wizard.Action;
            return newAction != null;
        }

        /// <summary>The action wizard over a copy of the action (the action itself is left as it is when it is cancelled).</summary>
        public bool EditAction(PresentationEvent eventType, Action currentAction, out Action newAction)
        {
            var wizard = new AddActionWizard(CurrentConnection);
            wizard.Action = currentAction == null ? null : (Action)currentAction.Clone();
            wizard.RootZone = GetRootZone();
            wizard.Dialogs = this;
            wizard.CurrentPage = ActionWizardPages.EditEventProperties;
            newAction = null;
            if (wizard.ShowWizard(WindowStack.Peek()) != true)
                return false;
            newAction = wizard.Action;
            return newAction != null;
        }

        /// <summary>The actions of the zones' events, the given event selected.</summary>
        private void ShowActionsDialog(IEnumerable<BaseZone> zones, PresentationEvent currentEvent)
        {
            var dialog = new ActionListDialog();
            dialog.Manager = ActionManager ?? _Manager;
            dialog.EventManagers = (zones ?? Enumerable.Empty<BaseZone>()).Select(z => z.Events).ToList();
            dialog.SelectedEvent = currentEvent;

            // Events are shown by their display names.
            var template = new DataTemplate(typeof(PresentationEvent));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding { Converter = new PresentationEventConverter() });
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            template.VisualTree = text;
            dialog.EventTemplate = template;

            ShowDialog(dialog);
        }

        public bool SelectNewEffect(out Effect newEffect)
        {
            var dialog = new SelectEffectDialog(WindowStack.Peek());
            ShowDialog(dialog);
            newEffect = dialog.DialogResult ? dialog.SelectedEffect : null;
            return newEffect != null;
        }

        public bool EditEffect(Effect currentEffect, out Effect newEffect)
        {
            var dialog = new SelectEffectDialog(WindowStack.Peek()) { ExistingEffect = currentEffect };
            ShowDialog(dialog);
            newEffect = dialog.DialogResult ? dialog.SelectedEffect : null;
            return newEffect != null;
        }

        /// <summary>The effects of the targets' property (a zone's effects); changes apply to every target.</summary>
        public void ShowEffectsDialog(IEnumerable<DependencyObject> target, DependencyProperty property)
        {
            var targets = (target ?? Enumerable.Empty<DependencyObject>()).ToList();
            ZoneEffect current;
            EffectListModel.TryGetEffectList(targets.Select(t => t.GetValue(property) as ZoneEffect), out current);
            var model = new EffectListModel(current, WindowStack);
            model.Items = targets;
            model.ZoneEffectProperty = property;
            model.Manager = _Manager;
            var dialog = new EffectListDialog();
            dialog.Model = model;
            ShowDialog(dialog);
        }

        /// <summary>The web automation tasks editor over a copy of the tasks; false when it is cancelled.</summary>
        public bool SelectWebAutomationTasks(string title, WebAutomationTaskCollection currentTasks, out WebAutomationTaskCollection newTasks)
        {
            var dialog = new WebAutomationTasksTableDialog { Dialogs = this };
            if (!string.IsNullOrEmpty(title))
                dialog.Title = title;
            if (currentTasks != null)
                foreach (var task in currentTasks)
                    dialog.WebAutomationTasks.Add(new WebAutomationTask { Name = task.Name, Action = task.Action, Method = task.Method, Value = task.Value, DelayMilliseconds = task.DelayMilliseconds });
            newTasks = null;
            if (ShowDialog(dialog) != true)
                return false;
            newTasks = new WebAutomationTaskCollection();
            foreach (var task in dialog.WebAutomationTasks)
                newTasks.Add(task);
            return true;
        }

        /// <summary>The script's data-pipe variables editor over a copy of the table; false when it is cancelled.</summary>
        public bool SelectJsDataPipeAccessVariablesTable(string title, DataPipeAccessVariableTable currentTable, out DataPipeAccessVariableTable newTable)
        {
            var dialog = new JsDataPipeAccessVariableTableDialog { Dialogs = this, Server = LocalBackboneServer };
            if (!string.IsNullOrEmpty(title))
                dialog.Title = title;
            if (currentTable != null)
                foreach (var variable in currentTable)
                    dialog.DataPipeAccessVariables.Add(new Daltemex.Data.DataPipeAccessVariable { Name = variable.Name, Access = variable.Access, Value = variable.Value });
            newTable = null;
            if (ShowDialog(dialog) != true)
                return false;
            newTable = new DataPipeAccessVariableTable(dialog.DataPipeAccessVariables);
            return true;
        }

        /// <summary>
        /// A file picked on the data server or this machine: the picker starts at the current location, else at the data
        /// server's folder while connected, else at the local folder; filters are "description|patterns".
        /// </summary>
        public bool SelectFile(string dialogId, string localFolder, string dataServerFolder, string currentLocation, IEnumerable<string> filters, out string selectedLocation)
        {
            return SelectFile(dialogId, true, localFolder, dataServerFolder, currentLocation, filters, out selectedLocation);
        }

        /// <summary>A file picked on the data server only.</summary>
        public bool SelectDataServerFile(string dialogId, string dataServerFolder, string currentLocation, IEnumerable<string> filters, out string selectedLocation)
        {
            return SelectFile(dialogId, false, null, dataServerFolder, currentLocation, filters, out selectedLocation);
        }

        bool SelectFile(string dialogId, bool showLocalFileSystem, string localFolder, string dataServerFolder, string currentLocation, IEnumerable<string> filters, out string selectedLocation)
        {
            selectedLocation = null;
            var dialog = new FileOpenSaveDialog(dialogId, null, null, showLocalFileSystem, true, LocalBackboneServer, FileOpenSaveDialog.FileViews.Details);
            dialog.ModuleReference = ModuleReference;
            foreach (var filter in filters ?? Enumerable.Empty<string>())
                dialog.AddFileFilter(filter);
            string start = currentLocation;
            if (string.IsNullOrEmpty(start))
                start = LocalBackboneServer != null && LocalBackboneServer.IsDataServerConnected ? dataServerFolder : localFolder;
            if (!string.IsNullOrEmpty(start))
                dialog.InitialDirectory = start;
            if (ShowDialog(dialog) != true || string.IsNullOrEmpty(dialog.SelectedItemFullName))
                return false;
            selectedLocation = dialog.SelectedItemFullName;
            return true;
        }
    }
}
