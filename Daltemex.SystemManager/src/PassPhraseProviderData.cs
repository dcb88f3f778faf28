using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
    /// <summary>The pass phrases the data server takes from registering clients, read and written over the connection.</summary>
    public class PassPhraseProviderData : IPassPhraseProvider
    {
        private readonly BackboneConnection _Connection;
        private List<PassPhraseData> _PassPhrases;

        public PassPhraseProviderData(BackboneConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
        }

        /// <summary>Replaces the data server's pass phrases.</summary>
        public void SavePassPhrases(IEnumerable<PassPhraseData> list)
        {
            var passPhrases = (list ?? Enumerable.Empty<PassPhraseData>()).ToList();
            _Connection.SavePassPhrases(passPhrases.Select(p => Tuple.Create(p.PassPhrase, p.Comments)));
            _PassPhrases = passPhrases;
        }

        /// <summary>The pass phrases last read (read from the data server the first time).</summary>
        public IEnumerable<PassPhraseData> GetDefaultPassPhrases()
        {
            if (_PassPhrases == null)
            {
                ResolvePassPhrase();
            }
            return _PassPhrases.Select(p => new PassPhraseData(p.PassPhrase, p.Comments)).ToList();
        }

        /// <summary>Reads the data server's pass phrases again.</summary>
        public void ResolvePassPhrase()
        {
            _PassPhrases = _Connection.RequestPassPhrases().Select(p => new PassPhraseData(p.Item1, p.Item2)).ToList();
        }
    }
}
