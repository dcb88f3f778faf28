// Stand-in for the layout engine's data sources over the Studio's local server (Daltemex.Presentation.Data): the
// designers and the playlist previews hand the engine their LocalBackboneServer; its "Backbone" source is a
// connection to the local server's data server, made when a reference is first resolved.
using System;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    public partial class DataSourceProvider
    {
        public DataSourceProvider(LocalBackboneServer localServer)
            : this(localServer == null ? null : new LocalServerDataSource(localServer))
        {
        }
    }

    /// <summary>The data server the local server is set up for, connected on first use.</summary>
    public class LocalServerDataSource : IDataSource
    {
        readonly LocalBackboneServer _LocalServer;
        BackboneConnection _Connection;

        public LocalServerDataSource(LocalBackboneServer localServer)
        {
            if (localServer == null)
                throw new ArgumentNullException("localServer");
            _LocalServer = localServer;
        }

        /// <summary>The connection (null while the local server names no data server).</summary>
        public BackboneConnection Connection
        {
            get
            {
                if (_Connection == null && _LocalServer.DataServers.Count > 0)
                    _Connection = _LocalServer.Connect(_LocalServer.DataServers[0]);
                return _Connection;
            }
        }

        public IDataPointer ResolvePointer(string path)
        {
            var connection = Connection;
            return connection == null ? null : connection.ResolvePointer(path);
        }

        public object this[IDataPointer pointer]
        {
            get
            {
                var connection = Connection;
                var backbonePointer = pointer as BackboneDataPointer;
                return connection == null || backbonePointer == null ? null : connection[backbonePointer];
            }
        }
    }
}
