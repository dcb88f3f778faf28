using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
    /// <summary>The data server's player ids: the records kept (the connection's PlayerIDCollection) and new ids added to them.</summary>
    public class PlayerIDProviderData : IPlayerIDProvider
    {
        private readonly BackboneConnection _Connection;
        private readonly ObservableCollection<PlayerIDRecord> _Records;

        public PlayerIDProviderData(BackboneConnection connection, ObservableCollection<PlayerIDRecord> records)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            _Records = records ?? new ObservableCollection<PlayerIDRecord>();
        }

        /// <summary>Adds a record (not used, with no settings yet) to the data server for each new id.</summary>
        public void SavePlayerIDs(List<string> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            _Connection.UpdatePlayerIDs(list.Select(id => new PlayerIDRecord(id, string.Empty, null, false, Guid.NewGuid())).ToList());
        }

        /// <summary>The records the data server keeps now.</summary>
        public List<PlayerIDRecord> GetDefaultPlayerIDs()
        {
            return _Records.ToList();
        }
    }
}
