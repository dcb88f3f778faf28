/*
 * Exposes a fixed set of WPF routed commands for the playlist builder, each keyed by a
 * PlaylistCommandId value. Every public property forwards to GetCommand, which creates the command
 * the first time its id is asked for and caches it in a static array indexed by the enum's integer
 * value. Later reads of the same property therefore return the same instance, which lets command
 * bindings, input gestures and command sources that refer to the property match one another.
 */
using System;
using System.Windows.Input;

namespace Daltemex.Playlists.Builder {
    public static class PlaylistCommands {
        
        #region Action Button

        /// <summary>
        /// Each property reads through GetCommand on every access, so the getter allocates only on
        /// first use and returns the cached instance afterwards.
        /// </summary>
        public static RoutedCommand ActionButtonChildEnd {
            get { return GetCommand(PlaylistCommandId.ActionButtonChildEnd); }
        }

        public static RoutedCommand ActionButtonChildStart {
            get { return GetCommand(PlaylistCommandId.ActionButtonChildStart); }
        }

        public static RoutedCommand ActionButtonEnd {
            get { return GetCommand(PlaylistCommandId.ActionButtonEnd); }
        }

        public static RoutedCommand ActionButtonInactivity {
            get { return GetCommand(PlaylistCommandId.ActionButtonInactivity); }
        }

        public static RoutedCommand ActionButtonOutOfRange {
            get { return GetCommand(PlaylistCommandId.ActionButtonOutOfRange); }
        }

        public static RoutedCommand ActionButtonStart {
            get { return GetCommand(PlaylistCommandId.ActionButtonStart); }
        }

        #endregion

        public static RoutedCommand AddAction {
            get { return GetCommand(PlaylistCommandId.AddAction); }
        }

        public static RoutedCommand AddContent {
            get { return GetCommand(PlaylistCommandId.AddContent); }
        }

        public static RoutedCommand AddGallery {
            get { return GetCommand(PlaylistCommandId.AddGallery); }
        }

        public static RoutedCommand AddPdf {
            get { return GetCommand(PlaylistCommandId.AddPdf); }
        }

        public static RoutedCommand AddLayout {
            get { return GetCommand(PlaylistCommandId.AddLayout); }
        }

        public static RoutedCommand AddOutOfRangePlaylist {
            get { return GetCommand(PlaylistCommandId.AddOutOfRangePlaylist); }
        }

        public static RoutedCommand AddPlaylist {
            get { return GetCommand(PlaylistCommandId.AddPlaylist); }
        }

        public static RoutedCommand CollapseAll {
            get { return GetCommand(PlaylistCommandId.CollapseAll); }
        }

        /// <summary>
        /// This property is typed as RoutedUICommand, while the others are typed as RoutedCommand.
        /// Because RoutedUICommand derives from RoutedCommand, all properties share one cache, and
        /// this one additionally exposes the Text property to callers without a cast.
        /// </summary>
        public static RoutedUICommand EditAction {
            get { return GetCommand(PlaylistCommandId.EditAction); }
        }

        public static RoutedCommand EditChildRule {
            get { return GetCommand(PlaylistCommandId.EditChildRule); }
        }

        public static RoutedCommand EditItemRule {
            get { return GetCommand(PlaylistCommandId.EditItemRule); }
        }

        public static RoutedCommand ExpandAll {
            get { return GetCommand(PlaylistCommandId.ExpandAll); }
        }

        public static RoutedCommand ImportPlaylist {
            get { return GetCommand(PlaylistCommandId.ImportPlaylist); }
        }

        public static RoutedCommand ModeDataDriven {
            get { return GetCommand(PlaylistCommandId.ModeDataDriven); }
        }

        public static RoutedCommand ModeTimeBased {
            get { return GetCommand(PlaylistCommandId.ModeTimeBased); }
        }

        public static RoutedCommand MoveDown {
            get { return GetCommand(PlaylistCommandId.MoveDown); }
        }

        public static RoutedCommand MoveUp {
            get { return GetCommand(PlaylistCommandId.MoveUp); }
        }

