using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// A player identification of the data server: the id (PlayerID) a player gives when it registers, the record's own
    /// key (AlternateSysID), whether a player took it (IsUsed, set by the data server), and the settings the player that
    /// takes it starts with: its name, assignment, window, data offsets, logging, tasks, schedules and metadata. The data
    /// server keeps the records (BackboneConnection.PlayerIDCollection); they travel as XML (ToXml / FromXml).
    /// </summary>
    public partial class PlayerIDRecord : INotifyPropertyChanged
    {
        private const string RecordElementName = "PlayerIDRecord";
        private const string MetadataElementName = "Metadata";

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>The settings by name: their text (invariant culture) and how the text is taken back.</summary>
        private static readonly Dictionary<string, KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>>> SettingsByName =
            new Dictionary<string, KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>>>(StringComparer.OrdinalIgnoreCase)
            {
                { "Assignment", Text(r => r.Assignment, (r, v) => r.Assignment = v) },
                { "PlayerName", Text(r => r.PlayerName, (r, v) => r.PlayerName = v) },
                { "Top", Number(r => r.Top, (r, v) => r.Top = v) },
                { "Left", Number(r => r.Left, (r, v) => r.Left = v) },
                { "Width", Number(r => r.Width, (r, v) => r.Width = v) },
                { "Height", Number(r => r.Height, (r, v) => r.Height = v) },
                { "ColumnOffset", Number(r => r.ColumnOffset, (r, v) => r.ColumnOffset = v) },
                { "RowOffset", Number(r => r.RowOffset, (r, v) => r.RowOffset = v) },
                { "SheetOffset", Number(r => r.SheetOffset, (r, v) => r.SheetOffset = v) },
                { "Logging", Flag(r => r.Logging, (r, v) => r.Logging = v) },
                { "UseMonitor", Flag(r => r.UseMonitor, (r, v) => r.UseMonitor = v) },
                { "DisconnectedIndicator", Flag(r => r.DisconnectedIndicator, (r, v) => r.DisconnectedIndicator = v) },
                { "WindowLock", Number(r => r.WindowLock, (r, v) => r.WindowLock = v) },
                { "WindowState", Number(r => r.WindowState, (r, v) => r.WindowState = v) },
                { "WindowStyle", Number(r => r.WindowStyle, (r, v) => r.WindowStyle = v) },
                { "MouseCursor", Number(r => r.MouseCursor, (r, v) => r.MouseCursor = v) },
                { "ClientIdentifier", Text(r => r.ClientIdentifier, (r, v) => r.ClientIdentifier = v) },
                { "UseDataPipeLocalData", Flag(r => r.UseDataPipeLocalData, (r, v) => r.UseDataPipeLocalData = v) },
                { "PrimaryDataPipeServerIp", Text(r => r.PrimaryDataPipeServerIp, (r, v) => r.PrimaryDataPipeServerIp = v) },
                { "PrimaryDataPipePort", Number(r => r.PrimaryDataPipePort, (r, v) => r.PrimaryDataPipePort = v) },
                { "UseSecondaryDataPipeServer", Flag(r => r.UseSecondaryDataPipeServer, (r, v) => r.UseSecondaryDataPipeServer = v) },
                { "SecondaryDataPipeServerIp", Text(r => r.SecondaryDataPipeServerIp, (r, v) => r.SecondaryDataPipeServerIp = v) },
                { "SecondaryDataPipePort", Number(r => r.SecondaryDataPipePort, (r, v) => r.SecondaryDataPipePort = v) },
                { "ScriptTaskExecutionEnabled", Flag(r => r.ScriptTaskExecutionEnabled, (r, v) => r.ScriptTaskExecutionEnabled = v) },
                { "ScriptTasks", Text(r => r.ScriptTasks, (r, v) => r.ScriptTasks = v) },
                { "TransmissionSchedule", Text(r => r.TransmissionSchedule, (r, v) => r.TransmissionSchedule = v) },
                { "SpotContentSchedulePath", Text(r => r.SpotContentSchedulePath, (r, v) => r.SpotContentSchedulePath = v) },
                { "SpotContentInterrupt", Number(r => r.SpotContentInterrupt, (r, v) => r.SpotContentInterrupt = v) },
                { "LogServer", Text(r => r.LogServer, (r, v) => r.LogServer = v) },
                { "LogServerPath", Text(r => r.LogServerPath, (r, v) => r.LogServerPath = v) },
            };

        private readonly MetaDataDictionary _Metadata = new MetaDataDictionary();
        private string _Assignment;
        private string _PlayerName;
        private int _Top;
        private int _Left;
        private int _Width;
        private int _Height;
        private int _ColumnOffset;
        private int _RowOffset;
        private int _SheetOffset;
        private bool _Logging;
        private bool _UseMonitor;
        private bool _DisconnectedIndicator;
        private int _WindowLock;
        private int _WindowState;
        private int _WindowStyle;
        private int _MouseCursor;
        private bool _ScriptTaskExecutionEnabled;
        private string _ScriptTasks;
        private string _TransmissionSchedule;
        private string _SpotContentSchedulePath;
        private int _SpotContentInterrupt;
        private string _LogServer;
        private string _LogServerPath;

        /// <param name="metadataDefinitions">The player's metadata, as the data server's metadata XML (MetaDataDictionary.ToString).</param>
        public PlayerIDRecord(string playerID, string assignment, string metadataDefinitions, bool isUsed, Guid alternateSysID)
        {
            PlayerID = playerID;
            _Assignment = assignment;
            IsUsed = isUsed;
            AlternateSysID = alternateSysID;
            _Metadata.LoadXml(metadataDefinitions);
            _Metadata.Changed += (s, e) => OnPropertyChanged("MetadataDefinitions");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The id a player gives the data server to take this record.</summary>
        public string PlayerID { get; private set; }

        /// <summary>The record's key on the data server.</summary>
        public Guid AlternateSysID { get; private set; }

        /// <summary>Whether a player took the id; the data server sets it.</summary>
        public bool IsUsed { get; private set; }

        /// <summary>The user metadata the player gets.</summary>
        public MetaDataDictionary Metadata
        {
            get { return _Metadata; }
        }

        /// <summary>The metadata as the data server's metadata XML; setting it replaces the fields.</summary>
        public string MetadataDefinitions
        {
            get { return _Metadata.ToString(); }
            set
            {
                _Metadata.LoadXml(value);
                OnPropertyChanged("MetadataDefinitions");
            }
        }

        public string Assignment { get { return _Assignment; } set { Set(ref _Assignment, value, "Assignment"); } }

        public string PlayerName { get { return _PlayerName; } set { Set(ref _PlayerName, value, "PlayerName"); } }

        public int Top { get { return _Top; } set { Set(ref _Top, value, "Top"); } }

        public int Left { get { return _Left; } set { Set(ref _Left, value, "Left"); } }

        public int Width { get { return _Width; } set { Set(ref _Width, value, "Width"); } }

        public int Height { get { return _Height; } set { Set(ref _Height, value, "Height"); } }

        public int ColumnOffset { get { return _ColumnOffset; } set { Set(ref _ColumnOffset, value, "ColumnOffset"); } }

        public int RowOffset { get { return _RowOffset; } set { Set(ref _RowOffset, value, "RowOffset"); } }

        public int SheetOffset { get { return _SheetOffset; } set { Set(ref _SheetOffset, value, "SheetOffset"); } }

        public bool Logging { get { return _Logging; } set { Set(ref _Logging, value, "Logging"); } }

        public bool UseMonitor { get { return _UseMonitor; } set { Set(ref _UseMonitor, value, "UseMonitor"); } }

        public bool DisconnectedIndicator { get { return _DisconnectedIndicator; } set { Set(ref _DisconnectedIndicator, value, "DisconnectedIndicator"); } }

        /// <summary>The player window's lock (a PlayerWindowLock value).</summary>
        public int WindowLock { get { return _WindowLock; } set { Set(ref _WindowLock, value, "WindowLock"); } }

        /// <summary>The player window's state (a WindowState value: 0 normal, 1 minimized, 2 maximized).</summary>
        public int WindowState { get { return _WindowState; } set { Set(ref _WindowState, value, "WindowState"); } }

        /// <summary>The player window's style (a WindowStyle value: 0 none).</summary>
        public int WindowStyle { get { return _WindowStyle; } set { Set(ref _WindowStyle, value, "WindowStyle"); } }

        /// <summary>The mouse cursor setting (1 always on, 2 always off, else hidden when idle).</summary>
        public int MouseCursor { get { return _MouseCursor; } set { Set(ref _MouseCursor, value, "MouseCursor"); } }

        public bool ScriptTaskExecutionEnabled { get { return _ScriptTaskExecutionEnabled; } set { Set(ref _ScriptTaskExecutionEnabled, value, "ScriptTaskExecutionEnabled"); } }

        /// <summary>The tasks assigned, as ClientConfigData keeps them.</summary>
        public string ScriptTasks { get { return _ScriptTasks; } set { Set(ref _ScriptTasks, value, "ScriptTasks"); } }

        public string TransmissionSchedule { get { return _TransmissionSchedule; } set { Set(ref _TransmissionSchedule, value, "TransmissionSchedule"); } }

        public string SpotContentSchedulePath { get { return _SpotContentSchedulePath; } set { Set(ref _SpotContentSchedulePath, value, "SpotContentSchedulePath"); } }

        public int SpotContentInterrupt { get { return _SpotContentInterrupt; } set { Set(ref _SpotContentInterrupt, value, "SpotContentInterrupt"); } }

        public string LogServer { get { return _LogServer; } set { Set(ref _LogServer, value, "LogServer"); } }

        public string LogServerPath { get { return _LogServerPath; } set { Set(ref _LogServerPath, value, "LogServerPath"); } }

        /// <summary>
        /// The value of a column (a property name, case ignored; "AlternativeSysId" is AlternateSysID) as text: numbers in
        /// the invariant culture, flags as True/False. False for a name that is none.
        /// </summary>
        public bool TryGetValue(string name, out string value)
        {
            KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>> setting;
            if (name != null && SettingsByName.TryGetValue(name, out setting))
            {
                value = setting.Key(this);
                return true;
            }
            switch ((name ?? string.Empty).ToUpperInvariant())
            {
                case "PLAYERID":
                    value = PlayerID;
                    return true;
                case "ALTERNATESYSID":
                case "ALTERNATIVESYSID":
                    value = AlternateSysID.ToString();
                    return true;
                case "ISUSED":
                    value = IsUsed.ToString();
                    return true;
                case "METADATADEFINITIONS":
                    value = MetadataDefinitions;
                    return true;
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>The record as the data server keeps it.</summary>
        public XElement ToXml()
        {
            var element = new XElement(RecordElementName,
                new XAttribute("PlayerID", PlayerID ?? string.Empty),
                new XAttribute("AlternateSysID", AlternateSysID),
                new XAttribute("IsUsed", IsUsed));
            AddSettings(element);
            return element;
        }

        /// <summary>The record of the XML ToXml gives.</summary>
        /// <exception cref="FormatException">The XML is no player id record.</exception>
        public static PlayerIDRecord FromXml(XElement element)
        {
            if (element == null || element.Name != RecordElementName)
            {
                throw new FormatException("The XML is no player id record.");
            }
            var record = new PlayerIDRecord((string)element.Attribute("PlayerID"), null, null,
                bool.Parse((string)element.Attribute("IsUsed") ?? "false"), Guid.Parse((string)element.Attribute("AlternateSysID")));
            record.TakeSettings(element);
            return record;
        }

        /// <summary>Takes the state of the same record (the key is not compared): its use and all its settings.</summary>
        internal void TakeRecord(PlayerIDRecord other)
        {
            if (IsUsed != other.IsUsed)
            {
                IsUsed = other.IsUsed;
                OnPropertyChanged("IsUsed");
            }
            TakeSettings(other.ToXml());
        }

        /// <summary>Writes the settings (not the id, key and use) as attributes, the metadata as an element.</summary>
        private void AddSettings(XElement element)
        {
            foreach (var setting in SettingsByName)
            {
                var text = setting.Value.Key(this);
                if (text != null)
                {
                    element.SetAttributeValue(setting.Key, text);
                }
            }
            element.Add(new XElement(MetadataElementName, MetadataDefinitions));
        }

        /// <summary>Takes the settings of a record's XML; a setting it does not hold is left as it is.</summary>
        private void TakeSettings(XElement element)
        {
            foreach (var setting in SettingsByName)
            {
                var attribute = element.Attribute(setting.Key);
                if (attribute != null)
                {
                    setting.Value.Value(this, attribute.Value);
                }
            }
            var metadata = element.Element(MetadataElementName);
            if (metadata != null && metadata.Value != MetadataDefinitions)
            {
                MetadataDefinitions = metadata.Value;
            }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>> Text(Func<PlayerIDRecord, string> get, Action<PlayerIDRecord, string> set)
        {
            return new KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>>(get, set);
        }

        private static KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>> Number(Func<PlayerIDRecord, int> get, Action<PlayerIDRecord, int> set)
        {
            return Text(r => get(r).ToString(Invariant), (r, v) => set(r, int.Parse(v, NumberStyles.Integer, Invariant)));
        }

        private static KeyValuePair<Func<PlayerIDRecord, string>, Action<PlayerIDRecord, string>> Flag(Func<PlayerIDRecord, bool> get, Action<PlayerIDRecord, bool> set)
        {
            return Text(r => get(r).ToString(), (r, v) => set(r, bool.Parse(v)));
        }
    }
}
