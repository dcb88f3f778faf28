/*
 * Declares the playlist-specific operations for editing the actions attached to play items under a
 * given presentation event, on top of the general action manager contract. Each member declared
 * here returns void, so callers get no result back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation;
using Action = Daltemex.Presentation.Action;

namespace Daltemex.Playlists.Builder {
    /// <summary>
    /// IPlaylistActionManager interface
    /// Defines the methods available for playlist actions management
    /// </summary>
    interface IPlaylistActionManager : Daltemex.Presentation.Controls.IActionManager {
        /// <summary>
        /// This overload takes a sequence, so one action can be attached to several play items in a
        /// single call.
        /// </summary>
        void AddAction(IEnumerable<PlayItem> playItems, PresentationEvent itemEvent, Action newAction);
        void AddAction(PlayItem item, PresentationEvent itemEvent, Action action);
        void RemoveAction(PlayItem item, PresentationEvent itemEvent, Action action);
        void InsertAction(PlayItem item, PresentationEvent itemEvent, Action action, int index);
        void ReplaceAction(PlayItem item, PresentationEvent itemEvent, Action originalAction, Action newAction);
    }
}
