using System.Runtime.CompilerServices;

// DataPipeLocal's internal members (DataPipeCellCollection, AddDataPipeCell, RemoveAllDataPipeCell)
// are called by the data pipe client (096, assembly Daltemex.QuickLink.DataPipe) and by the tests.
[assembly: InternalsVisibleTo("Daltemex.QuickLink.DataPipe")]
[assembly: InternalsVisibleTo("Daltemex.QuickLink.DataPipe.Model.Tests")]
