using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper FolderWrapper class to return a ScriptEngineManualRunRequestsFolder object.
    /// </summary>
    public class ScriptEngineManualRunRequestsFolder: FolderWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineManualRunRequestsFolder"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="mode">The mode.</param>
        public ScriptEngineManualRunRequestsFolder(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
            : base(connection, folder, mode)
        {
        }
    }
}
