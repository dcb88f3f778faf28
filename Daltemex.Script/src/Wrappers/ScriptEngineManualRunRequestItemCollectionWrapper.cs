using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper ItemCollectionWrapper class to return a collection of ScriptEngineManualRunRequestItem objects.
    /// </summary>
    public class ScriptEngineManualRunRequestItemCollectionWrapper : ItemCollectionWrapper<ScriptEngineManualRunRequestItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineManualRunRequestItemCollectionWrapper"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public ScriptEngineManualRunRequestItemCollectionWrapper(BackboneDataFolder folder) : base(folder)
        {
        }
    }
}
