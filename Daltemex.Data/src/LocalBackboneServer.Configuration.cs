/*
 * Exposes the machine-local settings as one LocalConfig, made on first read and bound to this
 * server.
 */
using Daltemex.Data.Configuration;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        private LocalConfig _Configuration;

        /// <summary>The program's settings kept on this machine.</summary>
        public LocalConfig Configuration
        {
            // The first read creates it, and later reads return that same instance.
            get { return _Configuration ?? (_Configuration = new LocalConfig(this)); }
        }
    }
}
