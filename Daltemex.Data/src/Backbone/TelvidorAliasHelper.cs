using System;
using System.Collections.Generic;
using Daltemex.Backbone;
using Daltemex.BackboneShared;

namespace Daltemex.AliasHelper
{
    /// <summary>A computer of the backbone with the programs that run on it.</summary>
    public class TelvidorComputerAliases
    {
        public TelvidorComputerAliases(ITelvidorComputerAlias computerAlias)
        {
            ComputerAlias = computerAlias;
            AliasCollection = new List<TelvidorAlias>();
        }

        public ITelvidorComputerAlias ComputerAlias { get; private set; }

        public List<TelvidorAlias> AliasCollection { get; private set; }
    }

    /// <summary>One program of a computer.</summary>
    public class TelvidorAlias
    {
        public ITelvidorProgramAlias ProgramAlias { get; set; }
    }

    /// <summary>
    /// The aliases of an alias snapshot: each folder is a computer (its name the computer alias),
    /// each item of it a program (its name the program alias, its value the program's
    /// ComputerAliasXml); connections are written "||computer|program".
    /// </summary>
    public class TelvidorAliasHelper
    {
        public List<TelvidorComputerAliases> Aliases { get; private set; }

        /// <summary>Builds Aliases anew from the snapshot.</summary>
        public void CreateAliases(List<IDataFolder> folders, List<IDataItem> items)
        {
            var aliases = new List<TelvidorComputerAliases>();
            var aliasXml = new TelvidorComputerAliasXml();
            foreach (var folder in folders ?? new List<IDataFolder>())
            {
                var computer = new TelvidorComputerAliases(new TelvidorComputerAlias { ComputerAlias = folder.Name, Address = folder.Name });
                foreach (var item in items ?? new List<IDataItem>())
                {
                    if (!string.Equals(item.DataFolderGuid, folder.Guid, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    ITelvidorComputerAlias computerAlias = null;
                    ITelvidorProgramAlias programAlias = null;
                    aliasXml.GenerateAliasObjects(item.Value, ref computerAlias, ref programAlias);
                    computer.AliasCollection.Add(new TelvidorAlias
                    {
                        ProgramAlias = programAlias ?? new TelvidorProgramAlias { ProgramAlias = item.Name, ProgramComputerAlias = folder.Name, Address = folder.Name }
                    });
                }
                aliases.Add(computer);
            }
            Aliases = aliases;
        }

        /// <summary>
        /// The computer (server) and program (alias) of a connection "||computer|program"; both
        /// stay as they are when the connection is not of that form.
        /// </summary>
        public void ParseOutConnection(string connection, ref string server, ref string alias)
        {
            if (connection == null || !connection.StartsWith("||", StringComparison.Ordinal))
            {
                return;
            }
            var names = connection.Substring(2).Split('|');
            if (names.Length == 2 && names[0].Length > 0 && names[1].Length > 0)
            {
                server = names[0];
                alias = names[1];
            }
        }
    }
}
