// Stand-in for the layout engine's playlist kinds (Daltemex.Presentation.Playlists): the names the Playlist Builder
// (065) uses. Several names stand for one kind, as the builder's files name them in different places.
namespace Daltemex.Presentation.Playlists
{
    /// <summary>How a playlist picks what it plays.</summary>
    public enum PlaylistType
    {
        /// <summary>Plays its items in turn, each for its duration (the standard playlist).</summary>
        TimeBased,
        /// <summary>Plays the item whose data trigger matches the value of its data source.</summary>
        DataDriven,
        /// <summary>Plays when the data source's value matches no item of a data-driven playlist.</summary>
        OutOfRange,
        /// <summary>Plays the media of a data-server folder.</summary>
        Gallery,
        /// <summary>Fills the time nothing else is scheduled.</summary>
        DeadAir,
        /// <summary>A layout shown by a data-driven playlist.</summary>
        Layout,
        /// <summary>A rule-based child of a playlist that does not use rules.</summary>
        HybridRuleBased,

        TIMEBASED = TimeBased,
        Time = TimeBased,
        TimeDriven = TimeBased,
        Standard = TimeBased,
        Playlist = TimeBased,
        NonRuleBased = TimeBased,
        DATADRIVEN = DataDriven,
        Data = DataDriven,
        Sequential = DataDriven,
        OUTOFRANGE = OutOfRange,
        LayoutControl = OutOfRange
    }

    /// <summary>What an item of a playlist is.</summary>
    public enum PlaylistItemType
    {
        /// <summary>Media that plays to its end (video, audio).</summary>
        Media,
        /// <summary>Content shown for a duration (an image, a document).</summary>
        Image,
        Layout,
        Playlist,
        Gallery,
        PortableMediaFile,
        PortableImageFile,

        MediaItem = Media,
        SinglePlayGroup = Media,
        MediaItemTimed = Image,
        Content = Image,
        PACK = Layout
    }

    /// <summary>How long an item plays (the order of the builder's play type choices).</summary>
    public enum PlaylistItemDurationType
    {
        Duration,
        PlayToEnd,
        DataTrigger,

        Seconds = Duration,
        Specified = Duration
    }

    /// <summary>Which rules decide whether an item plays (the order of the builder's rule choices).</summary>
    public enum RuleUsageType
    {
        /// <summary>The parent playlist's default rules.</summary>
        InheritFromParent,
        /// <summary>The item's own rules.</summary>
        UserDefined,
        /// <summary>Always plays: no rule filters it.</summary>
        TrueOnly,

        Unspecified = InheritFromParent,
        Custom = UserDefined,
        Require = UserDefined,
        UseAll = UserDefined
    }

    /// <summary>The order a playlist plays its items in.</summary>
    public enum PlaylistModeType
    {
        Sequential,
        Random
    }

    /// <summary>How many items a playlist plays each time it is played.</summary>
    public enum PlaylistItemCycleType
    {
        /// <summary>One after the other, all of them.</summary>
        Sequential,
        /// <summary>A count of items picked at random.</summary>
        Random
    }
}
