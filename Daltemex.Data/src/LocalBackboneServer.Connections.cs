using System.Linq;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        /// <summary>The connection to the data server the local server is connected to (its first initialized one); null while there is none.</summary>
        public BackboneConnection DataServerConnection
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
}
