/*
 * Groups enums for media kinds, playback types and the individual settings of play items and
 * playlists inside one static class, so they are referenced as ResourceEnums.MediaType and so on.
 */
namespace Daltemex.Playlists.Builder
{
    
    public static class ResourceEnums
    {
        public enum MediaType
        {
            Media,
            PDF
        }

        /// <summary>
        /// None is declared last, so its value is 2, and a default PlaybackType is PlayDuration
        /// (0).
        /// </summary>
        public enum PlaybackType
        {
            PlayDuration,
            PlayToEnd,
            None
        }

    
    
        /// <summary>
        /// Several names here, such as DataServerLocation, PlayDuration and AudioVolume, also
        /// appear in PlaylistSettings, but each enum numbers from zero on its own: PlayDuration is
        /// 2 here and 17 there, so the two cannot be converted by value.
        /// </summary>
        public enum PlayItemSettings
        {
            PlayType,
            DataServerLocation,
            PlayDuration,
            ZeroDuration,
            DataTrigger,
            RuleApplied,
            ItemsRule,
            AudioVolume,
            AudioBalance,
            AudioMute,
            MediaRenderer,
            FutureVariables,
            PDFDisplayPages,
            PDFPageInterval,
            Transitions,
            Effects,
            PlaybackWeight,
            MediaPlayerType
        }

        public enum PlaylistSettings
        {
            Name,
            PlayListType,
            LogContent,
            PlaylistSyncing,
            EvaluteUpcoming,
            EnablePlaylistRulesForImport,
            GalleryDataFolder,
            GalleryPlaybackMode,
            GalleryTransitionIn,
            GalleryEffects,
            PlaybackMode,
            PlaybackCycle,
            PlaybackItemCount,
            ChildDuration,
            ChildRules,
            OverrideLinkedProperties,
            DataServerLocation,
            PlayDuration,
            ZeroDuration,
            DataTrigger,
            ApplyRuleMode,
            Rule,
            DataDrivenDataSource,
            InterruptionMode,
            InactivityTimeout,
            MinimumPlayDuration,
            AudioVolume,
            AudioBalance,
            AudioMute,
            MediaRenderer,
            FutureVariables,
            GalleryPDFPageInterval,
            PlaybackDurationOverride,
            PlaybackWeightIsEnabled,
            MediaPlayerType
        }
    }
}
