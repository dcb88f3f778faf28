/*
 * Resolves PlayerID records to details of the matching player in the module's MoxieApps list, for
 * display in the PlayerID view. The module reference and the resolved-player cache are both
 * static. Every instance and the static ToString share them, and each constructor call replaces
 * the module reference. Used records are matched by PlayerID against MoxieApps and cached by
 * AlternateSysID. Unused records only show their own PlayerName, in the assigned-player column.
 */
using System;
using System.Windows.Data;
using Daltemex.Data;
using System.Collections.Generic;
using Daltemex.Module;
using System.Globalization;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Converter used in the UI to convert the PlayerID column to it's resolved value
    /// </summary>
    public sealed class PlayerIdLookupColumnConverter : IValueConverter
    {
        /// <summary>
        /// Maps AlternateSysID to the player found for it. Entries are added on the first lookup
        /// and never removed in this class, so later changes to MoxieApps aren't picked up for an
        /// id already cached.
        /// </summary>
        private static Dictionary<Guid, MoxieFolderItem> _ResolvedPlayers = new Dictionary<Guid, MoxieFolderItem>();
        private static SystemModule _ModuleRef;

        public AddInBase ModuleRef
        {
            get { return _ModuleRef; }
        }
        
        /// <summary>
        /// Stores the module in the shared static field, so the last converter constructed decides
        /// what all of them resolve against.
        /// </summary>
        public PlayerIdLookupColumnConverter(SystemModule moduleRef)
        {
            _ModuleRef = moduleRef;
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value, parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        public static string ToString(object value, string column)
        {
            PlayerIDRecord playerIdRec = value as PlayerIDRecord;
            if(playerIdRec != null)
            {
                // Unused records never consult the module. For them, every column except
                // AssignedPlayerName is empty.
                if(playerIdRec.IsUsed)
                {
                    return GetValueForColumn(playerIdRec, column);
                }
                else
                {
                    if ((string.Compare(column, PlayerIdColumnsEnum.AssignedPlayerName.ToString(), StringComparison.OrdinalIgnoreCase) == 0)  )
                    {
                        return playerIdRec.PlayerName;
                    }          
                }
            }       
            
            // Values that aren't a PlayerIDRecord, including null, give empty text.
            return string.Empty;
        }

        /// <summary>
        /// Find and resolve the player based on the player id rec
        /// </summary>
        /// <param name="playerIdRec">Player id rec on playerid view</param>
        /// <param name="column">Column to resolve</param>
        /// <returns> name/or value of column in string format </returns>
        private static string GetValueForColumn(PlayerIDRecord playerIdRec, string column)
        {
            // Until a module with a player list is supplied, every lookup returns empty text.
            if (_ModuleRef == null || _ModuleRef.MoxieApps == null)
            {
                return string.Empty;
            }

            MoxieFolderItem playerFolder = null;
            // The cache is keyed by AlternateSysID, but the search below matches on PlayerID. The
            // first player found for a record's PlayerID therefore stands for that AlternateSysID
            // from then on.
            _ResolvedPlayers.TryGetValue(playerIdRec.AlternateSysID, out playerFolder);

            // Check for existing playerID mapped
            if (playerFolder == null)
            {
                foreach (MoxieFolderItem player in _ModuleRef.MoxieApps)
                {
                    if (player.PlayerID == playerIdRec.PlayerID)
                    {
                        // Reached only after TryGetValue missed for this key, so Add doesn't meet
                        // an existing key within one call.
                        _ResolvedPlayers.Add(playerIdRec.AlternateSysID, player);
                        playerFolder = player;
                        break;
                    }
                }
            }

            if (playerFolder != null)
            {

                // Column names are compared to PlayerIdColumnsEnum member names ignoring case. A
                // column with no branch, or a record with no matching player, yields empty text.
                if ((string.Compare(column, PlayerIdColumnsEnum.InstallPath.ToString(), StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return playerFolder.InstallPath;
                }
                else if (string.Compare(column, PlayerIdColumnsEnum.AssignedPlayerName.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return playerFolder.Name;      
                }
                else if (string.Compare(column, PlayerIdColumnsEnum.Computer.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return playerFolder.Computer;   
                }
                else if (string.Compare(column, PlayerIdColumnsEnum.Domain.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return playerFolder.Domain;
                }
                else if (string.Compare(column, PlayerIdColumnsEnum.Forest.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return playerFolder.Forest;
                }

                else if (string.Compare(column, PlayerIdColumnsEnum.DisconnectedIndicator.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The watermark is the only value here that is not a string, so it is shown
                    // through its ToString text.
                    return playerFolder.DisconnectedWaterMark.ToString();
                }
            }

            return string.Empty; 
        }


	    /// <summary>
	    /// Does a fresh linear search by PlayerID without reading or filling the cache. Returns
	    /// null when no player matches.
	    /// </summary>
	    public static MoxieFolderItem GetPlayerFromPlayerId(PlayerIDRecord playerIdRec)
	    {
		    MoxieFolderItem playerFolder = null;
		    foreach (MoxieFolderItem player in _ModuleRef.MoxieApps)
		    {
			    if(player.PlayerID == playerIdRec.PlayerID)
			    {
                    playerFolder = player; 
				    break;
			    }
		    }

		    return playerFolder;
	    }
    }
}
