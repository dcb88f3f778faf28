/*
 * Declares the dialogs the playlist builder opens to pick data references and to create, edit or
 * list actions, extending the shared dialog and action-dialog contracts. Members returning bool
 * pass the chosen value back through an out parameter.
 */
using System;
using System.Collections.Generic;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation;
using Daltemex.Presentation.Playlists;
using Action = Daltemex.Presentation.Action;

namespace Daltemex.Playlists.Builder {
    public interface IPlaylistDialogManager : IDialogManager, IActionDialogManager {
        
        bool SelectData(IDataReference currentLocation, Predicate<IDataReference> restrictionHandler, out IDataReference pointer, bool allowLookupRange);
        void ShowActionsDialog(IEnumerable<PlayItem> items, PresentationEvent currentEvent);
        bool SelectNewAction(PresentationEvent presentationEvent, out Action newAction);
        bool EditAction(PresentationEvent eventManager, Action currentAction, out Action newAction);

    }
}
