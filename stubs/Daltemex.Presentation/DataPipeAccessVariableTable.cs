// Stand-in for the layout engine's table of data-pipe variables (Daltemex.Presentation.DataPipeAccessVariableTable), a
// script zone's setting.
using Daltemex.Data;

namespace Daltemex.Presentation
{
    /// <summary>The table of data-pipe variables a script zone reaches the data server through.</summary>
    public class DataPipeAccessVariableTable : System.Collections.ObjectModel.ObservableCollection<DataPipeAccessVariable>
    {
        public DataPipeAccessVariableTable()
        {
        }

        public DataPipeAccessVariableTable(System.Collections.Generic.IEnumerable<DataPipeAccessVariable> variables) : base(variables)
        {
        }
    }
}
