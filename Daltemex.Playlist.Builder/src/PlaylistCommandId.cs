/*
 * Enumerates the commands of the playlist builder: adding items, reordering, rule editing, mode
 * switching, playback transport, action handling, selection pickers and preview.
 */
namespace Daltemex.Playlists.Builder {
    public enum PlaylistCommandId {
        /// <summary>
        /// No member sets an explicit value, so values run from zero in declaration order, and
        /// inserting a member shifts the value of every later one.
        /// </summary>
        AddPlaylist,
        AddOutOfRangePlaylist,
        AddLayout,
        AddContent,
        AddPdf,
        AddGallery,
        MoveUp,
        MoveDown,
        EditItemRule,
        EditChildRule,
        ModeTimeBased,
        ModeDataDriven,
        ExpandAll,
        CollapseAll,
        PlayFirst,
        PlayPrevious,
        Stop,
        Play,
        PlayPause,
        PlayNext,
        ImportPlaylist,
        AddAction,
        EditAction,
        ViewAction,
        ActionButtonStart,
        ActionButtonEnd,
        ActionButtonChildStart,
        ActionButtonChildEnd,
        ActionButtonOutOfRange,
        ActionButtonInactivity,
        Properties,
        OpenLinkedPlaylist,
        SelectMediaItem,
        SelectLayoutItem,
        SelectGalleryFolder,
        SelectDataSource,
        OpenInLayoutDesigner,
        SelectDataPipeVariables,
        SelectTransitions,
        SelectEffects,
        Preview
    }
}
