using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper ItemCollectionWrapper class to return a collection of ScriptItem objects.
    /// </summary>
    public class ScriptItemCollectionWrapper : ItemCollectionWrapper<ScriptItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptItemCollectionWrapper"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public ScriptItemCollectionWrapper(BackboneDataFolder folder)
            : base(folder)
        {
        }
    }
}
