// Stand-in for the product's data server: not the real server. The registrations the System Manager keeps:
// player identifications (PIDS; SETPIDS record...; DELPIDS key..., the changes passed on to the other clients
// as events) and the pass phrases clients may register with (PASSPHRASES; SETPASSPHRASES phrase comments ...).
// It holds no player and checks no client's player id or pass phrase (its greeting says it does not ask them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Data.Protocol;

namespace DataServerStandIn
{
    public sealed partial class StandInServer
    {
        /// <summary>The answer to a registration request; null for a request that is none.</summary>
        private string HandleRegistrations(string[] request, StreamWriter from)
        {
            switch (request[0])
            {
                case "PIDS":
                    return Answer(_Store.GetPlayerIds());
                case "SETPIDS":
                    var kept = _Store.SetPlayerIds(request.Skip(1).Select(XElement.Parse).ToList());
                    Broadcast(new[] { "SETPIDS" }.Concat(kept.Select(Text)).ToArray(), from);
                    return Answer(kept);
                case "DELPIDS":
                    _Store.DeletePlayerIds(request.Skip(1).Select(Guid.Parse).ToList());
                    Broadcast(request, from);
                    return "OK";
                case "PASSPHRASES":
                    return Wire.Join(new[] { "OK" }.Concat(_Store.GetPassPhrases().SelectMany(p => new[] { p.Item1, p.Item2 })).ToArray());
                case "SETPASSPHRASES":
                    var phrases = new List<Tuple<string, string>>();
                    for (int i = 1; i + 1 < request.Length; i += 2)
                    {
                        phrases.Add(Tuple.Create(request[i], request[i + 1]));
                    }
                    _Store.SetPassPhrases(phrases);
                    return "OK";
                default:
                    return null;
            }
        }

        private static string Answer(IEnumerable<XElement> records)
        {
            return Wire.Join(new[] { "OK" }.Concat(records.Select(Text)).ToArray());
        }

        private static string Text(XElement element)
        {
            return element.ToString(SaveOptions.DisableFormatting);
        }
    }
}