        public static RoutedCommand OpenLinkedPlaylist {
            get { return GetCommand(PlaylistCommandId.OpenLinkedPlaylist); }
        }

        public static RoutedCommand Play {
            get { return GetCommand(PlaylistCommandId.Play); }
        }

        public static RoutedCommand Preview {
            get { return GetCommand(PlaylistCommandId.Preview); }
        }

        public static RoutedCommand PlayFirst {
            get { return GetCommand(PlaylistCommandId.PlayFirst); }
        }

        public static RoutedCommand PlayNext {
            get { return GetCommand(PlaylistCommandId.PlayNext); }
        }

        public static RoutedCommand PlayPause {
            get { return GetCommand(PlaylistCommandId.PlayPause); }
        }

        public static RoutedCommand PlayPrevious {
            get { return GetCommand(PlaylistCommandId.PlayPrevious); }
        }

        public static RoutedCommand Properties {
            get { return GetCommand(PlaylistCommandId.Properties); }
        }

        public static RoutedCommand Stop {
            get { return GetCommand(PlaylistCommandId.Stop); }
        }

        public static RoutedCommand ViewAction {
            get { return GetCommand(PlaylistCommandId.ViewAction); }
        }

        #region Select Media Item

        /// <summary>
        /// The selection and designer commands here follow the same pattern: one cached command per
        /// id, created on first access.
        /// </summary>
        public static RoutedCommand SelectMediaItem {
            get { return GetCommand(PlaylistCommandId.SelectMediaItem); }
        }

        public static RoutedCommand SelectLayoutItem {
            get { return GetCommand(PlaylistCommandId.SelectLayoutItem); }
        }

        public static RoutedCommand SelectGalleryFolder {
            get { return GetCommand(PlaylistCommandId.SelectGalleryFolder); }
        }

        public static RoutedCommand SelectDataSource {
            get { return GetCommand(PlaylistCommandId.SelectDataSource); }
        }

        public static RoutedCommand OpenInLayoutDesigner {
            get { return GetCommand(PlaylistCommandId.OpenInLayoutDesigner); }
        }

        public static RoutedCommand SelectDataPipeVariables {
            get { return GetCommand(PlaylistCommandId.SelectDataPipeVariables); }
        }
        #endregion

        #region Select Transition

        /// <summary>
        /// Like the other properties, this one is backed by a single shared instance keyed by its
        /// enum id.
        /// </summary>
        public static RoutedCommand SelectTransitions
        {
            get { return GetCommand(PlaylistCommandId.SelectTransitions); }
        }

        #endregion

        #region Select Effect

        public static RoutedCommand SelectEffects
        {
            get { return GetCommand(PlaylistCommandId.SelectEffects); }
        }

        #endregion


        
        #region Private Members

        /// <summary>
        /// The array has one slot per public field of the enum type. For an enum, GetFields also
        /// returns the public instance field that holds the underlying value, so the array has one
        /// slot more than the named members. A lookup works only while each id's integer value
        /// stays below that length, which holds for enums numbered from zero without gaps.
        /// </summary>
        static RoutedUICommand[] _InternalCommands = new RoutedUICommand[typeof(PlaylistCommandId).GetFields().Length];
        static RoutedUICommand GetCommand(PlaylistCommandId commandId) {
            // The enum's integer value is the cache slot. For example, an id whose value is 3
            // reads slot 3, and any value outside the array's range throws when the slot is
            // accessed.
            var i = (int)commandId;
            var command = _InternalCommands[i];
            // A null slot means this id has not been requested yet. The command is created here
            // and stored, so the next request with the same id, for example slot 3 again, skips
            // creation.
            if (command == null) {
                // The enum member's name is used both as the command name and as its display text,
                // and PlaylistCommands is registered as the owner type.
                command = new RoutedUICommand(commandId.ToString(), commandId.ToString(), typeof(PlaylistCommands));
                _InternalCommands[i] = command;
            }
            // Whether the command was just created or already stored, the caller gets the instance
            // now held in the array slot.
            return command;
        }
        #endregion
    }
}
