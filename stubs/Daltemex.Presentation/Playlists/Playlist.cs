// Stand-in for the layout engine's playlist (Daltemex.Presentation.Playlists.Playlist): a play item holding items and
// other playlists, with the settings the Playlist Builder (065) edits (kind, default duration and rules, data
// trigger source, playback mode and cycle, interruption, gallery settings, link to another playlist's file), the
// events actions hang on, and its file: ToXmlString writes the playlist as XML (a MoxiePlaylist root holding its
// Playlist element), LoadPlaylistFromXml reads it back, so a saved playlist opens again as it was. A linked
// playlist keeps only its link and settings; its controller reads its items from the linked file.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Data;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Playlists
{
    public partial class Playlist : PlayItem
    {
        public new const string ElementName = "Playlist";
        public const string FileElementName = "MoxiePlaylist";
        public const string RootPlaylistName = "Root Playlist";
        public static readonly PresentationEvent ChildStartEvent = PresentationEvent.Register("ChildStart", typeof(Playlist));
        public static readonly PresentationEvent ChildEndEvent = PresentationEvent.Register("ChildEnd", typeof(Playlist));
        public static readonly PresentationEvent OutOfRangeEvent = PresentationEvent.Register("OutOfRange", typeof(Playlist));
        public static readonly PresentationEvent InactivityEvent = PresentationEvent.Register("Inactivity", typeof(Playlist));

        /// <summary>What a data-driven playlist does when its data source changes while an item plays.</summary>
        public enum InterruptPlayback
        {
            /// <summary>Plays the newly triggered item at once.</summary>
            Immediate,
            /// <summary>Plays the playing item for at least the minimum duration (DefaultDuration) first.</summary>
            PlayLo
        }

        readonly ObservableCollection<PlayItem> _Items = new ObservableCollection<PlayItem>();
        BackboneConnection _DataServer;
        LocalBackboneServer _LocalServer;
        PlaylistController _Controller;
        ObservableCollection<LogicExpression> _DefaultPlaybackRules = new ObservableCollection<LogicExpression>();
        TimeSpan _DefaultDuration = TimeSpan.FromSeconds(10);
        string _DataTriggerSource = string.Empty;
        string _LinkPath = string.Empty;

        public Playlist(Playlist parentPlaylist, LocalBackboneServer localServer)
            : base(parentPlaylist)
        {
            _LocalServer = localServer;
            ItemType = PlaylistItemType.Playlist;
            InactivityTimeout = TimeSpan.FromSeconds(10);
            GalleryPDFPageInterval = TimeSpan.FromSeconds(10);
            PlayCycleItemCount = 1;
        }

        public Playlist(Playlist parentPlaylist, PlaylistType playType, LocalBackboneServer localServer)
            : this(parentPlaylist, localServer)
        {
            PlayType = playType;
        }

        public override bool IsPlaylist
        {
            get { return true; }
        }

        public ObservableCollection<PlayItem> Items
        {
            get { return _Items; }
        }

        public LocalBackboneServer LocalServer
        {
            get { return _LocalServer ?? (ParentPlaylist == null ? null : ParentPlaylist.LocalServer); }
            set { _LocalServer = value; }
        }

        /// <summary>The data server the playlist's items are on (the parent's, unless set).</summary>
        public BackboneConnection DataServer
        {
            get { return _DataServer ?? (ParentPlaylist == null ? null : ParentPlaylist.DataServer); }
            set { _DataServer = value; }
        }

        /// <summary>The controller playing the playlist (the parent's, unless set).</summary>
        public PlaylistController Controller
        {
            get { return _Controller ?? (ParentPlaylist == null ? null : ParentPlaylist.Controller); }
            set { _Controller = value; }
        }

        public TimeSpan DefaultDuration { get { return _DefaultDuration; } set { Set(ref _DefaultDuration, value, "DefaultDuration"); } }

        /// <summary>The rules of the items whose rule mode inherits them.</summary>
        public ObservableCollection<LogicExpression> DefaultPlaybackRules
        {
            get { return _DefaultPlaybackRules; }
            set { Set(ref _DefaultPlaybackRules, value ?? new ObservableCollection<LogicExpression>(), "DefaultPlaybackRules"); }
        }

        /// <summary>The data-server value whose changes pick the item a data-driven playlist plays.</summary>
        public string DataTriggerSource { get { return _DataTriggerSource; } set { Set(ref _DataTriggerSource, value ?? string.Empty, "DataTriggerSource"); } }

        public bool LogChildContent { get; set; }

        public bool Syncing { get; set; }

        public bool PlaybackDurationOverride { get; set; }

        public bool PlaybackWeightIsEnabled { get; set; }

        /// <summary>How many upcoming items the player evaluates ahead.</summary>
        public int LookAheadItemCount { get; set; }

        public PlaylistModeType PlayBackMode { get; set; }

        public PlaylistItemCycleType PlayBackCycle { get; set; }

        public int PlayCycleItemCount { get; set; }

        public InterruptPlayback InterruptMode { get; set; }

        public TimeSpan InactivityTimeout { get; set; }

        public TimeSpan GalleryPDFPageInterval { get; set; }

        /// <summary>Whether the playlist changed since it was last saved (kept for its builder tab).</summary>
        public bool Modified { get; set; }

        /// <summary>For a linked playlist: whether its own settings replace those of the linked file.</summary>
        public bool OverrideLinkProperties { get; set; }

        /// <summary>The file a linked playlist plays (empty for a playlist of its own).</summary>
        public string LinkPath
        {
            get { return _LinkPath; }
            set
            {
                if (Set(ref _LinkPath, value ?? string.Empty, "LinkPath"))
                    OnPropertyChanged("IsLinkedPlaylist");
            }
        }

        public Guid LinkPathGuid { get; set; }

        public bool IsLinkedPlaylist
        {
            get { return !string.IsNullOrEmpty(LinkPath); }
        }

        public bool IsGalleryPlaylist
        {
            get { return PlayType == PlaylistType.Gallery; }
        }

        public override string ModeString
        {
            get
            {
                switch (PlayType)
                {
                    case PlaylistType.DataDriven:
                        return "Data Driven";
                    case PlaylistType.OutOfRange:
                        return "Out Of Range";
                    case PlaylistType.Gallery:
                        return "Gallery";
                    case PlaylistType.DeadAir:
                        return "Dead Air";
                    case PlaylistType.Layout:
                        return "Layout";
                    case PlaylistType.HybridRuleBased:
                        return "Rule Based";
                    default:
                        return "Time Based";
                }
            }
        }

        public override string DurationInfo
        {
            get { return PlayType == PlaylistType.DataDriven ? "Data Trigger" : string.Empty; }
        }

        /// <summary>Whether anything below the playlist can be played (an item, or a gallery's folder).</summary>
        public bool HasPlayableItems
        {
            get
            {
                if (IsGalleryPlaylist)
                    return !string.IsNullOrEmpty(DataServerItemPath);
                return Items.Any(i => !i.IsPlaylist || ((Playlist)i).HasPlayableItems);
            }
        }

        public void Add(PlayItem item)
        {
            item.ParentPlaylist = this;
            Items.Add(item);
        }

        public void InsertAt(int index, PlayItem item)
        {
            item.ParentPlaylist = this;
            Items.Insert(Math.Max(0, Math.Min(index, Items.Count)), item);
        }

        public bool Remove(PlayItem item)
        {
            return Items.Remove(item);
        }

        /// <summary>Takes over the settings of the playlist read from a linked file (not its name, place or link).</summary>
        public void TransferLinkedPlaylistProperties(Playlist source)
        {
            if (source == null)
                return;
            var element = new XElement(ElementName);
            source.WritePlaylistSettings(element);
            var name = Name;
            var path = DataServerItemPath;
            var guid = Guid;
            ReadPlaylistSettings(element);
            Name = name;
            DataServerItemPath = path;
            Guid = guid;
        }

        /// <summary>The playlist as its file holds it: a MoxiePlaylist root (with the engine's version) holding this playlist.</summary>
        public string ToXmlString()
        {
            return new XElement(FileElementName,
                new XAttribute("Version", typeof(Playlist).Assembly.GetName().Version.ToString()),
                PlaylistToXmlElement()).ToString();
        }

        /// <summary>
        /// The playlist as a Playlist element: its settings (the root playlist named "Root Playlist"), its default
        /// rules, then its items and playlists in order (none for a linked playlist, whose items are in its file).
        /// </summary>
        public XElement PlaylistToXmlElement()
        {
            var element = new XElement(ElementName);
            WritePlaylistSettings(element);
            if (!IsLinkedPlaylist)
            {
                foreach (var item in Items)
                    element.Add(item.IsPlaylist ? ((Playlist)item).PlaylistToXmlElement() : item.ToXmlElement());
            }
            return element;
        }

        /// <summary>
        /// Replaces this playlist's items and settings with those of a playlist file (a MoxiePlaylist root or a bare
        /// Playlist element). The file's root playlist name does not replace this playlist's name. The playlist
        /// becomes a root. Throws PresentationLoadException for text that is not a playlist.
        /// </summary>
        public void LoadPlaylistFromXml(string xmlData)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xmlData);
            }
            catch (Exception e)
            {
                throw new PresentationLoadException("The playlist cannot be read.", e);
            }
            var element = root.Name.LocalName == FileElementName ? root.Element(ElementName) : root;
            if (element == null || element.Name.LocalName != ElementName)
                throw new PresentationLoadException("The text is not a playlist.");
            Items.Clear();
            var name = Name;
            ReadPlaylist(element);
            var written = (string)element.Attribute("Name");
            if (string.IsNullOrEmpty(written) || written == RootPlaylistName)
                Name = name;
            IsRoot = true;
        }

        void ReadPlaylist(XElement element)
        {
            ReadPlaylistSettings(element);
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == ElementName)
                {
                    var playlist = new Playlist(this, null);
                    playlist.ReadPlaylist(child);
                    Items.Add(playlist);
                }
                else if (child.Name.LocalName == PlayItem.ElementName)
                {
                    var item = new PlayItem(this);
                    item.ReadItemSettings(child);
                    Items.Add(item);
                }
            }
        }

        void WritePlaylistSettings(XElement element)
        {
            WriteItemSettings(element, IsRoot ? RootPlaylistName : Name);
            element.Add(new XAttribute("DefaultDuration", DefaultDuration.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("DataTriggerSource", DataTriggerSource),
                new XAttribute("LogChildContent", LogChildContent),
                new XAttribute("Syncing", Syncing),
                new XAttribute("PlaybackDurationOverride", PlaybackDurationOverride),
                new XAttribute("PlaybackWeightIsEnabled", PlaybackWeightIsEnabled),
                new XAttribute("LookAheadItemCount", LookAheadItemCount),
                new XAttribute("PlayBackMode", PlayBackMode),
                new XAttribute("PlayBackCycle", PlayBackCycle),
                new XAttribute("PlayCycleItemCount", PlayCycleItemCount),
                new XAttribute("InterruptMode", InterruptMode),
                new XAttribute("InactivityTimeout", InactivityTimeout.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("GalleryPDFPageInterval", GalleryPDFPageInterval.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("OverrideLinkProperties", OverrideLinkProperties));
            if (IsLinkedPlaylist)
                element.Add(new XAttribute("LinkPath", LinkPath), new XAttribute("LinkPathGuid", LinkPathGuid));
            if (DefaultPlaybackRules.Count > 0)
                element.Add(LogicExpressionHelper.ToXML("DefaultRules", DefaultPlaybackRules));
        }

        void ReadPlaylistSettings(XElement element)
        {
            ReadItemSettings(element);
            DefaultDuration = ReadTimeSpan(element, "DefaultDuration", DefaultDuration);
            DataTriggerSource = (string)element.Attribute("DataTriggerSource") ?? DataTriggerSource;
            LogChildContent = (bool?)element.Attribute("LogChildContent") ?? LogChildContent;
            Syncing = (bool?)element.Attribute("Syncing") ?? Syncing;
            PlaybackDurationOverride = (bool?)element.Attribute("PlaybackDurationOverride") ?? PlaybackDurationOverride;
            PlaybackWeightIsEnabled = (bool?)element.Attribute("PlaybackWeightIsEnabled") ?? PlaybackWeightIsEnabled;
            LookAheadItemCount = (int?)element.Attribute("LookAheadItemCount") ?? LookAheadItemCount;
            PlayBackMode = ReadEnum(element, "PlayBackMode", PlayBackMode);
            PlayBackCycle = ReadEnum(element, "PlayBackCycle", PlayBackCycle);
            PlayCycleItemCount = (int?)element.Attribute("PlayCycleItemCount") ?? PlayCycleItemCount;
            InterruptMode = ReadEnum(element, "InterruptMode", InterruptMode);
            InactivityTimeout = ReadTimeSpan(element, "InactivityTimeout", InactivityTimeout);
            GalleryPDFPageInterval = ReadTimeSpan(element, "GalleryPDFPageInterval", GalleryPDFPageInterval);
            OverrideLinkProperties = (bool?)element.Attribute("OverrideLinkProperties") ?? OverrideLinkProperties;
            LinkPath = (string)element.Attribute("LinkPath") ?? LinkPath;
            LinkPathGuid = (Guid?)element.Attribute("LinkPathGuid") ?? LinkPathGuid;
            var rules = element.Element("DefaultRules");
            if (rules != null)
                DefaultPlaybackRules = LogicExpressionHelper.FromXML(rules);
        }
    }
}
