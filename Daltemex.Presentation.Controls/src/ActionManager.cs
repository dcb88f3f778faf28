/*
 * Declares the kinds of action and the wizard page identifiers, then two contracts for handling a
 * presentation event's actions. IActionDialogManager lets the user pick a new action or edit an
 * existing one. IActionManager exposes that dialog contract and a data source provider. It also
 * declares methods to add, insert, remove and replace an action on a given event, plus a
 * BeginUpdate and EndUpdate pair.
 */
using System;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls
{
    public enum ActionType
    {
        UpdateData,
        UpdateZoneProperty,
        CopyData,
        NumericManipulation,
        StringManipulation,
        Delay,
        LookupRange,
        InvokeScriptAction
    }

    public enum ActionWizardPages
    {
        SelectEvent,
        /// <summary>
        /// EditEventProperties and Action share one underlying value, so Enum.ToString on that
        /// value may return either name.
        /// </summary>
        EditEventProperties,
        // The name 065's dialog manager gives the action's own page, where an edit starts.
        Action = EditEventProperties
    }

    public interface IActionDialogManager
    {
        /// <summary>
        /// The bool result says whether the dialog produced a new action in the out parameter.
        /// </summary>
        bool SelectNewAction(PresentationEvent presentationEvent, out Action newAction);

        bool EditAction(PresentationEvent eventManager, Action currentAction, out Action newAction);
    }

    public interface IActionManager
    {
        IActionDialogManager Dialogs { get; }

        IDataSourceProvider DataProvider { get; }

        void BeginUpdate();

        void EndUpdate();

        void AddAction(EventManager eventManager, PresentationEvent presentationEvent, Action newAction);

        /// <summary>
        /// The index gives the position in the event's action list where currentAction goes.
        /// </summary>
        void InsertAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction, int index);

        void RemoveAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction);

        void ReplaceAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction, Action newAction);
    }
}
