using System.Linq;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        private DataPipeSheetNameIndexMapper _DataPipeSheetNameIndexMapper;

        /// <summary>The names of the data pipe's sheets by index, read from the first initialized connection.</summary>
        public DataPipeSheetNameIndexMapper DataPipeSheetNameIndexMapper
        {
            get
            {
                if (_DataPipeSheetNameIndexMapper == null)
                {
                    _DataPipeSheetNameIndexMapper = new DataPipeSheetNameIndexMapper(this);
                }
                return _DataPipeSheetNameIndexMapper;
            }
        }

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
    public sealed class DataPipeSheetNameIndexMapper : IDataPipeSheetNameToIndexMapper
    {
        public const string GlobalDataPipePath = "||Data|Sources|DataPipe";
        public const string LocalDataPipePath = "||Data|Sources|Local";

        private readonly LocalBackboneServer _Server;

        internal DataPipeSheetNameIndexMapper(LocalBackboneServer server)
        {
            _Server = server;
        }

        public string GetGlobalSheetNameForIndex(int index)
        {
            return GetSheetName(GlobalDataPipePath, index);
        }

        public string GetLocalSheetNameForIndex(int index)
        {
            return GetSheetName(LocalDataPipePath, index);
        }

        /// <summary>The sheet's index (the sheet item's SheetIndex); -1 when the locator names no sheet item of the data server.</summary>
        public int GetIndexForSheetLocator(string sheetLocator)
        {
            var pointer = _Server.ResolvePointer(sheetLocator);
            var item = pointer == null ? null : pointer.Data as BackboneDataItem;
            return item == null ? -1 : item.GetSheetIndex();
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
