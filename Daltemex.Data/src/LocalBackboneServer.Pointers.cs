using System.Linq;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        private DataPipeSheetNameIndexMapper _SheetIndexMapper;

        /// <summary>
        /// A pointer for the path on the data server the local server is connected to (its first initialized
        /// connection); null while there is none.
        /// </summary>
        public BackboneDataPointer ResolvePointer(string path)
        {
            BackboneConnection connection;
            lock (_Connections)
            {
                connection = _Connections.FirstOrDefault(c => c.IsInitialized);
            }
            return connection == null ? null : connection.ResolvePointer(path);
        }

        /// <summary>Finds the index of a data-pipe sheet from its locator.</summary>
        public DataPipeSheetNameIndexMapper DataPipeSheetNameIndexMapper
        {
            get { return _SheetIndexMapper ?? (_SheetIndexMapper = new DataPipeSheetNameIndexMapper(this)); }
        }
    }

    /// <summary>
    /// The index of a data-pipe sheet (the sheet item's SheetIndex) from the sheet's locator, and the sheet names by
    /// index (DataPipeSheetNameIndexMapper in ScriptApi).
    /// </summary>
    public partial class DataPipeSheetNameIndexMapper : IDataPipeSheetNameToIndexMapper
    {
        private readonly LocalBackboneServer _Server;

        internal DataPipeSheetNameIndexMapper(LocalBackboneServer server)
        {
            _Server = server;
        }

        /// <summary>The sheet's index; -1 when the locator names no sheet item of the data server.</summary>
        public int GetIndexForSheetLocator(string sheetLocator)
        {
            var pointer = _Server.ResolvePointer(sheetLocator);
            var item = pointer == null ? null : pointer.Data as BackboneDataItem;
            return item == null ? -1 : item.GetSheetIndex();
        }
    }
}
