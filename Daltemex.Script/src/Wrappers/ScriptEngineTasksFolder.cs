using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper FolderWrapper class to return a ScriptEngineTasksFolder object.
    /// </summary>
    public class ScriptEngineTasksFolder : FolderWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineTasksFolder"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="mode">The mode.</param>
        public ScriptEngineTasksFolder(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
            : base(connection, folder, mode)
        {
        }
    }
}
