// Stand-in for the layout engine's data source over the Studio's local server (Daltemex.Presentation.Data): the
// designers and the playlist previews hand the engine their LocalBackboneServer; its "Backbone" source is the local
// server's connection to its data server, looked up when a reference is resolved.
using System;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    /// <summary>The data server the local server is connected to, as it is when a reference is resolved.</summary>
    public class LocalServerDataSource : IDataSource
    {
        readonly LocalBackboneServer _LocalServer;

        public LocalServerDataSource(LocalBackboneServer localServer)
        {
            if (localServer == null)
                throw new ArgumentNullException("localServer");
            _LocalServer = localServer;
        }

        /// <summary>The connection (null while the local server is connected to no data server).</summary>
        public BackboneConnection Connection
        {
            get { return _LocalServer.DataServerConnection; }
        }

        public IDataPointer ResolvePointer(string path)
        {
            IDataSource connection = Connection;
            return connection == null ? null : connection.ResolvePointer(path);
        }

        public object this[IDataPointer pointer]
        {
            get
            {
                IDataSource connection = Connection;
                return connection == null ? null : connection[pointer];
            }
        }
    }
}
