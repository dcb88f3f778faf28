using System.Collections.Generic;
using Daltemex.BackboneShared;
using Daltemex.Common;

namespace Daltemex.Backbone
{
    /// <summary>A value sent with a backbone command, keyed by a fixed item id.</summary>
    public interface ITelvidorCommandData
    {
        string Item { get; set; }

        string Value { get; set; }
    }

    public class TelvidorCommandData : ITelvidorCommandData
    {
        public string Item { get; set; }

        public string Value { get; set; }
    }

    /// <summary>The folders and items a command carries (settings posted back, for one).</summary>
    public interface ITelvidorActionInfo
    {
        List<IDataFolder> Folders { get; }

        List<IDataItem> Items { get; }
    }

    public class TelvidorActionInfo : ITelvidorActionInfo
    {
        private readonly List<IDataFolder> _Folders = new List<IDataFolder>();
        private readonly List<IDataItem> _Items = new List<IDataItem>();

        public List<IDataFolder> Folders { get { return _Folders; } }

        public List<IDataItem> Items { get { return _Items; } }
    }

    /// <summary>An application registered with the data server, as the server lists them.</summary>
    public partial class TelvidorRegisteredApplicationData
    {
        public string ApplicationName { get; set; }

        /// <summary>"true" or "false", as the server sends it.</summary>
        public string IsDataServer { get; set; }

        public bool UsePermissions { get; set; }
    }

    /// <summary>
    /// Who sent or is meant by a backbone command: the application (name, guid, path, version,
    /// process), its machine and queue (for the data server: its address and port), and what
    /// the command carries.
    /// </summary>
    public interface ITelvidorCommandInfo
    {
        string ApplicationName { get; set; }
        string ApplicationPath { get; set; }
        string ApplicationGuid { get; set; }
        string ApplicationVersion { get; set; }
        string FriendlyName { get; set; }
        int ProcessId { get; set; }
        bool IsDataServer { get; set; }
        string MachineName { get; set; }
        string QueueName { get; set; }
        int Version { get; set; }
        List<ITelvidorCommandData> CommandData { get; set; }
        ITelvidorActionInfo ActionInfo { get; set; }
        List<TelvidorRegisteredApplicationData> RegisteredApplications { get; set; }
    }

    public class TelvidorCommandInfo : ITelvidorCommandInfo
    {
        public string ApplicationName { get; set; }
        public string ApplicationPath { get; set; }
        public string ApplicationGuid { get; set; }
        public string ApplicationVersion { get; set; }
        public string FriendlyName { get; set; }
        public int ProcessId { get; set; }
        public bool IsDataServer { get; set; }
        public string MachineName { get; set; }
        public string QueueName { get; set; }
        public int Version { get; set; }
        public List<ITelvidorCommandData> CommandData { get; set; }
        public ITelvidorActionInfo ActionInfo { get; set; }
        public List<TelvidorRegisteredApplicationData> RegisteredApplications { get; set; }
    }

    /// <summary>The administrator's live link to the data server, with the licence it granted.</summary>
    public interface ITelvidorHeartbeatConnection
    {
        bool IsConnected { get; }

        /// <summary>The licence the data server granted; null when it refused.</summary>
        LicenseInformation LicInfo { get; }
    }
}
