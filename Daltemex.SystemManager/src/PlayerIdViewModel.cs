using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// The new player ids of the insert dialog (NewPlayerID): ids typed one by one or generated as a numbered series, each
    /// checked against the data server's ids and those already listed; Save adds them through the provider.
    /// </summary>
    public class PlayerIdViewModel
    {
        /// <summary>A player id has 1 to 128 characters (PlayerIDValidationRule's limits).</summary>
        public const int MaximumPlayerIdLength = 128;

        public PlayerIdViewModel(IPlayerIDProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            Provider = provider;
            PlayerIDs = new ObservableCollection<string>();
        }

        public IPlayerIDProvider Provider { get; private set; }

        /// <summary>The ids to add.</summary>
        public ObservableCollection<string> PlayerIDs { get; private set; }

        /// <summary>The ids the data server has and those listed to add: a new id must be none of them.</summary>
        public List<string> TakenPlayerIDs()
        {
            return Provider.GetDefaultPlayerIDs().Select(r => r.PlayerID).Concat(PlayerIDs).ToList();
        }

        /// <summary>Lists the id to add; false when it is no valid id (empty, spaces at an end, too long) or is taken.</summary>
        public bool AddPlayerID(string playerID)
        {
            if (!IsValidPlayerID(playerID) || TakenPlayerIDs().Contains(playerID, StringComparer.Ordinal))
            {
                return false;
            }
            PlayerIDs.Add(playerID);
            return true;
        }

        /// <summary>
        /// Lists a series of count ids "prefix-" and a number from start on, padded with zeros to the digits
        /// (DialogPlayerIDGenerate's preview: prefix "AB", 3 digits, start 7 gives "AB-007"); a taken id of the series is
        /// passed over. Gives the ids listed.
        /// </summary>
        public List<string> GeneratePlayerIDs(string prefix, int digits, int start, int count)
        {
            var added = new List<string>();
            for (int number = start; number < start + count; number++)
            {
                var text = number.ToString(CultureInfo.InvariantCulture);
                if (text.Length > digits)
                {
                    break;
                }
                var playerID = string.Format(CultureInfo.InvariantCulture, "{0}-{1}", prefix, text.PadLeft(digits, '0'));
                if (AddPlayerID(playerID))
                {
                    added.Add(playerID);
                }
            }
            return added;
        }

        /// <summary>Adds the listed ids to the data server and empties the list.</summary>
        public void Save()
        {
            Provider.SavePlayerIDs(PlayerIDs.ToList());
            PlayerIDs.Clear();
        }

        private static bool IsValidPlayerID(string playerID)
        {
            return !string.IsNullOrWhiteSpace(playerID) && !char.IsWhiteSpace(playerID[0]) && !char.IsWhiteSpace(playerID[playerID.Length - 1])
                && playerID.Length <= MaximumPlayerIdLength;
        }
    }
}
