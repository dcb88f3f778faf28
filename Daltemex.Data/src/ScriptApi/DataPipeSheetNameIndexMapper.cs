using System.Linq;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        internal BackboneConnection FirstInitializedConnection
        {
            get
            {
                lock (_Connections)
                {
                    return _Connections.FirstOrDefault(c => c.IsInitialized);
                }
            }
        }
    }

    /// <summary>
    /// The sheets of the global data pipe (the data sheet items of "||Data|Sources|DataPipe") and
    /// of the local one ("||Data|Sources|Local") by index: index n is the n-th sheet item there.
    /// </summary>
    public partial class DataPipeSheetNameIndexMapper
    {
        public const string GlobalDataPipePath = "||Data|Sources|DataPipe";
        public const string LocalDataPipePath = "||Data|Sources|Local";

        public string GetGlobalSheetNameForIndex(int index)
        {
            return GetSheetName(GlobalDataPipePath, index);
        }

        public string GetLocalSheetNameForIndex(int index)
        {
            return GetSheetName(LocalDataPipePath, index);
        }

        /// <summary>The name of the index-th sheet (from 1) of the folder; null when there is none.</summary>
        private string GetSheetName(string folderPath, int index)
        {
            var connection = _Server.FirstInitializedConnection;
            var folder = connection == null ? null : connection.GetFolder(new BackboneDataPointer(folderPath));
            if (folder == null || index < 1)
            {
                return null;
            }
            var sheet = folder.Items.Where(i => i.DataType == BackboneDataType.DataSheetDataType).Skip(index - 1).FirstOrDefault();
            return sheet == null ? null : sheet.Name;
        }
    }
}
