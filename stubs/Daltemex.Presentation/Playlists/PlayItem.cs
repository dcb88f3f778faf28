// Stand-in for the layout engine's playlist item (Daltemex.Presentation.Playlists.PlayItem): a media file, layout or
// document a playlist plays, with the settings the Playlist Builder (065) edits (source, duration, rules, data
// trigger, audio, player, PDF pages, transition, effects, actions on its events), its XML (how a playlist is saved,
// copied and pasted) and the thumbnail the builder's tree shows. It plays nothing itself: the player does.
// The transition, effects and thumbnail are WPF objects; they are kept in plain fields and written as XAML, so the
// item itself is a plain class.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Data;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Playlists
{
    public partial class PlayItem : INotifyPropertyChanged
    {
        public const string ElementName = "PlayItem";
        public static readonly PresentationEvent PlayStartEvent = PresentationEvent.Register("PlayStart", typeof(PlayItem));
        public static readonly PresentationEvent PlayEndEvent = PresentationEvent.Register("PlayEnd", typeof(PlayItem));

        string _Name = string.Empty;
        string _DataServerItemPath = string.Empty;
        string _Extension = string.Empty;
        string _DataTriggerValue = string.Empty;
        string _PDFDisplayPages = "All";
        PlaylistItemType _ItemType;
        PlaylistType _PlayType;
        PlaylistItemDurationType _DurationType;
        RuleUsageType _RuleMode;
        TimeSpan _Duration = TimeSpan.FromSeconds(10);
        TimeSpan _PDFPageDuration = TimeSpan.FromSeconds(10);
        double _AudioVolume = 0.5;
        double _AudioBalance;
        bool _AudioMute;
        MediaPlayerTypes _MediaPlayerType;
        MediaRenderer _MediaRenderType;
        ObservableCollection<LogicExpression> _PlaybackRules = new ObservableCollection<LogicExpression>();
        bool _BackboneDataPointerExists = true;
        // WPF objects (Transition, ZoneEffect, ImageSource, EventManager's actions), kept untyped.
        object _TransitionIn;
        object _ZoneEffects;
        object _Thumbnail;
        object _Events;

        public PlayItem(Playlist parentPlaylist)
        {
            ParentPlaylist = parentPlaylist;
            Guid = Guid.NewGuid();
            if (parentPlaylist != null)
            {
                _PlayType = parentPlaylist.PlayType;
                _Duration = parentPlaylist.DefaultDuration;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Guid { get; set; }

        /// <summary>The playlist holding this item (null for a playlist no other holds).</summary>
        public Playlist ParentPlaylist { get; set; }

        public virtual bool IsPlaylist
        {
            get { return false; }
        }

        /// <summary>Whether this is the playlist a builder tab edits (its top playlist).</summary>
        public bool IsRoot { get; set; }

        /// <summary>An item of a linked playlist: it is edited in the linked playlist's own file.</summary>
        public bool IsReadOnly
        {
            get { return IsPartOfLinkedPlaylist(this); }
        }

        public string Name { get { return _Name; } set { Set(ref _Name, value ?? string.Empty, "Name"); } }

        /// <summary>The data-server locator of the file or layout played (of the folder, for a gallery).</summary>
        public string DataServerItemPath { get { return _DataServerItemPath; } set { Set(ref _DataServerItemPath, value, "DataServerItemPath"); } }

        /// <summary>The kind of media added (the builder stores "Media" or "PDF").</summary>
        public string Extension { get { return _Extension; } set { Set(ref _Extension, value ?? string.Empty, "Extension"); } }

        public PlaylistItemType ItemType { get { return _ItemType; } set { Set(ref _ItemType, value, "ItemType"); } }

        /// <summary>The kind of playlist the item plays in (its own kind, for a playlist).</summary>
        public PlaylistType PlayType
        {
            get { return _PlayType; }
            set
            {
                if (Set(ref _PlayType, value, "PlayType"))
                    OnPropertyChanged("ModeString");
            }
        }

        public PlaylistItemDurationType DurationType
        {
            get { return _DurationType; }
            set
            {
                if (Set(ref _DurationType, value, "DurationType"))
                    OnPropertyChanged("DurationInfo");
            }
        }

        public TimeSpan Duration
        {
            get { return _Duration; }
            set
            {
                if (Set(ref _Duration, value, "Duration"))
                    OnPropertyChanged("DurationInfo");
            }
        }

        public RuleUsageType RuleMode
        {
            get { return _RuleMode; }
            set
            {
                _RuleMode = value;
                OnPropertyChanged("RuleMode");
                OnPropertyChanged("ModeString");
            }
        }

        /// <summary>The item's own rules (used when its rule mode is user defined).</summary>
        public ObservableCollection<LogicExpression> PlaybackRules
        {
            get { return _PlaybackRules; }
            set { Set(ref _PlaybackRules, value ?? new ObservableCollection<LogicExpression>(), "PlaybackRules"); }
        }

        /// <summary>The value of the parent's data source that plays this item (in a data-driven playlist).</summary>
        public string DataTriggerValue { get { return _DataTriggerValue; } set { Set(ref _DataTriggerValue, value ?? string.Empty, "DataTriggerValue"); } }

        public double AudioVolume { get { return _AudioVolume; } set { Set(ref _AudioVolume, value, "AudioVolume"); } }

        public double AudioBalance { get { return _AudioBalance; } set { Set(ref _AudioBalance, value, "AudioBalance"); } }

        public bool AudioMute { get { return _AudioMute; } set { Set(ref _AudioMute, value, "AudioMute"); } }

        public MediaPlayerTypes MediaPlayerType { get { return _MediaPlayerType; } set { Set(ref _MediaPlayerType, value, "MediaPlayerType"); } }

        public MediaRenderer MediaRenderType { get { return _MediaRenderType; } set { Set(ref _MediaRenderType, value, "MediaRenderType"); } }

        /// <summary>The pages of a PDF shown ("All", or a list such as "1-3,5").</summary>
        public string PDFDisplayPages { get { return _PDFDisplayPages; } set { Set(ref _PDFDisplayPages, value, "PDFDisplayPages"); } }

        public TimeSpan PDFPageDuration { get { return _PDFPageDuration; } set { Set(ref _PDFPageDuration, value, "PDFPageDuration"); } }

        /// <summary>The transition the item comes in with (null: the player's default).</summary>
        public Daltemex.Presentation.Transitions.Transition TransitionIn
        {
            get { return (Daltemex.Presentation.Transitions.Transition)_TransitionIn; }
            set { SetObject(ref _TransitionIn, value, "TransitionIn"); }
        }

        public ZoneEffect ZoneEffects
        {
            get { return (ZoneEffect)_ZoneEffects; }
            set { SetObject(ref _ZoneEffects, value, "ZoneEffects"); }
        }

        /// <summary>The actions attached to the item's events.</summary>
        public EventManager Events
        {
            get { return (EventManager)(_Events ?? (_Events = new EventManager(this))); }
        }

        /// <summary>The picture the builder's tree shows for the item (null until the playlist fetched it).</summary>
        public System.Windows.Media.ImageSource Thumbnail
        {
            get { return (System.Windows.Media.ImageSource)_Thumbnail; }
            set { SetObject(ref _Thumbnail, value, "Thumbnail"); }
        }

        /// <summary>False once the item's data-server locator was looked up and found nothing.</summary>
        public bool BackboneDataPointerExists
        {
            get { return _BackboneDataPointerExists; }
            set { Set(ref _BackboneDataPointerExists, value, "BackboneDataPointerExists"); }
        }

        /// <summary>The data-server locator the item was last saved to or found at (set by the builder).</summary>
        public BackboneDataPointer BackboneDataPointer { get; set; }

        /// <summary>The data-server item the item plays, looked up on its playlist's data server (null when not found).</summary>
        public BackboneDataItem BackboneDataItem
        {
            get
            {
                var playlist = this as Playlist ?? ParentPlaylist;
                var server = playlist == null ? null : playlist.DataServer;
                if (server == null)
                    return null;
                var pointer = BackboneDataPointer;
                if (pointer == null || !pointer.IsValid)
                    pointer = string.IsNullOrEmpty(DataServerItemPath) ? null : server.ResolvePointer(DataServerItemPath);
                return pointer == null || !pointer.IsValid ? null : server[pointer] as BackboneDataItem;
            }
        }

        /// <summary>What decides whether the item plays, as the builder's mode column shows it.</summary>
        public virtual string ModeString
        {
            get
            {
                if (ParentPlaylist != null && ParentPlaylist.PlayType == PlaylistType.DataDriven)
                    return "Data Trigger";
                switch (RuleMode)
                {
                    case RuleUsageType.UserDefined:
                        return "Custom Rules";
                    case RuleUsageType.TrueOnly:
                        return "Always Play";
                    default:
                        return "Inherit Rules";
                }
            }
        }

        /// <summary>How long the item plays, as the builder's duration column shows it.</summary>
        public virtual string DurationInfo
        {
            get
            {
                switch (DurationType)
                {
                    case PlaylistItemDurationType.PlayToEnd:
                        return "Play To End";
                    case PlaylistItemDurationType.DataTrigger:
                        return "Data Trigger";
                    default:
                        return Duration.ToString("c", CultureInfo.InvariantCulture);
                }
            }
        }

        public bool IsPDFFile()
        {
            return string.Equals(Extension, "PDF", StringComparison.OrdinalIgnoreCase)
                || (DataServerItemPath ?? string.Empty).EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the item lies inside a linked playlist (whose items are edited in its own file).</summary>
        public bool IsPartOfLinkedPlaylist(PlayItem item)
        {
            for (var parent = item == null ? null : item.ParentPlaylist; parent != null; parent = parent.ParentPlaylist)
            {
                if (parent.IsLinkedPlaylist)
                    return true;
            }
            return false;
        }

        /// <summary>Tells the views that the rules applying to the item may have changed (its parent's defaults).</summary>
        public void UpdateRuleMode()
        {
            RuleMode = RuleMode;
            OnPropertyChanged("PlaybackRules");
        }

        public XElement ToXmlElement()
        {
            var element = new XElement(ElementName);
            WriteItemSettings(element, Name);
            return element;
        }

        /// <summary>Writes the item's settings (as attributes, rules, transition, effects and actions as children).</summary>
        protected void WriteItemSettings(XElement element, string name)
        {
            element.Add(new XAttribute("Name", name ?? string.Empty),
                new XAttribute("Guid", Guid),
                new XAttribute("ItemType", ItemType),
                new XAttribute("PlayType", PlayType),
                new XAttribute("DurationType", DurationType),
                new XAttribute("Duration", Duration.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("RuleMode", RuleMode),
                new XAttribute("DataServerItemPath", DataServerItemPath ?? string.Empty),
                new XAttribute("DataTriggerValue", DataTriggerValue),
                new XAttribute("Extension", Extension),
                new XAttribute("AudioVolume", AudioVolume.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("AudioBalance", AudioBalance.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("AudioMute", AudioMute),
                new XAttribute("MediaPlayerType", MediaPlayerType),
                new XAttribute("MediaRenderType", MediaRenderType),
                new XAttribute("PDFDisplayPages", PDFDisplayPages ?? string.Empty),
                new XAttribute("PDFPageDuration", PDFPageDuration.ToString("c", CultureInfo.InvariantCulture)));
            if (PlaybackRules.Count > 0)
                element.Add(LogicExpressionHelper.ToXML("Rules", PlaybackRules));
            if (_TransitionIn != null)
                element.Add(new XElement("TransitionIn", PlaylistXaml.Write(_TransitionIn)));
            if (_ZoneEffects != null)
                element.Add(new XElement("ZoneEffects", PlaylistXaml.Write(_ZoneEffects)));
            if (_Events != null)
                PlaylistXaml.WriteEvents(element, _Events);
        }

        /// <summary>Reads what WriteItemSettings wrote; an attribute left out keeps the item's value.</summary>
        protected internal void ReadItemSettings(XElement element)
        {
            Name = (string)element.Attribute("Name") ?? Name;
            Guid = (Guid?)element.Attribute("Guid") ?? Guid;
            ItemType = ReadEnum(element, "ItemType", ItemType);
            PlayType = ReadEnum(element, "PlayType", PlayType);
            DurationType = ReadEnum(element, "DurationType", DurationType);
            Duration = ReadTimeSpan(element, "Duration", Duration);
            _RuleMode = ReadEnum(element, "RuleMode", RuleMode);
            DataServerItemPath = (string)element.Attribute("DataServerItemPath") ?? DataServerItemPath;
            DataTriggerValue = (string)element.Attribute("DataTriggerValue") ?? DataTriggerValue;
            Extension = (string)element.Attribute("Extension") ?? Extension;
            AudioVolume = ReadDouble(element, "AudioVolume", AudioVolume);
            AudioBalance = ReadDouble(element, "AudioBalance", AudioBalance);
            AudioMute = (bool?)element.Attribute("AudioMute") ?? AudioMute;
            MediaPlayerType = ReadEnum(element, "MediaPlayerType", MediaPlayerType);
            MediaRenderType = ReadEnum(element, "MediaRenderType", MediaRenderType);
            PDFDisplayPages = (string)element.Attribute("PDFDisplayPages") ?? PDFDisplayPages;
            PDFPageDuration = ReadTimeSpan(element, "PDFPageDuration", PDFPageDuration);
            var rules = element.Element("Rules");
            if (rules != null)
                PlaybackRules = LogicExpressionHelper.FromXML(rules);
            var transition = element.Element("TransitionIn");
            if (transition != null)
                _TransitionIn = PlaylistXaml.Read(transition.Value);
            var effects = element.Element("ZoneEffects");
            if (effects != null)
                _ZoneEffects = PlaylistXaml.Read(effects.Value);
            if (element.Element(PlaylistXaml.EventsElementName) != null)
                PlaylistXaml.ReadEvents(element, this);
        }

        protected static T ReadEnum<T>(XElement element, string name, T fallback) where T : struct
        {
            T value;
            var attribute = element.Attribute(name);
            return attribute != null && Enum.TryParse(attribute.Value, out value) ? value : fallback;
        }

        protected static TimeSpan ReadTimeSpan(XElement element, string name, TimeSpan fallback)
        {
            TimeSpan value;
            var attribute = element.Attribute(name);
            return attribute != null && TimeSpan.TryParse(attribute.Value, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        protected static double ReadDouble(XElement element, string name, double fallback)
        {
            double value;
            var attribute = element.Attribute(name);
            return attribute != null && double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        protected bool Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        void SetObject(ref object field, object value, string name)
        {
            if (ReferenceEquals(field, value))
                return;
            field = value;
            OnPropertyChanged(name);
        }

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
