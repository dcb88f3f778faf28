using System.Linq;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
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
    }
}
