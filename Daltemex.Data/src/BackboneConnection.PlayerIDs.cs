using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The player identifications the data server keeps (PlayerIDRecord). SubscribeToPlayerIDs fills PlayerIDCollection
    /// (PIDS, answered one record's XML a field) and keeps it up to date with the other clients' changes (events SETPIDS
    /// and DELPIDS); UpdatePlayerIDs writes records (SETPIDS record..., answered with the records as the data server
    /// keeps them: a new record is not used, an existing one keeps its id and use), DeletePlayerIDs takes them away
    /// (DELPIDS key...). A request that fails raises PlayerIDDataReceivedFailed.
    /// </summary>
    public partial class BackboneConnection
    {
        private ObservableCollection<PlayerIDRecord> _PlayerIDCollection;
        private bool _PlayerIDsFollowed;

        /// <summary>Raised on the dispatcher when the player ids could not be read or written.</summary>
        public event EventHandler PlayerIDDataReceivedFailed;

        /// <summary>The data server's player ids, once SubscribeToPlayerIDs read them; changed on the dispatcher.</summary>
        public ObservableCollection<PlayerIDRecord> PlayerIDCollection
        {
            get { return _PlayerIDCollection ?? (_PlayerIDCollection = new ObservableCollection<PlayerIDRecord>()); }
        }

        /// <summary>Reads the player ids into PlayerIDCollection and follows their changes.</summary>
        public void SubscribeToPlayerIDs()
        {
            if (!_PlayerIDsFollowed)
            {
                _PlayerIDsFollowed = true;
                _Channel.EventReceived += fields => Post(() => ApplyPlayerIDEvent(fields));
            }
            try
            {
                var records = ReadRecords(_Channel.Request("PIDS"));
                foreach (var gone in PlayerIDCollection.Where(p => !records.Any(r => r.AlternateSysID == p.AlternateSysID)).ToList())
                {
                    PlayerIDCollection.Remove(gone);
                }
                TakeRecords(records);
            }
            catch (Exception ex) when (IsRequestFailure(ex))
            {
                OnPlayerIDsFailed(ex);
            }
        }

        /// <summary>
        /// Writes the records (new ones or changed copies of PlayerIDCollection's) to the data server; PlayerIDCollection
        /// then holds them as the data server keeps them.
        /// </summary>
        public void UpdatePlayerIDs(IEnumerable<PlayerIDRecord> records)
        {
            var list = records == null ? new List<PlayerIDRecord>() : records.Where(r => r != null).ToList();
            if (list.Count == 0)
            {
                return;
            }
            try
            {
                var request = new[] { "SETPIDS" }.Concat(list.Select(r => r.ToXml().ToString(SaveOptions.DisableFormatting))).ToArray();
                var kept = ReadRecords(_Channel.Request(request));
                // A new record joins the collection itself, so its caller's object is the one shown.
                foreach (var record in list.Where(r => !PlayerIDCollection.Any(p => p.AlternateSysID == r.AlternateSysID)))
                {
                    PlayerIDCollection.Add(record);
                }
                TakeRecords(kept);
            }
            catch (Exception ex) when (IsRequestFailure(ex))
            {
                OnPlayerIDsFailed(ex);
            }
        }

        /// <summary>Takes the records away from the data server and from PlayerIDCollection.</summary>
        public void DeletePlayerIDs(IEnumerable<PlayerIDRecord> records)
        {
            var keys = records == null ? new List<Guid>() : records.Where(r => r != null).Select(r => r.AlternateSysID).Distinct().ToList();
            if (keys.Count == 0)
            {
                return;
            }
            try
            {
                _Channel.Request(new[] { "DELPIDS" }.Concat(keys.Select(k => k.ToString())).ToArray());
                RemoveRecords(keys);
            }
            catch (Exception ex) when (IsRequestFailure(ex))
            {
                OnPlayerIDsFailed(ex);
            }
        }

        private void ApplyPlayerIDEvent(string[] fields)
        {
            if (_PlayerIDCollection == null || fields.Length < 2)
            {
                return;
            }
            try
            {
                switch (fields[0])
                {
                    case "SETPIDS":
                        TakeRecords(ReadRecords(fields.Skip(1).ToArray()));
                        break;
                    case "DELPIDS":
                        RemoveRecords(fields.Skip(1).Select(Guid.Parse).ToList());
                        break;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is XmlException)
            {
                System.Diagnostics.Trace.TraceWarning("A player id change of the data server was not read: {0}", ex.Message);
            }
        }

        /// <summary>Each record updates the one of PlayerIDCollection with its key, or joins it.</summary>
        private void TakeRecords(IEnumerable<PlayerIDRecord> records)
        {
            foreach (var record in records)
            {
                var existing = PlayerIDCollection.FirstOrDefault(p => p.AlternateSysID == record.AlternateSysID);
                if (existing == null)
                {
                    PlayerIDCollection.Add(record);
                }
                else
                {
                    existing.TakeRecord(record);
                }
            }
        }

        private void RemoveRecords(ICollection<Guid> keys)
        {
            foreach (var gone in PlayerIDCollection.Where(p => keys.Contains(p.AlternateSysID)).ToList())
            {
                PlayerIDCollection.Remove(gone);
            }
        }

        private static List<PlayerIDRecord> ReadRecords(string[] fields)
        {
            return fields.Select(f => PlayerIDRecord.FromXml(XElement.Parse(f))).ToList();
        }

        private static bool IsRequestFailure(Exception ex)
        {
            return ex is DataServerException || ex is TimeoutException || ex is System.IO.IOException || ex is FormatException || ex is XmlException;
        }

        private void OnPlayerIDsFailed(Exception ex)
        {
            System.Diagnostics.Trace.TraceWarning("The player ids of the data server failed: {0}", ex.Message);
            Post(() => PlayerIDDataReceivedFailed?.Invoke(this, EventArgs.Empty));
        }
    }
}
