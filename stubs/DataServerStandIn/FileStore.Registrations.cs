// Stand-in for the product's data server: not the real server. What the server keeps of its clients'
// registration: the player identifications (".playerids.xml", one "PlayerIDRecord" element each, keyed by
// its AlternateSysID attribute) and the pass phrases clients may register with (".passphrases.xml").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DataServerStandIn
{
    public sealed partial class FileStore
    {
        private const string PlayerIdsFile = ".playerids.xml";
        private const string PassPhrasesFile = ".passphrases.xml";

        public List<XElement> GetPlayerIds()
        {
            return Load(PlayerIdsFile, "playerids").Elements().ToList();
        }

        /// <summary>
        /// Keeps the records: a new one as not used; one already kept takes the new settings and keeps its player id and
        /// use (only a player's registration changes those). Gives the records as kept.
        /// </summary>
        public List<XElement> SetPlayerIds(IEnumerable<XElement> records)
        {
            var root = Load(PlayerIdsFile, "playerids");
            var kept = new List<XElement>();
            foreach (var record in records)
            {
                var key = Guid.Parse((string)record.Attribute("AlternateSysID") ?? throw new FormatException("A player id record without its key."));
                var stored = root.Elements().FirstOrDefault(e => Guid.Parse((string)e.Attribute("AlternateSysID")) == key);
                var copy = new XElement(record);
                copy.SetAttributeValue("AlternateSysID", key);
                copy.SetAttributeValue("IsUsed", stored == null ? "False" : (string)stored.Attribute("IsUsed"));
                if (stored != null)
                {
                    copy.SetAttributeValue("PlayerID", (string)stored.Attribute("PlayerID"));
                    stored.Remove();
                }
                root.Add(copy);
                kept.Add(copy);
            }
            root.Save(Path.Combine(Root, PlayerIdsFile));
            return kept;
        }

        public void DeletePlayerIds(IEnumerable<Guid> keys)
        {
            var root = Load(PlayerIdsFile, "playerids");
            var set = new HashSet<Guid>(keys);
            root.Elements().Where(e => set.Contains(Guid.Parse((string)e.Attribute("AlternateSysID")))).Remove();
            root.Save(Path.Combine(Root, PlayerIdsFile));
        }

        /// <summary>The pass phrases with their comments.</summary>
        public List<Tuple<string, string>> GetPassPhrases()
        {
            return Load(PassPhrasesFile, "passphrases").Elements("passphrase")
                .Select(e => Tuple.Create((string)e.Attribute("value"), (string)e.Attribute("comments") ?? string.Empty)).ToList();
        }

        public void SetPassPhrases(IEnumerable<Tuple<string, string>> passPhrases)
        {
            new XElement("passphrases", passPhrases.Select(p => new XElement("passphrase", new XAttribute("value", p.Item1), new XAttribute("comments", p.Item2 ?? string.Empty))))
                .Save(Path.Combine(Root, PassPhrasesFile));
        }

        private XElement Load(string fileName, string rootName)
        {
            var file = Path.Combine(Root, fileName);
            return File.Exists(file) ? XElement.Load(file) : new XElement(rootName);
        }
    }
}
