using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The pass phrases the data server takes from clients registering with it, with a comment each (PASSPHRASES,
    /// answered two fields a pass phrase; SETPASSPHRASES phrase comments ... replaces them all).
    /// </summary>
    public partial class BackboneConnection
    {
        /// <summary>The pass phrases (Item1) and their comments (Item2).</summary>
        public IList<Tuple<string, string>> RequestPassPhrases()
        {
            var answer = _Channel.Request("PASSPHRASES");
            var passPhrases = new List<Tuple<string, string>>();
            for (int i = 0; i + 1 < answer.Length; i += 2)
            {
                passPhrases.Add(Tuple.Create(answer[i], answer[i + 1]));
            }
            return passPhrases;
        }

        /// <summary>Replaces the pass phrases the data server takes.</summary>
        public void SavePassPhrases(IEnumerable<Tuple<string, string>> passPhrases)
        {
            _Channel.Request(new[] { "SETPASSPHRASES" }.Concat((passPhrases ?? Enumerable.Empty<Tuple<string, string>>())
                .SelectMany(p => new[] { p.Item1 ?? string.Empty, p.Item2 ?? string.Empty })).ToArray());
        }
    }
}
